// Stand-in for Unity's legacy Animation, AnimationState and AnimationClip (UnityEngine): clips play for their length and send their events by SendMessage.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>Clip data: length in seconds, loop, timed events. A clip with no file is blank (length 0).</summary>
	public class AnimationClip : Object
	{
		public float m_Length;
		public bool m_Loop;
		public List<AnimationEventData> m_Events = new List<AnimationEventData>();

		public float length => m_Length;
	}

	/// <summary>The playing state of one clip on an Animation.</summary>
	public class AnimationState
	{
		public AnimationClip clip;
		public float speed = 1f;
		public float time;
		internal bool m_Playing;
	}

	/// <summary>Plays its clips by name; a non-looping clip stops at its end, then a queued clip starts.</summary>
	public class Animation : Behaviour, IEnumerable
	{
		/// <summary>Default clip.</summary>
		public AnimationClip clip;
		public AnimationClip[] m_Animations = new AnimationClip[0];
		public bool m_PlayAutomatically = true;

		readonly List<AnimationState> m_States = new List<AnimationState>();
		readonly List<string> m_Queue = new List<string>();

		public AnimationState this[string i_Name]
		{
			get
			{
				Build();
				return m_States.Find(s => s.clip.name == i_Name);
			}
		}

		public IEnumerator GetEnumerator()
		{
			Build();
			return m_States.GetEnumerator();
		}

		/// <summary>Stops the other clips and plays this one from its start.</summary>
		public bool Play(string i_Name)
		{
			m_Queue.Clear();
			return Begin(i_Name);
		}

		bool Begin(string i_Name)
		{
			AnimationState l_State = this[i_Name];
			if (l_State == null)
				return false;
			foreach (AnimationState l_Other in m_States)
				l_Other.m_Playing = false;
			l_State.time = 0f;
			l_State.m_Playing = true;
			return true;
		}

		/// <summary>Plays the clip once the ones playing now have ended.</summary>
		public void PlayQueued(string i_Name)
		{
			Build();
			if (m_States.Exists(s => s.m_Playing))
				m_Queue.Add(i_Name);
			else
				Play(i_Name);
		}

		/// <summary>No blending here: plays the clip at once.</summary>
		public void CrossFade(string i_Name, float i_FadeLength) { Play(i_Name); }

		void Build()
		{
			if (m_States.Count > 0)
				return;
			if (clip != null)
				m_States.Add(new AnimationState { clip = clip });
			foreach (AnimationClip l_Clip in m_Animations)
				if (l_Clip != null && !m_States.Exists(s => s.clip == l_Clip))
					m_States.Add(new AnimationState { clip = l_Clip });
		}

		void Start()
		{
			Build();
			if (m_PlayAutomatically && clip != null && !m_States.Exists(s => s.m_Playing))
				m_States[0].m_Playing = true;
		}

		void Update()
		{
			bool l_Ended = false;
			foreach (AnimationState l_State in m_States.ToArray())
			{
				if (!l_State.m_Playing)
					continue;
				float l_Prev = l_State.time, l_Len = l_State.clip.m_Length;
				l_State.time += Time.deltaTime * l_State.speed;
				foreach (AnimationEventData l_Event in l_State.clip.m_Events.ToArray())
				{
					float l_At = l_Event.m_Time;
					if (l_State.clip.m_Loop && l_Len > 0f)
						l_At += Mathf.Floor(l_State.time / l_Len) * l_Len;
					if ((l_Prev < l_At || (l_Prev == 0f && l_At == 0f)) && l_At <= l_State.time)
					{
						l_Event.Send(gameObject);
						if (this == null)
							return;
					}
				}
				if (!l_State.clip.m_Loop && l_State.time >= l_Len)
				{
					l_State.m_Playing = false;
					l_Ended = true;
				}
			}
			if (l_Ended && m_Queue.Count > 0 && !m_States.Exists(s => s.m_Playing))
			{
				Begin(m_Queue[0]);
				m_Queue.RemoveAt(0);
			}
		}
	}
}
