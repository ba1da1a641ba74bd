/*
 * Blends a set of child audio events using one power value, from 0 to AudioEventGroup.m_MaxPower.
 * Each child owns a power range. SetPower starts the children whose range holds the current power,
 * sets their volume from their start or end curve, and silences and stops the rest. Play arms the
 * container and applies the stored power, and Update reapplies it every frame while playing, so
 * writing m_BlendPower directly takes effect. Pause, Stop, SetVolume and Mute pass through to
 * every non-null child.
 */
using UnityEngine;
using System.Collections.Generic;

namespace DRAVATRO.Audio
{
	[System.Serializable]
	public class AudioBlendContainer : AudioEventBase
	{
		/// <summary>
		/// Set to true by CheckForAudioSource once any group holds a blend event; nothing sets it
		/// back to false.
		/// </summary>
		private bool				m_ContainAudioSource;
		private bool				m_IsPlaying;
		public	float				m_BlendPower;

		//For Editor Stuff
		[SerializeField]
		public List<AudioEventGroup>	m_AudioEventGroupList =  new List<AudioEventGroup>();

		protected override void Awake()
		{
			base.Awake();
			m_IsPlaying = false;
			// Caches whether any group has blend events, which decides how IsPlaying and Pause
			// behave.
			CheckForAudioSource();
		}

		protected override void OnDestroy() { }

		public override void Play(Transform i_Transform = null)
		{
			if (Paused)
			{
				Paused = false;
				ResumeSound();
			}
			else
			{
				// On a fresh start, m_IsPlaying is raised before SetPower, because SetPower does
				// nothing unless IsPlaying already reports true. A container that is already
				// playing only forwards to base.Play.
				if (!IsPlaying())
				{
					if(!m_IsPlaying)
						m_IsPlaying = true;
					SetPower(m_BlendPower);
				}

				base.Play();
			}
		}

		public void Update()
		{
			// While paused, IsPlaying is false, so the children are left as they are until the
			// container resumes.
			if (IsPlaying())
			{
				SetPower(m_BlendPower);
			}
		}

		public override void Stop()
		{
            m_IsPlaying = false;
			base.Stop();
			// m_IsPlaying is cleared first so Update stops reapplying power. Only children that
			// report playing are stopped.
			for (int i = 0; i < m_AudioEventGroupList.Count; i++)
			{
				for (int j = 0; j < m_AudioEventGroupList[i].m_BlendAudioEvents.Count; j++)
				{
					if (m_AudioEventGroupList[i].m_BlendAudioEvents[j].m_AudioEvent != null && m_AudioEventGroupList[i].m_BlendAudioEvents[j].m_AudioEvent.IsPlaying())
					{
						m_AudioEventGroupList[i].m_BlendAudioEvents[j].m_AudioEvent.Stop();
					}
				}
			}
		}

		public override void Pause()
		{
			// A container with no blend events ignores Pause and leaves Paused false.
			if (m_ContainAudioSource)
			{
				for (int i = 0; i < m_AudioEventGroupList.Count; i++)
				{
					for (int j = 0; j < m_AudioEventGroupList[i].m_BlendAudioEvents.Count; j++)
					{
						if (m_AudioEventGroupList[i].m_BlendAudioEvents[j].m_AudioEvent != null)
						{
							m_AudioEventGroupList[i].m_BlendAudioEvents[j].m_AudioEvent.Pause();
						}
					}
				}
				Paused = true;
			}
		}

		/// <summary>
		/// Blend events added after Awake are picked up here. An empty container never counts as
		/// playing.
		/// </summary>
		public override bool IsPlaying()
		{
			if (m_ContainAudioSource)
				return !Paused && m_IsPlaying;
			else
				return CheckForAudioSource() && m_IsPlaying;
		}

		public override void SetVolume(float i_Volume)
		{
			// Every child gets the same value, unscaled by the blend curves; the next SetPower
			// call overwrites child volumes again.
			base.SetVolume(i_Volume);

			for (int i = 0; i < m_AudioEventGroupList.Count; i++)
			{
				for (int j = 0; j < m_AudioEventGroupList[i].m_BlendAudioEvents.Count; j++)
				{
					if (m_AudioEventGroupList[i].m_BlendAudioEvents[j].m_AudioEvent != null)
						m_AudioEventGroupList[i].m_BlendAudioEvents[j].m_AudioEvent.SetVolume(i_Volume);
				}
			}
		}

		public void SetPower(float i_Power)
		{
			// With the default max of 100, SetPower(150) stores 100 and SetPower(-5) stores 0. The
			// value is stored even when muted or stopped, ready for the next Play.
			m_BlendPower = Mathf.Clamp(i_Power, 0, AudioEventGroup.m_MaxPower);
            if (m_Mute || !IsPlaying())
                return;

			for (int i = 0; i < m_AudioEventGroupList.Count; i++)
			{
				for (int j = 0; j < m_AudioEventGroupList[i].m_BlendAudioEvents.Count; j++)
				{
			 		if (m_AudioEventGroupList[i].m_BlendAudioEvents[j].m_AudioEvent != null)
					{
						UpdateBlendAudioEventVolume(m_AudioEventGroupList[i].m_BlendAudioEvents[j]);
					}
				}
			}
		}

