// Stand-in for Unity's GameObject (UnityEngine): components, activation, layer and tag, messages, lookup by name.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

	/// <summary>A node of the scene: a Transform and its components.</summary>
	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_Components = new List<Component>();
		internal bool m_ActiveSelf = true;
		/// <summary>Active state the lifecycle last saw (Awake/OnEnable were sent).</summary>
		internal bool m_Live;
		/// <summary>A loaded or building asset: outside the scene, no lifecycle.</summary>
		internal bool m_IsAsset;
		internal bool m_DontDestroy;
		Transform m_Transform;

		public GameObject(string i_Name) : this(i_Name, false) { }
		internal GameObject(string i_Name, bool i_Rect, bool i_Asset = false)
		{
			name = i_Name;
			m_IsAsset = i_Asset;
			m_Transform = i_Rect ? new RectTransform() : new Transform();
			m_Transform.m_GameObject = this;
			m_Components.Add(m_Transform);
			if (!i_Asset) { Engine.Register(this); Engine.RefreshActive(this); }
		}

		public Transform transform => m_Transform;
		public GameObject gameObject => this;
		public int layer { get; set; }
		public string tag { get; set; } = "Untagged";
		public bool isStatic { get; set; }
		public bool activeSelf => m_ActiveSelf;
		public bool activeInHierarchy => m_ActiveSelf && (m_Transform.parent == null || m_Transform.parent.gameObject.activeInHierarchy);

		/// <summary>Sets activeSelf (the parameter keeps Unity's name: the game passes it by name).</summary>
		public void SetActive(bool value)
		{
			if (m_ActiveSelf == value) return;
			m_ActiveSelf = value;
			Engine.RefreshActive(this);
		}

		/// <summary>Turns the plain Transform into a RectTransform (as adding a RectTransform does).</summary>
		internal void MakeRect()
		{
			if (m_Transform is RectTransform) return;
			RectTransform l_Rect = new RectTransform();
			l_Rect.m_GameObject = this;
			m_Transform.MoveTo(l_Rect);
			m_Components[0] = l_Rect;
			m_Transform = l_Rect;
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		/// <summary>Adds a component, its [RequireComponent] types first; Awake/OnEnable run at once if the object is live.</summary>
		public Component AddComponent(Type i_Type)
		{
			if (typeof(RectTransform).IsAssignableFrom(i_Type)) { MakeRect(); return m_Transform; }
			if (typeof(Transform).IsAssignableFrom(i_Type)) return m_Transform;
			for (Type l_T = i_Type; l_T != null && l_T != typeof(Component); l_T = l_T.BaseType)
				foreach (RequireComponent l_Req in l_T.GetCustomAttributes(typeof(RequireComponent), false))
					foreach (Type l_R in new[] { l_Req.m_Type0, l_Req.m_Type1, l_Req.m_Type2 })
						if (l_R != null && GetComponent(l_R) == null) AddComponent(ConcreteType(l_R));
			Component l_C = (Component)Activator.CreateInstance(i_Type, true);
			l_C.m_GameObject = this;
			m_Components.Add(l_C);
			Serializer.InitFields(l_C, null);
			if (m_Live) Engine.AwakeAndEnable(l_C);
			return l_C;
		}

		/// <summary>A concrete engine type for an abstract one (Collider gives BoxCollider...).</summary>
		internal static Type ConcreteType(Type i_Type)
		{
			if (!i_Type.IsAbstract) return i_Type;
			return i_Type.Assembly.GetTypes().Where(t => i_Type.IsAssignableFrom(t) && !t.IsAbstract && !t.IsGenericTypeDefinition).OrderBy(t => t.Name).First();
		}

		public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
		public Component GetComponent(Type i_Type) => m_Components.FirstOrDefault(c => IsAlive(c) && i_Type.IsInstanceOfType(c));
		public T[] GetComponents<T>() => GetComponents(typeof(T)).Cast<T>().ToArray();
		public Component[] GetComponents(Type i_Type) => m_Components.Where(c => IsAlive(c) && i_Type.IsInstanceOfType(c)).ToArray();

		public T GetComponentInChildren<T>(bool i_IncludeInactive = false) => (T)(object)GetComponentInChildren(typeof(T), i_IncludeInactive);
		public Component GetComponentInChildren(Type i_Type, bool i_IncludeInactive = false) => GetComponentsInChildren(i_Type, i_IncludeInactive).FirstOrDefault();
		public T[] GetComponentsInChildren<T>(bool i_IncludeInactive = false) => GetComponentsInChildren(typeof(T), i_IncludeInactive).Cast<T>().ToArray();
		/// <summary>Components of the type on this object and its descendants, depth first.</summary>
		public Component[] GetComponentsInChildren(Type i_Type, bool i_IncludeInactive = false)
		{
			List<Component> l_List = new List<Component>();
			CollectInChildren(i_Type, i_IncludeInactive, l_List);
			return l_List.ToArray();
		}
		void CollectInChildren(Type i_Type, bool i_IncludeInactive, List<Component> i_List)
		{
			if (!i_IncludeInactive && !m_ActiveSelf) return;
			i_List.AddRange(GetComponents(i_Type));
			foreach (Transform l_Child in m_Transform.m_Children.ToArray()) l_Child.gameObject.CollectInChildren(i_Type, i_IncludeInactive, i_List);
		}
		public T GetComponentInParent<T>() => (T)(object)GetComponentInParent(typeof(T));
		/// <summary>The first component of the type on this object or an active ancestor.</summary>
		public Component GetComponentInParent(Type i_Type)
		{
			for (Transform l_T = m_Transform; l_T != null; l_T = l_T.parent)
				if (l_T.gameObject.activeInHierarchy && l_T.gameObject.GetComponent(i_Type) is Component l_C) return l_C;
			return null;
		}

		public void SendMessage(string i_Method, object i_Arg = null, SendMessageOptions i_Options = SendMessageOptions.RequireReceiver)
		{
			if (!Engine.Send(this, i_Method, i_Arg) && i_Options == SendMessageOptions.RequireReceiver && activeInHierarchy)
				Debug.LogError("SendMessage " + i_Method + " has no receiver on " + name);
		}
		public void SendMessage(string i_Method, SendMessageOptions i_Options) => SendMessage(i_Method, null, i_Options);

		/// <summary>This object and all below it, parents first.</summary>
		internal IEnumerable<GameObject> Descendants(bool i_IncludeSelf)
		{
			if (i_IncludeSelf) yield return this;
			foreach (Transform l_Child in m_Transform.m_Children.ToArray())
				foreach (GameObject l_Go in l_Child.gameObject.Descendants(true)) yield return l_Go;
		}

		/// <summary>The first active scene object with that name, or a path "A/B".</summary>
		public static GameObject Find(string i_Name)
		{
			string[] l_Parts = i_Name.TrimStart('/').Split('/');
			foreach (GameObject l_Go in Engine.s_Objects.ToArray())
			{
				if (!IsAlive(l_Go) || !l_Go.activeInHierarchy || l_Go.name != l_Parts[l_Parts.Length - 1]) continue;
				Transform l_T = l_Go.transform;
				bool l_Match = true;
				for (int i = l_Parts.Length - 2; i >= 0 && l_Match; i--) { l_T = l_T.parent; l_Match = l_T != null && l_T.name == l_Parts[i]; }
				if (l_Match && (!i_Name.StartsWith("/") || l_T.parent == null)) return l_Go;
			}
			return null;
		}
	}
}
