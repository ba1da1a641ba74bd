/*
 * Plays a different m_Sequence item on each Play call, moving forward one step per call and
 * staying on the last item once it is reached. Optional timers run in Update. The decrement timer
 * steps back one item after m_TimeBeforeDecrement seconds without a Play. The reset timer goes
 * back to the first item after m_TimeBeforeReset seconds and stops the current item if it loops.
 * Pause, resume, stop and volume are forwarded to the items, and the component's enabled state
 * serves as the timers-running flag that IsPlaying also checks.
 */
using UnityEngine;
using System.Collections.Generic;

namespace DRAVATRO.Audio
{
	[RequireComponent(typeof(AudioController))]
	public class AudioIncrementalPlay : AudioEventBase
	{
		//=============================================================================
		//Public - Attributes
		//=============================================================================
		public float m_TimeBeforeDecrement = 2f;
		public float m_TimeBeforeReset = 10f;
		
		public List<SequenceItem> 	m_Sequence = new List<SequenceItem>();
		//=============================================================================
		//Private - Methods
		//=============================================================================
		[System.Serializable]
		public class SequenceItem 
		{
			public AudioEventBase m_AudioEvent;
		}
		//=============================================================================
		protected override void Awake()
		{
			base.Awake();			
			// The working countdowns start from the inspector values, and every Play refills them.
			m_WorkTimeBeforeDecrement = m_TimeBeforeDecrement;
			m_WorkTimeBeforeReset = m_TimeBeforeReset;
			
			m_CurrentSequenceItem = null;
			m_CurrentIndex = 0;
			enabled = false;
		}
		//=============================================================================
		protected void Update()
		{
			float l_dt = Time.deltaTime;
			
			if (m_UseDecrementTimer)
			{
				m_WorkTimeBeforeDecrement -= l_dt;
				if (m_WorkTimeBeforeDecrement <= 0f)
				{
					// For example, with three items, three Plays leave the index at 2; after 2 s
					// idle it drops to 1, so the next Play plays the second item. Reaching 0 turns
					// off Update and re-arms the reset countdown.
					if (--m_CurrentIndex <= 0)
					{
						m_CurrentIndex = 0;
						m_WorkTimeBeforeReset = m_TimeBeforeReset;
						enabled = false;
					}
					
					m_WorkTimeBeforeDecrement = m_TimeBeforeDecrement;
				}
			}
			if (m_UseResetTimer)
			{
				m_WorkTimeBeforeReset -= l_dt;
				if (m_WorkTimeBeforeReset <= 0f)
				{
					m_CurrentIndex = 0;
					m_WorkTimeBeforeReset = m_TimeBeforeReset;
					m_WorkTimeBeforeDecrement = m_TimeBeforeDecrement;
					enabled = false;
					
					// Only a looping item is stopped; a one-shot item plays to its end.
					if (m_CurrentSequenceItem.m_AudioEvent.IsPlaying() && m_CurrentSequenceItem.m_AudioEvent.IsLooping())
					{
						m_CurrentSequenceItem.m_AudioEvent.Stop();
					}
					m_CurrentSequenceItem = null;
				}
			}
			
		}
		//=============================================================================
		protected override void OnDestroy()
		{
			base.OnDestroy();
			m_CurrentSequenceItem = null;
		}
		//=============================================================================
		public override void Play(Transform i_Transform = null)
		{
			// While paused, Play resumes instead of moving forward: it calls Play on each item
			// that still reports playing, runs no rules and leaves the index unchanged.
			if (Paused)
			{
				for (int i = 0; i < m_Sequence.Count; ++i)
				{
					if (m_Sequence[i].m_AudioEvent.IsPlaying())
					{
						m_Sequence[i].m_AudioEvent.Play();
					}
				}
				Paused = false;
				// The timers resume only for a sound played since the last reset.
				enabled = m_CurrentSequenceItem != null;
				return;
			}

			// Runs this event's Play rules before the sequence item starts.
			base.Play();
			
			if (i_Transform == null)
			{
				i_Transform = transform;
			}
			
			// Without this, a looping previous item would keep sounding under the new one.
			if (m_CurrentSequenceItem != null && m_CurrentSequenceItem.m_AudioEvent.IsLooping())
			{
				m_CurrentSequenceItem.m_AudioEvent.Stop();
				
			}
			m_CurrentSequenceItem = m_Sequence[m_CurrentIndex];
			
			PlayAudio(m_CurrentSequenceItem, i_Transform);
			
			// Clamps the index to the last item: with three items, later Plays keep repeating item
			// 2.
			if (++m_CurrentIndex >= m_Sequence.Count)
			{
				m_CurrentIndex = m_Sequence.Count-1;
			}

			m_WorkTimeBeforeDecrement = m_TimeBeforeDecrement;
			m_WorkTimeBeforeReset = m_TimeBeforeReset;
		}
		//=============================================================================
		public override void Stop() 
		{
			// Paused is cleared through the property, so pause listeners are notified; base.Stop
			// then runs the Stop rules.
			m_CurrentIndex = 0;
			Paused = false;
			enabled = false;
			base.Stop();

			// Items are stopped only if something was played since the last stop or reset.
			if (m_CurrentSequenceItem != null)
			{
				for (int i = 0; i < m_Sequence.Count; ++i)
				{
					if (m_Sequence[i].m_AudioEvent.IsPlaying())
					{
						m_Sequence[i].m_AudioEvent.Stop();
					}
				}
			}
			m_CurrentSequenceItem = null;
		}
		
