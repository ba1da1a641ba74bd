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
		public string tag { get => m_GameObject.tag; set => m_GameObject.tag = value; }
		public bool CompareTag(string i_Tag) => m_GameObject.tag == i_Tag;

		public T GetComponent<T>() => m_GameObject.GetComponent<T>();
		public Component GetComponent(Type i_Type) => m_GameObject.GetComponent(i_Type);
		public T[] GetComponents<T>() => m_GameObject.GetComponents<T>();
		public Component[] GetComponents(Type i_Type) => m_GameObject.GetComponents(i_Type);
		public T GetComponentInChildren<T>(bool i_IncludeInactive = false) => m_GameObject.GetComponentInChildren<T>(i_IncludeInactive);
		public Component GetComponentInChildren(Type i_Type, bool i_IncludeInactive = false) => m_GameObject.GetComponentInChildren(i_Type, i_IncludeInactive);
		public T[] GetComponentsInChildren<T>(bool i_IncludeInactive = false) => m_GameObject.GetComponentsInChildren<T>(i_IncludeInactive);
		public Component[] GetComponentsInChildren(Type i_Type, bool i_IncludeInactive = false) => m_GameObject.GetComponentsInChildren(i_Type, i_IncludeInactive);
		public T GetComponentInParent<T>() => m_GameObject.GetComponentInParent<T>();
		public Component GetComponentInParent(Type i_Type) => m_GameObject.GetComponentInParent(i_Type);

		public void SendMessage(string i_Method, object i_Arg = null, SendMessageOptions i_Options = SendMessageOptions.RequireReceiver) => m_GameObject.SendMessage(i_Method, i_Arg, i_Options);
		public void SendMessage(string i_Method, SendMessageOptions i_Options) => m_GameObject.SendMessage(i_Method, null, i_Options);
		public void BroadcastMessage(string i_Method, object i_Arg = null, SendMessageOptions i_Options = SendMessageOptions.RequireReceiver) => m_GameObject.BroadcastMessage(i_Method, i_Arg, i_Options);
		public void BroadcastMessage(string i_Method, SendMessageOptions i_Options) => m_GameObject.BroadcastMessage(i_Method, null, i_Options);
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
		public void StopCoroutine(IEnumerator i_Routine) => Engine.StopCoroutines(this, c => c.m_Root == i_Routine);
		public void StopCoroutine(Coroutine i_Routine) => Engine.StopCoroutines(this, c => c == i_Routine);
		public void StopCoroutine(string i_Method) => Engine.StopCoroutines(this, c => c.m_Method == i_Method);
		public void StopAllCoroutines() => Engine.StopCoroutines(this, c => true);

		public void Invoke(string i_Method, float i_Time) => Engine.AddInvoke(this, i_Method, i_Time, -1f);
		public void InvokeRepeating(string i_Method, float i_Time, float i_Rate) => Engine.AddInvoke(this, i_Method, i_Time, i_Rate);
		public void CancelInvoke() => Engine.s_Invokes.RemoveAll(i => i.m_Owner == this);
		public void CancelInvoke(string i_Method) => Engine.s_Invokes.RemoveAll(i => i.m_Owner == this && i.m_Method == i_Method);
		public bool IsInvoking() => Engine.s_Invokes.Exists(i => i.m_Owner == this);
		public bool IsInvoking(string i_Method) => Engine.s_Invokes.Exists(i => i.m_Owner == this && i.m_Method == i_Method);
	}
}
