// Stand-in for Unity's Animator (UnityEngine): keeps parameters, plays the states of its controller data and sends their animation events by SendMessage.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum AnimatorControllerParameterType { Float = 1, Int = 3, Bool = 4, Trigger = 9 }

	/// <summary>Which clock the animator follows (data: views that animate while the game is paused use UnscaledTime).</summary>
	public enum AnimatorUpdateMode { Normal, UnscaledTime }

	/// <summary>The state an animator layer is in.</summary>
	public struct AnimatorStateInfo
	{
		/// <summary>StringToHash("Base Layer." + state name); 0 = no state.</summary>
		public int fullPathHash;
		/// <summary>Time in the state over its length; keeps growing past 1 (loops count up).</summary>
		public float normalizedTime;
		public bool loop;
	}

	/// <summary>Script attached to a state of a controller (listed by type name in the state data).</summary>
	public abstract class StateMachineBehaviour : ScriptableObject
	{
		public virtual void OnStateEnter(Animator i_Animator, AnimatorStateInfo i_StateInfo, int i_LayerIndex) { }
		public virtual void OnStateExit(Animator i_Animator, AnimatorStateInfo i_StateInfo, int i_LayerIndex) { }
	}

	/// <summary>Plays one layer of its controller: transitions on triggers and bools, timed events, next state at the end.</summary>
	public class Animator : Behaviour
	{
		public RuntimeAnimatorController runtimeAnimatorController;
		public AnimatorUpdateMode updateMode;
		public float speed = 1f;

		RuntimeAnimatorController m_Controller;
		AnimatorStateData m_State;
		float m_Time;
		float m_PrevTime;
		readonly Dictionary<int, float> m_Values = new Dictionary<int, float>();
		readonly List<int> m_Triggers = new List<int>();
		readonly Dictionary<string, StateMachineBehaviour> m_Behaviours = new Dictionary<string, StateMachineBehaviour>();
		static uint[] s_CrcTable;

		/// <summary>CRC-32 of the name, as an int.</summary>
		public static int StringToHash(string i_Name)
		{
			if (s_CrcTable == null)
			{
				uint[] l_Table = new uint[256];
				for (uint i = 0; i < 256; i++)
				{
					uint l_C = i;
					for (int k = 0; k < 8; k++)
						l_C = (l_C & 1) != 0 ? 0xEDB88320u ^ (l_C >> 1) : l_C >> 1;
					l_Table[i] = l_C;
				}
				s_CrcTable = l_Table;
			}
			uint l_Crc = 0xFFFFFFFFu;
			foreach (byte l_Byte in System.Text.Encoding.UTF8.GetBytes(i_Name))
				l_Crc = s_CrcTable[(l_Crc ^ l_Byte) & 0xFF] ^ (l_Crc >> 8);
			return (int)(l_Crc ^ 0xFFFFFFFFu);
		}

		public void SetTrigger(string i_Name) { SetTrigger(StringToHash(i_Name)); }
		public void SetTrigger(int i_Hash) { if (!m_Triggers.Contains(i_Hash)) m_Triggers.Add(i_Hash); }
		public void ResetTrigger(string i_Name) { ResetTrigger(StringToHash(i_Name)); }
		public void ResetTrigger(int i_Hash) { m_Triggers.Remove(i_Hash); }
		public void SetBool(string i_Name, bool i_Value) { SetBool(StringToHash(i_Name), i_Value); }
		public void SetBool(int i_Hash, bool i_Value) { m_Values[i_Hash] = i_Value ? 1f : 0f; }
		public bool GetBool(string i_Name) { return GetBool(StringToHash(i_Name)); }
		public bool GetBool(int i_Hash) { return GetFloat(i_Hash) != 0f; }
		public void SetFloat(string i_Name, float i_Value) { SetFloat(StringToHash(i_Name), i_Value); }
		public void SetFloat(int i_Hash, float i_Value) { m_Values[i_Hash] = i_Value; }
		public float GetFloat(int i_Hash) { return m_Values.TryGetValue(i_Hash, out float l_Value) ? l_Value : 0f; }
		public void SetInteger(string i_Name, int i_Value) { SetFloat(StringToHash(i_Name), i_Value); }

		/// <summary>Enters the state (full path or short name hash) at that normalized time; the current state only moves its time.</summary>
		public void Play(int i_StateHash, int i_Layer = -1, float i_NormalizedTime = 0f)
		{
			Sync();
			AnimatorStateData l_State = m_Controller != null ? m_Controller.Find(i_StateHash) : null;
			if (l_State == null)
				return;
			if (m_State == null || l_State.m_Name != m_State.m_Name)
				Enter(l_State, i_NormalizedTime);
			else
				m_PrevTime = (m_Time = i_NormalizedTime * l_State.m_Length) - 1e-5f;
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int i_Layer)
		{
			Sync();
			return Info(m_State);
		}

		/// <summary>Transitions are instant here, so there is never a next state.</summary>
		public AnimatorStateInfo GetNextAnimatorStateInfo(int i_Layer) { return new AnimatorStateInfo(); }

		void Update()
		{
			Sync();
			if (m_State == null)
				return;
			AnimatorStateData l_State = m_State;
			if (!l_State.m_Loop && l_State.m_Next.Length > 0 && m_Time >= l_State.m_Length)
				Go(l_State.m_Next);
			else if (!TakeTransition(m_Controller.m_AnyState, true))
				TakeTransition(l_State.m_Transitions, false);

			l_State = m_State;
			float l_Dt = (updateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime) * speed;
			m_Time += l_Dt;
			float l_Prev = m_PrevTime, l_Now = m_Time;
			m_PrevTime = m_Time;
			foreach (AnimationEventData l_Event in l_State.m_Events.ToArray())
			{
				int l_Count = Crossings(l_Event.m_Time, l_State, l_Prev, l_Now);
				for (int i = 0; i < l_Count; i++)
				{
					l_Event.Send(gameObject);
					if (this == null || m_State != l_State)
						return;
				}
			}
		}

		/// <summary>How many times the event time is passed between i_Prev (excluded) and i_Now (included).</summary>
		static int Crossings(float i_Time, AnimatorStateData i_State, float i_Prev, float i_Now)
		{
			if (!i_State.m_Loop || i_State.m_Length <= 0f)
				return i_Prev < i_Time && i_Time <= i_Now ? 1 : 0;
			float l_Len = i_State.m_Length;
			int l_Last = (int)Math.Floor((i_Now - i_Time) / l_Len);
			int l_First = Math.Max(0, (int)Math.Floor((i_Prev - i_Time) / l_Len) + 1);
			return Math.Max(0, l_Last - l_First + 1);
		}

		bool TakeTransition(List<AnimatorTransitionData> i_List, bool i_AnyState)
		{
			foreach (AnimatorTransitionData l_Tr in i_List)
			{
				bool l_HasTrigger = l_Tr.m_Trigger.Length > 0, l_HasBool = l_Tr.m_Bool.Length > 0;
				if (!l_HasTrigger && !l_HasBool)
					continue;
				int l_TriggerHash = StringToHash(l_Tr.m_Trigger);
				if (l_HasTrigger && !m_Triggers.Contains(l_TriggerHash))
					continue;
				if (l_HasBool && GetBool(l_Tr.m_Bool) != l_Tr.m_BoolValue)
					continue;
				if (i_AnyState && !l_HasTrigger && m_State != null && m_State.m_Name == l_Tr.m_To)
					continue;
				m_Triggers.Remove(l_TriggerHash);
				Go(l_Tr.m_To);
				return true;
			}
			return false;
		}

		void Go(string i_StateName)
		{
			AnimatorStateData l_State = m_Controller.m_States.Find(s => s.m_Name == i_StateName);
			if (l_State != null)
				Enter(l_State, 0f);
		}

		void Enter(AnimatorStateData i_State, float i_NormalizedTime)
		{
			if (m_State != null)
				foreach (StateMachineBehaviour l_Behaviour in Behaviours(m_State))
					l_Behaviour.OnStateExit(this, Info(m_State), 0);
			m_State = i_State;
			m_PrevTime = (m_Time = i_NormalizedTime * i_State.m_Length) - 1e-5f;
			foreach (StateMachineBehaviour l_Behaviour in Behaviours(i_State))
				l_Behaviour.OnStateEnter(this, Info(i_State), 0);
		}

		AnimatorStateInfo Info(AnimatorStateData i_State)
		{
			if (i_State == null)
				return new AnimatorStateInfo();
			return new AnimatorStateInfo
			{
				fullPathHash = i_State.FullPathHash,
				normalizedTime = i_State.m_Length > 0f ? Math.Max(0f, m_Time) / i_State.m_Length : 1f,
				loop = i_State.m_Loop,
			};
		}

		/// <summary>Enters the default state when the controller is set or changed.</summary>
		void Sync()
		{
			if (ReferenceEquals(runtimeAnimatorController, m_Controller))
				return;
			m_Controller = runtimeAnimatorController;
			m_State = null;
			m_Behaviours.Clear();
			if (m_Controller == null || m_Controller.m_States.Count == 0)
				return;
			string l_Default = m_Controller.m_DefaultState;
			Enter(m_Controller.m_States.Find(s => s.m_Name == l_Default) ?? m_Controller.m_States[0], 0f);
		}

		List<StateMachineBehaviour> Behaviours(AnimatorStateData i_State)
		{
			List<StateMachineBehaviour> l_List = new List<StateMachineBehaviour>();
			foreach (string l_TypeName in i_State.m_Behaviours)
			{
				string l_Key = i_State.m_Name + "/" + l_TypeName;
				if (!m_Behaviours.TryGetValue(l_Key, out StateMachineBehaviour l_Behaviour))
				{
					l_Behaviour = (StateMachineBehaviour)Activator.CreateInstance(UnityEngine.StandIn.Loader.FindType(l_TypeName));
					m_Behaviours[l_Key] = l_Behaviour;
				}
				l_List.Add(l_Behaviour);
			}
			return l_List;
		}

		/// <summary>A disabled animator starts again from its default state; parameters (and pending triggers) are kept.</summary>
		void OnDisable()
		{
			m_Controller = null;
			m_State = null;
		}
	}
}
