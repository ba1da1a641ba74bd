// Stand-in for Unity's Component, Behaviour and MonoBehaviour (UnityEngine): attached scripts, enabled state, coroutines, Invoke.
using System;
using System.Collections;
using UnityEngine.StandIn;

namespace UnityEngine
{
	/// <summary>Something attached to a GameObject.</summary>
	public class Component : Object
	{
		internal GameObject m_GameObject;
		internal bool m_CoreAwoken, m_CoreOnEnabled, m_CoreStarted;

		public GameObject gameObject => m_GameObject;
		public Transform transform => m_GameObject?.transform;
		public override string name { get => m_GameObject?.name ?? ""; set { if (m_GameObject != null) m_GameObject.name = value; } }

		public T GetComponent<T>() => m_GameObject.GetComponent<T>();
		public Component GetComponent(Type i_Type) => m_GameObject.GetComponent(i_Type);
		public T GetComponentInChildren<T>(bool i_IncludeInactive = false) => m_GameObject.GetComponentInChildren<T>(i_IncludeInactive);
		public T[] GetComponentsInChildren<T>(bool i_IncludeInactive = false) => m_GameObject.GetComponentsInChildren<T>(i_IncludeInactive);
		public T GetComponentInParent<T>() => m_GameObject.GetComponentInParent<T>();

	}

	/// <summary>A component that can be enabled and disabled.</summary>
	public class Behaviour : Component
	{
		internal bool m_CoreEnabled = true;
		public bool enabled
		{
			get => m_CoreEnabled;
			set { if (m_CoreEnabled == value) return; m_CoreEnabled = value; Engine.RefreshEnabled(this); }
		}
		public bool isActiveAndEnabled => m_CoreEnabled && m_GameObject != null && m_GameObject.activeInHierarchy;
	}

	/// <summary>Base class of scripts: coroutines and delayed calls.</summary>
	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator i_Routine) => Engine.StartCoroutine(this, i_Routine, null);
		public Coroutine StartCoroutine(string i_Method, object i_Arg = null) => Engine.StartCoroutine(this, (IEnumerator)Engine.CallMethod(this, i_Method, i_Arg), i_Method);
		public void StopCoroutine(string i_Method) => Engine.StopCoroutines(this, c => c.m_Method == i_Method);

		public void Invoke(string i_Method, float i_Time) => Engine.AddInvoke(this, i_Method, i_Time, -1f);
		public void CancelInvoke(string i_Method) => Engine.s_Invokes.RemoveAll(i => i.m_Owner == this && i.m_Method == i_Method);
	}
}
