// Stand-in for Unity's SceneManagement (UnityEngine.SceneManagement): a scene holds the views its Resources list names; loading Single destroys what is not kept.
using UnityEngine.StandIn;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single = 0 }

	/// <summary>Loads (empty) scenes at the end of the frame.</summary>
	public static class SceneManager
	{
		/// <summary>The name of the last scene loaded Single (the host may show it).</summary>
		internal static string s_Active = "";

		public static AsyncOperation LoadSceneAsync(string i_Name, LoadSceneMode i_Mode = LoadSceneMode.Single)
		{
			AsyncOperation l_Op = new AsyncOperation();
			l_Op.m_OnActivate = () =>
			{
				if (i_Mode != LoadSceneMode.Single) return;
				foreach (GameObject l_Go in Engine.Roots)
					if (!l_Go.m_DontDestroy) Engine.DestroyNow(l_Go);
				s_Active = i_Name;
				Time.m_LevelLoadTime = Time.m_Time;
				// A scene's objects: the views listed one a line in Resources "Scenes/<name>" (text), if any.
				TextAsset l_Scene = Resources.Load<TextAsset>("Scenes/" + i_Name);
				if (l_Scene != null)
					foreach (string l_View in l_Scene.text.Split('\n', System.StringSplitOptions.RemoveEmptyEntries | System.StringSplitOptions.TrimEntries))
						Object.Instantiate(Resources.Load<GameObject>(l_View));
			};
			Engine.s_PendingOps.Add(l_Op);
			return l_Op;
		}
	}
}
