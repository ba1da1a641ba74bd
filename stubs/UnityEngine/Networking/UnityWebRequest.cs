// Stand-in for Unity's UnityWebRequest with its handlers and async operation (UnityEngine.Networking): real HTTP through StandIn.Web.
using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine.StandIn;

namespace UnityEngine.Networking
{
	/// <summary>One HTTP exchange, started by Send and run on a background task.</summary>
	public class UnityWebRequest
	{
		readonly Dictionary<string, string> m_Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		volatile Web.Reply m_Reply;

		public UnityWebRequest(string i_Url, string i_Method)
		{
			url = i_Url;
			method = i_Method;
		}

		public string url { get; set; }
		public string method { get; set; }
		public DownloadHandler downloadHandler { get; set; }
		public UploadHandler uploadHandler { get; set; }

		public static UnityWebRequest Get(string i_Url) => new UnityWebRequest(i_Url, "GET") { downloadHandler = new DownloadHandlerBuffer() };

		public void SetRequestHeader(string i_Name, string i_Value) => m_Headers[i_Name] = i_Value;

		/// <summary>Starts the exchange; the operation is done when the reply (or the failure) is in.</summary>
		public UnityWebRequestAsyncOperation Send()
		{
			string contentType = m_Headers.TryGetValue("Content-Type", out string type) ? type : uploadHandler?.contentType;
			DownloadHandler handler = downloadHandler;
			UnityWebRequestAsyncOperation operation = new UnityWebRequestAsyncOperation();
			Web.Send(url, method, uploadHandler?.data, contentType, m_Headers, i_Reply =>
			{
				if (handler != null)
					handler.m_Data = i_Reply.m_Data;
				m_Reply = i_Reply;
				Volatile.Write(ref operation.m_Done, true);
			});
			return operation;
		}


		/// <summary>HTTP status; 0 before the reply or on a network failure.</summary>
		public long responseCode => m_Reply?.m_Code ?? 0;

		/// <summary>True after a system (network) error.</summary>
		public bool isError => m_Reply?.m_Error != null;

		/// <summary>The network error, or "HTTP/1.1 code reason" for an HTTP error status; null otherwise.</summary>
		public string error => m_Reply == null ? null : m_Reply.m_Error ?? (m_Reply.m_Code >= 400 ? "HTTP/1.1 " + m_Reply.m_Status : null);

		/// <summary>Releases the request; nothing native is held here.</summary>
		public void Dispose() { }
	}

	/// <summary>The AsyncOperation a coroutine yields on while the request runs.</summary>
	public class UnityWebRequestAsyncOperation : AsyncOperation
	{
		internal UnityWebRequestAsyncOperation() { }
	}

	/// <summary>Receives the response body.</summary>
	public class DownloadHandler
	{
		internal byte[] m_Data;
		public string text => m_Data == null ? null : Web.DecodeText(m_Data);
	}

	public class DownloadHandlerBuffer : DownloadHandler { }

	/// <summary>Supplies the request body.</summary>
	public class UploadHandler
	{
		public byte[] data { get; protected set; }
		public string contentType { get; set; }
	}

	public class UploadHandlerRaw : UploadHandler
	{
		public UploadHandlerRaw(byte[] i_Data) { data = i_Data; }
	}
}
