using UnityEngine;

namespace DRAVATRO
{
	/// <summary>
	/// The launch object: its view holds the managers with inspector data; it opens the startup window.
	/// </summary>
	public class ApplicationManager : Singleton<ApplicationManager>
	{
		public WindowID.ID m_StartupWindowID = WindowID.ID.SplashWindow;

		public override void Awake()
		{
			m_DontDestroyOnLoad = true;
			base.Awake();
		}

		private void Start()
		{
			if (m_StartupWindowID != WindowID.ID.None)
			{
				WindowManager.Instance.AddWindow(m_StartupWindowID);
			}
		}

		/// <summary>The persistent data folder, ending with "/".</summary>
		public static string GetApplicationPersistentDirectory()
		{
			return Application.persistentDataPath.TrimEnd('/') + "/";
		}
	}
}
