// Stand-in for Unity's coroutine yield instructions, Coroutine and AsyncOperation (UnityEngine): what a coroutine can wait on.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction { }

	/// <summary>A running coroutine: a stack of enumerators and what the top one waits for.</summary>
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_Owner;
		internal IEnumerator m_Root;
		internal string m_Method;
		internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
		internal object m_Wait;
		internal int m_WaitFrame, m_WaitFixed;
		internal float m_WaitUntil;
		internal bool m_Done;
		internal Coroutine() { }
	}

	/// <summary>Waits scaled seconds.</summary>
	public sealed class WaitForSeconds : YieldInstruction { internal readonly float m_Seconds; public WaitForSeconds(float i_Seconds) { m_Seconds = i_Seconds; } }
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class WaitForFixedUpdate : YieldInstruction { }

	/// <summary>A yield object that waits while keepWaiting is true.</summary>
	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current => null;
		public bool MoveNext() => keepWaiting;
		public void Reset() { }
	}

	/// <summary>Waits unscaled seconds.</summary>
	public class WaitForSecondsRealtime : CustomYieldInstruction
	{
		readonly float m_Until;
		public WaitForSecondsRealtime(float i_Seconds) { m_Until = Time.realtimeSinceStartup + i_Seconds; }
		public override bool keepWaiting => Time.realtimeSinceStartup < m_Until;
	}

	/// <summary>A background operation; coroutines wait until isDone.</summary>
	public class AsyncOperation : YieldInstruction
	{
		internal Action m_OnActivate;
		internal bool m_Done;
		public bool isDone => m_Done;
		/// <summary>Marks the operation done.</summary>
		internal void Finish() => m_Done = true;
	}
}
