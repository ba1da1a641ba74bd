using UnityEngine;

namespace DRAVATRO
{
	/// <summary>
	/// One component of type T at a time: found in the scene or created on first use, registered in Awake, cleared in OnDestroy.
	/// </summary>
	public class Singleton<T> : MonoBehaviour where T : Singleton<T>
	{
		/// <summary>Set before base.Awake to keep the instance across scene loads.</summary>
		public static bool		m_DontDestroyOnLoad;

		private static T		m_Instance;
		private static bool		m_IsDestroyed;

		/// <summary>The registered instance, else the one in the scene, else one made from its view "Managers/T" or a new GameObject carrying T.</summary>
		public static T Instance
		{
			get
			{
				if (m_Instance == null)
				{
					m_Instance = FindObjectOfType<T>();
					if (m_Instance == null)
					{
						GameObject l_View = Resources.Load<GameObject>("Managers/" + typeof(T).Name);
						m_Instance = l_View != null && l_View.GetComponent<T>() != null ? Instantiate(l_View).GetComponent<T>() : new GameObject(typeof(T).Name).AddComponent<T>();
					}
				}
				return m_Instance;
			}
		}

		/// <summary>True while an instance is alive, without creating one.</summary>
		public static bool Exists()
		{
			return m_Instance != null;
		}

		/// <summary>True once the instance has been destroyed, until a new one awakes.</summary>
		public static bool IsDestroyed()
		{
			return m_IsDestroyed;
		}

		public virtual void Awake()
		{
			if (m_Instance != null && m_Instance != this)
			{
				Destroy(gameObject);
				return;
			}
			m_Instance		= (T)this;
			m_IsDestroyed	= false;
			if (m_DontDestroyOnLoad)
			{
				DontDestroyOnLoad(gameObject);
			}
		}

		public virtual void OnDestroy()
		{
			if (m_Instance == this)
			{
				m_Instance		= null;
				m_IsDestroyed	= true;
			}
		}
	}
}
