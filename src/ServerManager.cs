/*
 * Sends HTTP requests to a fixed API base URL one at a time. AddRequest queues a Request, and
 * Update starts the head request's coroutine, then removes it once it reports completion. Each
 * Request builds a POST with a JSON body or a GET with a query string. The callback receives
 * either success with the unescaped response text or failure with the status code. Subclasses hook
 * EnteredApplication, which runs on start, resume and focus.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

using DRAVATRO.MiniJSON;
using DRAVATRO;
using JalbeNix;

public abstract class ServerManager : Singleton<ServerManager>
{

    private class Request
    {
        public bool m_Started = false;
        public bool m_Completed = false;
        private UnityWebRequest m_Request;
        private Action<bool, string> m_Callback;

        /// <summary>
        /// Any method other than POST is sent as GET, with i_Content turned into query parameters.
        /// For POST, a null i_Content sends no body and no Content-Type.
        /// </summary>
        public Request(string i_URLSuffixe, string i_Method, Dictionary<string, string> i_Content, Action<bool, string> i_Callback)
        {
            String url = SERVER_URL + i_URLSuffixe;
            m_Callback = i_Callback; 

            if (i_Method == ServerManager.POST)
            {
                m_Request = new UnityWebRequest(url, i_Method);
                m_Request.downloadHandler = new DownloadHandlerBuffer();
                if(i_Content != null)
                {
                    m_Request.uploadHandler = new UploadHandlerRaw(System.Text.Encoding.UTF8.GetBytes(Json.Serialize(i_Content)));
                    m_Request.SetRequestHeader("Content-Type", "application/json");
                }
            }
            else
            {
                m_Request = UnityWebRequest.Get(url + BuildHeaders(i_Content));
                m_Request.url = WWW.UnEscapeURL(m_Request.url);
            }
        }

        /// <summary>
        /// Joins pairs in dictionary order, writing keys and values as given. For example, {a:1,
        /// b:2} gives ?a=1&amp;b=2, and null gives an empty string.
        /// </summary>
        private string BuildHeaders(Dictionary<string, string> i_Headers)
        {
            if (i_Headers == null) 
            {
                return string.Empty;
            }

            bool first = true;

            StringWriter headers = new StringWriter();
            foreach (var pair in i_Headers)
            {
                // Open headers section with question mark or append with ampersand
                headers.Write(first ? "?" : "&");
                // Assemble header and content
                headers.Write(pair.Key);
                headers.Write("=");
                headers.Write(pair.Value);
                first = false;
            }
            return headers.ToString();
        }

        public IEnumerator CompleteRequest()
        {
            m_Started = true;
            yield return m_Request.Send();
            // Completion is flagged before the callback runs, so Update removes this request on a
            // later frame even if the callback throws.
            m_Completed = true;
            // Any status other than 200, a transport error or non-empty error text counts as
            // failure. The callback then gets the status code as text, such as 404.
            if (m_Request.responseCode != 200 || m_Request.isError || !string.IsNullOrEmpty(m_Request.error))
            {
                if (m_Callback != null)
                {
                    m_Callback.Invoke(false, m_Request.responseCode.ToString());
                }
            }
            else
            {
                if (m_Callback != null)
                {
                    m_Callback.Invoke(true, WWW.UnEscapeURL(m_Request.downloadHandler.text));
                }
            }
            m_Request.Dispose();
        }
    }


    public const string GET = "GET";
    public const string POST = "POST";

    public const string SERVER_URL = "https://api.racing-game.example/api/";

    private readonly List<Request> m_Requests = new List<Request>();

    protected ServerManager()
    {
    }

    public override void Awake()
    {
        base.Awake();
        m_DontDestroyOnLoad = true;
    }

    protected virtual void Start()
    {
        EnteredApplication();
    }

    private void Result(bool i_Success, string i_Body)
    {
    }

    void OnApplicationPause(bool i_Pause)
    {
        if(!i_Pause)
        {
            EnteredApplication();
        }
    }

    void OnApplicationFocus(bool i_Focus)
    {
        if (i_Focus)
        {
            EnteredApplication();
        }
    }

    /// <summary>
    /// Called from Start, from OnApplicationPause on resume and from OnApplicationFocus on gaining
    /// focus, so overrides can receive several calls for one return to the app.
    /// </summary>
    protected virtual void EnteredApplication() { }


    void Update () 
    {
        // Only the head request is ever started, so requests run strictly in order with at most
        // one in flight. Removing one and starting the next happen on separate frames.
        if(m_Requests.Count > 0)
        {
            if(!m_Requests[0].m_Started)
            {
                StartCoroutine(m_Requests[0].CompleteRequest());
            }
            else if(m_Requests[0].m_Completed)
            {
                m_Requests.RemoveAt(0);
            }
        }
    }

    


    public virtual void AddRequest(string i_URLSuffixe, string i_Method, Dictionary<string, string> i_Content, Action<bool, string> i_Callback)
    {
        m_Requests.Add(new Request(i_URLSuffixe, i_Method, i_Content, i_Callback));
    }

    /// <summary>
    /// Without a verifier in the scene, any reachability other than NotReachable counts as
    /// connected. With a verifier, the status must also be NetVerified or PendingVerification.
    /// </summary>
    public bool InternetConnected()
    {
        // If internet reachability verifier is not present on the scene
        if (InternetReachabilityVerifier.Instance == null)
        {
            if (UnityEngine.Application.internetReachability == NetworkReachability.NotReachable)
            {
                // no internet connection
                return false;
            }
            // has a chance of internet connection 
            else
            {
                return true;
            }
        }   

        // If this condition is met it means there is no internet connection (no wifi or cellular)
        if (UnityEngine.Application.internetReachability == NetworkReachability.NotReachable)
        {
            return false;
        }
        else
        {
            // if status is verified or pending verification then return true else false
            return InternetReachabilityVerifier.Instance.status == InternetReachabilityVerifier.Status.NetVerified ||
                    InternetReachabilityVerifier.Instance.status == InternetReachabilityVerifier.Status.PendingVerification;
        }
    }
}