		public override void Mute(bool i_Enable)
		{
			base.Mute(i_Enable);

			if (m_ContainAudioSource)
			{
                // Muting zeroes every child. Unmuting goes through SetPower, which rebuilds each
                // child's volume from its curves.
                if (i_Enable)
                {
                    for (int i = 0; i < m_AudioEventGroupList.Count; i++)
                    {
                        for (int j = 0; j < m_AudioEventGroupList[i].m_BlendAudioEvents.Count; j++)
                        {
                            if (m_AudioEventGroupList[i].m_BlendAudioEvents[j].m_AudioEvent != null)
                            {
                                m_AudioEventGroupList[i].m_BlendAudioEvents[j].m_AudioEvent.SetVolume(0.0f);
                            }
                        }
                    }
                }
                else
                {
                    SetPower(m_BlendPower);
                }
			}
		}

		private bool CheckForAudioSource()
		{
			for (int i = 0; i < m_AudioEventGroupList.Count; i++)
			{
				if(m_AudioEventGroupList[i].m_BlendAudioEvents.Count > 0)
				{
					m_ContainAudioSource = true;
					return true;
				}
			}
			return false;
		}

		private void UpdateBlendAudioEventVolume(BlendAudioEvent i_AudioEvent)
		{
			if (IsInRange(m_BlendPower, i_AudioEvent.m_StartPower, i_AudioEvent.m_EndPower))
			{
				if(!i_AudioEvent.m_AudioEvent.IsPlaying())
					i_AudioEvent.m_AudioEvent.Play();

				// Where the two curves overlap, the end curve wins. Each curve is used only if it
				// has exactly two keys whose times span the power. Example: end-curve keys at 20
				// and 25 with power 22 give EndCurve.Evaluate(22); at power 10 the start curve is
				// tried, and failing that the volume is 1.
				if (i_AudioEvent.m_EndCurve.keys.Length == 2 && IsInRange(m_BlendPower, i_AudioEvent.m_EndCurve[0].time, i_AudioEvent.m_EndCurve[1].time))
				{
					i_AudioEvent.m_AudioEvent.SetVolume(i_AudioEvent.m_EndCurve.Evaluate(m_BlendPower));
				}
				else if (i_AudioEvent.m_StartCurve.keys.Length == 2 && IsInRange(m_BlendPower, i_AudioEvent.m_StartCurve[0].time, i_AudioEvent.m_StartCurve[1].time))
				{
					i_AudioEvent.m_AudioEvent.SetVolume(i_AudioEvent.m_StartCurve.Evaluate(m_BlendPower));
				}
				else
				{
					i_AudioEvent.m_AudioEvent.SetVolume(1.0f);
				}
			}
			else
			{
				// Outside its range a child is silenced and stopped, so moving the power hands
				// sound over from one child to the next.
				i_AudioEvent.m_AudioEvent.SetVolume(0.0f);
				if (i_AudioEvent.m_AudioEvent.IsPlaying())
					i_AudioEvent.m_AudioEvent.Stop();
			}
		}

		private bool IsInRange(float i_Value, float i_Min, float i_Max)
		{
			// Both ends are inclusive, so a power exactly on a shared boundary keeps both
			// neighbouring children active.
			return i_Value >= i_Min && i_Value <= i_Max;
		}

		private void ResumeSound()
		{
			if (m_ContainAudioSource)
			{
				for (int i = 0; i < m_AudioEventGroupList.Count; i++)
				{
					for (int j = 0; j < m_AudioEventGroupList[i].m_BlendAudioEvents.Count; j++)
					{
						if (m_AudioEventGroupList[i].m_BlendAudioEvents[j].m_AudioEvent != null)
						{
							// Every non-null child is played; on a paused AudioEvent this resumes
							// it. SetPower then silences and stops the children outside the
							// current range.
							m_AudioEventGroupList[i].m_BlendAudioEvents[j].m_AudioEvent.Play();
						}
					}
				}
			}

			SetPower(m_BlendPower);
		}

		[System.Serializable]
		public class AudioEventGroup
		{
			public string					m_GroupName;
			public List<BlendAudioEvent>	m_BlendAudioEvents = new List<BlendAudioEvent>();
			/// <summary>
			/// Static, so one maximum is shared by every group of every container.
			/// </summary>
			public static float				m_MaxPower = 100;

			public void AjustBlendAudioEvents()
			{
				for (int i = 0; i < m_BlendAudioEvents.Count; i++)
				{
					// Splits 0..m_MaxPower into equal slices in list order. With 4 events and a
					// max of 100 the ranges are 0-25, 25-50, 50-75 and 75-100, so neighbours share
					// a boundary. Curves are left untouched.
					m_BlendAudioEvents[i].m_StartPower = Mathf.Clamp(((float)(i + 0) / m_BlendAudioEvents.Count) * m_MaxPower, 0.0f, m_MaxPower);
					m_BlendAudioEvents[i].m_EndPower = Mathf.Clamp(((float)(i + 1) / m_BlendAudioEvents.Count) * m_MaxPower, 0.0f, m_MaxPower);
				}
			}
		}

		[System.Serializable]
		public class BlendAudioEvent
		{
			public AudioEventBase	m_AudioEvent;
			public float			m_StartPower;
			public float			m_EndPower;
			/// <summary>
			/// A curve is only consulted when it has exactly two keys.
			/// </summary>
			public AnimationCurve	m_StartCurve = new AnimationCurve();
			public AnimationCurve	m_EndCurve = new AnimationCurve();
		}
	}
}