		public override bool IsPlaying()
		{ 
			for (int i = 0; i < m_Sequence.Count; ++i)
			{
				if (m_Sequence[i].m_AudioEvent.IsPlaying())
				{
					return true;
				}
			}
			
			// Also counts as playing while the timers run or while paused, even between sounds.
			return (enabled || Paused);
		}
		
		//=============================================================================
		public override void Pause()
		{ 
			// When nothing is active, Pause does nothing: Paused is not set and no pause event
			// fires.
			if (IsPlaying())
			{
				for (int i = 0; i < m_Sequence.Count; ++i)
				{
					if (m_Sequence[i].m_AudioEvent.IsPlaying())
					{
						m_Sequence[i].m_AudioEvent.Pause();
					}
				}
				
				Paused = true;
				enabled = false;
			}
		}
		//=============================================================================
		public override void Mute(bool i_Enable) 
		{ 
			base.Mute(i_Enable);
			
			if (i_Enable)
			{
				SetVolume(0f);
			}
			else
			{
				// Unmuting restores full volume, as AudioEvent does.
				SetVolume(1f);
			}
		}

		/// <summary>
		/// Affects only the current item; before the first Play, or after a stop or reset, there is
		/// none and the call does nothing.
		/// </summary>
		public override void SetVolume(float i_Volume) 
		{ 
			if (m_CurrentSequenceItem == null || m_CurrentSequenceItem.m_AudioEvent == null)
			{
				return;
			}
			m_CurrentSequenceItem.m_AudioEvent.SetVolume(i_Volume);
		}
		
		//=============================================================================
		//Private - Methods
		//=============================================================================
		SequenceItem 	m_CurrentSequenceItem;
		int 			m_CurrentIndex;
		
		void SoundEnded(AudioEventBase i_Event)
		{
			// Unsubscribes itself, so each subscription made in PlayAudio is handled once.
			i_Event.m_AudioEnded -= SoundEnded;
			// With no timers in use, Update has nothing left to do once the sound ends.
			if (m_UseDecrementTimer == false && m_UseResetTimer == false)
			{
				enabled = false;
			}
		} 
		
		void PlayAudio(SequenceItem i_SequenceItem, Transform i_Transform)
		{
			m_CurrentSequenceItem = i_SequenceItem;
			m_CurrentSequenceItem.m_AudioEvent.Play(i_Transform);
			m_CurrentSequenceItem.m_AudioEvent.m_AudioEnded += SoundEnded;
			// Update is enabled only when at least one timer is in use.
			if (m_UseDecrementTimer || m_UseResetTimer)
			{
				enabled = true;
			}
		}
		
		float 		m_WorkTimeBeforeDecrement;
		float 		m_WorkTimeBeforeReset;
		public bool m_UseDecrementTimer;
		public bool m_UseResetTimer;
	}
}
