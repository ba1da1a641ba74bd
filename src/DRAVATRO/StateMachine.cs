using System;
using System.Collections.Generic;

namespace DRAVATRO
{
	/// <summary>
	/// States by int with LOAD/UNLOAD/UPDATE callbacks. SetState queues a state that the next
	/// OnUpdate, OnLateUpdate or OnFixedUpdate enters; ForceSetState changes state at once.
	/// </summary>
	public class StateMachine
	{
		public enum CallbackType
		{
			LOAD,
			UNLOAD,
			UPDATE,
			LATE_UPDATE,
			FIXED_UPDATE,
		}

		private const int NO_STATE = -1;

		private Dictionary<int, Action[]>	m_States		= new Dictionary<int, Action[]>();
		private int							m_CurrentState	= NO_STATE;
		private int							m_NextState		= NO_STATE;

		public int CurrentState { get { return m_CurrentState; } }
		public int NextState { get { return m_NextState; } }

		public void AddState(int i_State)
		{
			m_States[i_State] = new Action[Enum.GetValues(typeof(CallbackType)).Length];
		}

		public void AddCallback(int i_State, CallbackType i_Type, Action i_Callback)
		{
			m_States[i_State][(int)i_Type] += i_Callback;
		}

		/// <summary>Queues i_State; the change happens at the next update call. Setting the current state cancels a pending change.</summary>
		public void SetState(int i_State)
		{
			m_NextState = i_State;
		}

		/// <summary>Leaves the current state and enters i_State now, even if it is the current one.</summary>
		public void ForceSetState(int i_State)
		{
			m_NextState = i_State;
			ChangeState();
		}

		public void OnUpdate()
		{
			Run(CallbackType.UPDATE);
		}

		public void OnLateUpdate()
		{
			Run(CallbackType.LATE_UPDATE);
		}

		public void OnFixedUpdate()
		{
			Run(CallbackType.FIXED_UPDATE);
		}

		/// <summary>Applies a pending change, then runs the current state's callback of i_Type.</summary>
		private void Run(CallbackType i_Type)
		{
			if (m_NextState != m_CurrentState)
			{
				ChangeState();
			}
			Call(m_CurrentState, i_Type);
		}

		private void ChangeState()
		{
			int next		= m_NextState;
			Call(m_CurrentState, CallbackType.UNLOAD);
			m_CurrentState	= next;
			Call(next, CallbackType.LOAD);
		}

		private void Call(int i_State, CallbackType i_Type)
		{
			Action[] callbacks;
			if (m_States.TryGetValue(i_State, out callbacks) && callbacks[(int)i_Type] != null)
			{
				callbacks[(int)i_Type]();
			}
		}
	}
}
