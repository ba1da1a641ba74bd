// Stand-in for Unity's RuntimeAnimatorController (UnityEngine): plain controller data (states, transitions, timed events) that Animator plays.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>An animator controller as data: states with their length, events and transitions.</summary>
	public class RuntimeAnimatorController : Object
	{
		/// <summary>State entered first; "" = the first listed state.</summary>
		public string m_DefaultState = "";
		public List<AnimatorStateData> m_States = new List<AnimatorStateData>();
		/// <summary>Transitions taken from any state.</summary>
		public List<AnimatorTransitionData> m_AnyState = new List<AnimatorTransitionData>();

		/// <summary>The state with that full path hash, short name hash or name; null if none.</summary>
		internal AnimatorStateData Find(int i_Hash)
		{
			foreach (AnimatorStateData l_State in m_States)
				if (l_State.FullPathHash == i_Hash || Animator.StringToHash(l_State.m_Name) == i_Hash)
					return l_State;
			return null;
		}
	}

	/// <summary>One state: its clip length in seconds, loop, events, behaviours and transitions out.</summary>
	[Serializable]
	public class AnimatorStateData
	{
		public string m_Name = "";
		public float m_Length = 1f;
		public bool m_Loop;
		/// <summary>State entered when a non-looping state reaches its end; "" = stay.</summary>
		public string m_Next = "";
		public List<AnimationEventData> m_Events = new List<AnimationEventData>();
		/// <summary>StateMachineBehaviour type names, created once per animator.</summary>
		public List<string> m_Behaviours = new List<string>();
		public List<AnimatorTransitionData> m_Transitions = new List<AnimatorTransitionData>();

		internal int FullPathHash => Animator.StringToHash("Base Layer." + m_Name);
	}

	/// <summary>A transition to m_To when its trigger is set (consumed) and/or its bool has m_BoolValue.</summary>
	[Serializable]
	public class AnimatorTransitionData
	{
		public string m_Trigger = "";
		public string m_Bool = "";
		public bool m_BoolValue = true;
		public string m_To = "";
	}

	/// <summary>An animation event: at m_Time seconds into the state, SendMessage(m_Function[, m_Param]).</summary>
	[Serializable]
	public class AnimationEventData
	{
		public float m_Time;
		public string m_Function = "";
		/// <summary>"" = no argument; else sent as int if it parses, then float, else string.</summary>
		public string m_Param = "";

		internal void Send(GameObject i_Target)
		{
			if (m_Param.Length == 0)
				i_Target.SendMessage(m_Function, SendMessageOptions.DontRequireReceiver);
			else if (int.TryParse(m_Param, out int l_Int))
				i_Target.SendMessage(m_Function, l_Int, SendMessageOptions.DontRequireReceiver);
			else if (float.TryParse(m_Param, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float l_Float))
				i_Target.SendMessage(m_Function, l_Float, SendMessageOptions.DontRequireReceiver);
			else
				i_Target.SendMessage(m_Function, m_Param, SendMessageOptions.DontRequireReceiver);
		}
	}
}
