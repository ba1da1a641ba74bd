// Stand-in for Unity's UnityEvent and UnityAction (UnityEngine.Events): runtime listeners, invoked in order.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 i_Arg0);

	/// <summary>Listener list shared by the event types; listeners added during an Invoke run from the next one.</summary>
	[Serializable]
	public abstract class UnityEventBase
	{
		[NonSerialized] List<Delegate> m_Calls;

		List<Delegate> Calls { get { return m_Calls ?? (m_Calls = new List<Delegate>()); } }

		protected void Add(Delegate i_Call) { Calls.Add(i_Call); }
		protected Delegate[] Snapshot() { return Calls.ToArray(); }

	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{

		public void Invoke()
		{
			foreach (Delegate call in Snapshot())
				((UnityAction)call)();
		}
	}

	[Serializable]
	public abstract class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> i_Call) { Add(i_Call); }

		public void Invoke(T0 i_Arg0)
		{
			foreach (Delegate call in Snapshot())
				((UnityAction<T0>)call)(i_Arg0);
		}
	}
}
