/*
 * Drives an Android expansion-file download through a Java downloader object and loads the
 * launcher scene once the data is ready. Awake creates the Java instance, hands it this
 * GameObject's name and a key, and marks the download done if nothing needs downloading.
 * StartDownload registers a single DownloadProgressCallback. Progress, state changes and
 * completion then arrive as string messages through the callbacks, which update the shared fields
 * and forward them to that callback. LoadNextLevel queues the scene load on LoadingWindow only
 * after completion without error.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace DRAVATRO
{
	public class GooglePlayDownloaderManager : Singleton<GooglePlayDownloaderManager>
	{
		#region DataTypes
		public enum DOWNLOAD_STATE
		{
			UNKNOWN,
			IDLE,
			CONNECTING,
			FETCHING_URL,
			DOWNLOADING,
			PAUSED,
			COMPLETED,
			ERROR,
		};
		public class DownloadProgressInfo
		{
			public float m_Progress;
			public float m_RemainingTime;
			public long m_TotalBytes;
			public float m_Speed;

			public DownloadProgressInfo()
			{
				m_Progress = 0.0f;
				m_RemainingTime = 0.0f;
				m_TotalBytes = 0;
				m_Speed = 0.0f;
			}
		}
		#endregion

		#region Members
		private static string ms_GooglePlayPublicKey = "[XXX DO NOT EVER MODIFY THIS LINE XXX]";
		private static string ms_SceneNameToLoad = "ApplicationLauncher";
		private bool m_DownloadStarted;
		private bool m_DownloadDone;
		private bool m_DownloadError;
		private bool m_LevelLoaded;
		private bool m_OBBMounted;
		private DownloadProgressInfo m_CurrentProgress = new DownloadProgressInfo();
		private DOWNLOAD_STATE m_CurrentState = DOWNLOAD_STATE.UNKNOWN;
		public delegate void DownloadProgressCallback(DOWNLOAD_STATE ao_State, DownloadProgressInfo ao_Progress, string ao_Info);
		private DownloadProgressCallback m_DownloadProgressCB;
		private AndroidJavaObject m_DownloaderManager;
		#endregion

		#region Functions
		public bool IsDownloadRequired()
		{
			return m_DownloaderManager.Call<bool>("IsAlreadyDowloaded") == false;
		}

		public bool StartDownload(DownloadProgressCallback ao_ProgressCallback)
		{
			// Only the first non-null callback is accepted; later calls return false and do not
			// restart the Java download.
			if (m_DownloadProgressCB == null && ao_ProgressCallback != null)
			{
				m_DownloadProgressCB = ao_ProgressCallback;
				m_DownloadStarted = true;
				m_DownloaderManager.Call("StartDownload");
				return true;
			}
			return false;
		}

		public bool IsDownloading()
		{
			// Becomes false after CanLoadLevel, which clears m_DownloadStarted as well as setting
			// m_DownloadDone.
			return m_DownloadStarted && !m_DownloadDone;
		}

		public bool IsDownloadPaused()
		{
			return m_DownloaderManager.Call<bool>("IsDownloadPaused");
		}

		public void PauseDownload(bool ab_Flag)
		{
			m_DownloaderManager.Call("PauseDownload", ab_Flag);
		}

		public bool LoadNextLevel()
		{
			// Runs at most once, and only when the download has completed and the last state was
			// not an error.
			if (!m_LevelLoaded && m_DownloadDone && !m_DownloadError)
			{
				m_LevelLoaded = true;
				// The coroutine is handed to LoadingWindow rather than started here.
				LoadingWindow.m_LoadingOperations += LoadingOperations;
				return true;
			}
			return false;
		}
		#endregion

		#region FlowFunctions
		IEnumerator LoadingOperations()
		{
			yield return SceneManager.LoadSceneAsync(ms_SceneNameToLoad);
		}

		override public void Awake()
		{
			// Unlike ADMSManager, this singleton is not kept across scene loads.
			m_DontDestroyOnLoad = false;
			m_LevelLoaded = false;
			m_DownloadDone = false;
			m_DownloadError = false;

			base.Awake();

			Init();
			// The GameObject name is passed along with the key; the bool result of Init is not
			// read.
			m_DownloaderManager.Call<bool>("Init", name, ms_GooglePlayPublicKey);
			// When the data is already present, m_DownloadDone lets LoadNextLevel succeed without
			// StartDownload ever being called.
			if(!IsDownloadRequired())
				m_DownloadDone = true;
		}

		private void Init()
		{
			if (m_DownloaderManager == null)
			{
				using (AndroidJavaClass jc = new AndroidJavaClass("com.galdavo.GooglePlayDownloader"))
					m_DownloaderManager = jc.CallStatic<AndroidJavaObject>("GetInstance");
			}
		}
		#endregion

		#region UnityCallBacks
		void DownloadProgress(string ao_Progress)
		{
			// Expects 'total;current;remainingMs;speed'; for example, '2000;500;3000;1.5' gives
			// progress 0.25, a remaining time of 3 s and a speed of 1.5.
			string[] ls_Parts = ao_Progress.Split(';');
			long l_CurrentBytes = long.Parse( ls_Parts[1] );

			m_CurrentProgress.m_TotalBytes = long.Parse( ls_Parts[0] );
			m_CurrentProgress.m_Progress = (float)((float)((float)l_CurrentBytes / (float)m_CurrentProgress.m_TotalBytes));

			m_CurrentProgress.m_RemainingTime = long.Parse(ls_Parts[2]) / 1000.0f;
			// Parsed with the invariant culture, so the decimal point is '.' whatever the device
			// locale.
			m_CurrentProgress.m_Speed = float.Parse(ls_Parts[3], System.Globalization.CultureInfo.InvariantCulture);

			// Forwards the last state set by NewState; progress messages do not change it.
			m_DownloadProgressCB(m_CurrentState, m_CurrentProgress, string.Empty);
		}

		void DownloadFinished(string ao_Empty)
		{
			// A finish below 90% progress becomes an ERROR state with an info text; otherwise the
			// OBB is mounted, at most once.
			if (m_CurrentProgress.m_Progress < 0.9f)
				NewState(DOWNLOAD_STATE.ERROR.ToString() + ":OBB data is not ready");
			else if (!m_OBBMounted)
			{
				m_OBBMounted = true;
				m_DownloaderManager.Call("MountOBB");
			}
		}

		void NewState(string ao_NewState)
		{
			m_CurrentState = DOWNLOAD_STATE.UNKNOWN;
			string ls_Info = string.Empty;
			// Messages may carry 'STATE:info'; 'ERROR:OBB data is not ready' yields ERROR with
			// that info, and only the first two parts are used.
			if (ao_NewState.IndexOf(':') != -1)
			{
				string[] ls_Parts = ao_NewState.Split(':');
				ao_NewState = ls_Parts[0];
				ls_Info = ls_Parts[1];
			}
			// Enum.Parse is case-sensitive here and throws for a name that is not a DOWNLOAD_STATE
			// member.
			m_CurrentState = (DOWNLOAD_STATE)System.Enum.Parse(typeof(DOWNLOAD_STATE), ao_NewState);
			// Any later non-error state clears the error flag again.
			m_DownloadError = m_CurrentState == DOWNLOAD_STATE.ERROR;
			m_DownloadProgressCB(m_CurrentState, m_CurrentProgress, ls_Info);
		}

		void CanLoadLevel(string ao_Empty)
		{
			// Forces the final progress values and reports COMPLETED directly, without going
			// through NewState, so m_CurrentState keeps its previous value.
			m_CurrentProgress.m_Progress = 1.0f;
			m_CurrentProgress.m_RemainingTime = 0;
			m_CurrentProgress.m_Speed = 0;
			m_DownloadDone = true;
			m_DownloadError = false;
			m_DownloadStarted = false;
			m_DownloadProgressCB(DOWNLOAD_STATE.COMPLETED, m_CurrentProgress, string.Empty);
		}
		#endregion
	}
}
