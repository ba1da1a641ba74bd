/*
 * Entry screen that checks through GooglePlayDownloaderManager whether game data must be
 * downloaded before moving on. When no download is needed, it shows the loading screen and calls
 * LoadNextLevel at once. Otherwise it shows the download screen, and while no download is running,
 * a new touch starts one with DownloadProgress as the callback. DownloadProgress fills the bar and
 * labels from each report and loads the next level once the state is COMPLETED.
 */
using UnityEngine;
using UnityEngine.UI;
using DRAVATRO;

public class DownloadScreen : MonoBehaviour
{
    public GameObject m_LoadingScreen;
    public GameObject m_DownloadScreen;
    public Image m_DownloadSlider;
    public Text m_DownloadLabel;
    public Text m_DownloadStatusLabel;

    void Start()
    {
        if (Singleton<GooglePlayDownloaderManager>.Instance.IsDownloadRequired())
        {
            if(m_LoadingScreen != null)
            {
                m_LoadingScreen.SetActive(false);
            }
            if(m_DownloadScreen != null)
            {
                m_DownloadScreen.SetActive(true);
            }

            m_DownloadSlider.fillAmount = 0;
            m_DownloadLabel.text = string.Empty;
            m_DownloadStatusLabel.text = "Touch screen to download...";
        }
        else
        {
            if(m_LoadingScreen != null)
            {
                m_LoadingScreen.SetActive(true);
            }
            if(m_DownloadScreen != null)
            {
                m_DownloadScreen.SetActive(false);
            }

            Singleton<GooglePlayDownloaderManager>.Instance.LoadNextLevel();
        }
    }

    void Update()
    {
        if (!Singleton<GooglePlayDownloaderManager>.Instance.IsDownloading())
        {
            // Only the first touch is checked, and only in its Began phase.
            if (Input.touchCount > 0)
            {
                Touch touch = Input.GetTouch(0);
                if (touch.phase == TouchPhase.Began)
                {
                    Singleton<GooglePlayDownloaderManager>.Instance.StartDownload(DownloadProgress);
                }
            }
        }
    }

    void DownloadProgress(GooglePlayDownloaderManager.DOWNLOAD_STATE ao_State, GooglePlayDownloaderManager.DownloadProgressInfo ao_Progress, string ao_Info)
    {
        // On completion the loading screen is switched on, but the download screen is not switched
        // off here before LoadNextLevel.
        if (ao_State == GooglePlayDownloaderManager.DOWNLOAD_STATE.COMPLETED)
        {
            if (m_LoadingScreen != null)
            {
                m_LoadingScreen.SetActive(true);
            }
            Singleton<GooglePlayDownloaderManager>.Instance.LoadNextLevel();
        }
        else
        {
            // Progress is a 0..1 fraction, so 0.4567 with 12.3 s remaining shows "45.67% (12.30
            // s)".
            m_DownloadLabel.text = (ao_Progress.m_Progress * 100f).ToString("0.00") + "% (" + ao_Progress.m_RemainingTime.ToString("0.00") + " s)";
            m_DownloadSlider.fillAmount = ao_Progress.m_Progress;
            m_DownloadStatusLabel.text = ao_State.ToString();

            // For ERROR and PAUSED, any non-empty info string is added after the state name,
            // following a colon.
            if (ao_State == GooglePlayDownloaderManager.DOWNLOAD_STATE.ERROR || ao_State == GooglePlayDownloaderManager.DOWNLOAD_STATE.PAUSED)
            {
                if (!string.IsNullOrEmpty(ao_Info))
                {
                    m_DownloadStatusLabel.text += ": " + ao_Info;
                }

            }
        }
    }
}
