/*
 * Fades an AudioEvent's volume in after each play. The play event resets the timer, sets the
 * volume to 0 and enables Update. Update then sets the volume from the curve every frame, and once
 * the fade time has passed it leaves the volume at 1. Stop, pause, or the event no longer playing
 * all end the per-frame work; resuming enables it again only if a fade was under way.
 */
using UnityEngine;

namespace DRAVATRO.Audio
{
	public class AudioFXFadeIn : AudioFXBase 
	{
		//=============================================================================
		//Public - Attributes
		//=============================================================================
		public float 			m_FadingTime = 1f;
		public AnimationCurve 	m_Curve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
		
		float 					m_Timer;
		bool					m_FxEnable;
		//=============================================================================
		//Private - Methods
		//=============================================================================
		protected override void Reset()
		{
			base.Reset();
			m_Curve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
		}
		//=============================================================================
		void Awake()
		{
			m_AudioEvent.m_AudioPlay 			+= new AudioEventBase.AudioEffect(PlayEvent);
			m_AudioEvent.m_AudioStop 			+= new AudioEventBase.AudioEffect(StopEvent);
			m_AudioEvent.m_AudioPause 			+= new AudioEventBase.AudioEffect(PauseEvent);
			
			m_FxEnable = false;
			enabled = false;
			
			// The fade length comes from the last curve key and replaces the inspector value; for
			// example, keys (0,0) and (2,1) give a 2-second fade.
			m_FadingTime = m_Curve.keys[m_Curve.length-1].time;
		}
		//=============================================================================
		void Update()
		{
			if (m_AudioEvent.IsPlaying() == false)
			{
				m_FxEnable = false;
				enabled = false;
				return;
			}
			
			m_Timer += Time.deltaTime;
			if (m_Timer >= m_FadingTime)
			{
				m_AudioEvent.SetVolume(1f);
				m_FxEnable = false;
				enabled = false;
				return;
			}
			
			// The curve is sampled in seconds, not on a 0–1 scale: at 1 s on a curve ending at
			// (2,1), the volume is 0.5. Clamp01 keeps any overshoot within 0–1.
			m_AudioEvent.SetVolume(Mathf.Clamp01(m_Curve.Evaluate(m_Timer)));
		}
		void OnDestroy()
		{
		}
		
		void PlayEvent(AudioEventBase i_Audio)
		{
			m_Timer = 0f;
			m_AudioEvent.SetVolume(0f);
			
			m_FxEnable = true;
			enabled = true;
		}
		void StopEvent(AudioEventBase i_Audio)
		{
			m_FxEnable = false;
			enabled = false;
		}
		void PauseEvent(AudioEventBase i_Audio)
		{
			if (i_Audio.Paused)
			{
				enabled = false;
				return;
			}
			
			if (m_FxEnable)
			{
				enabled = true;
				return;
			}
		}
	}
}
