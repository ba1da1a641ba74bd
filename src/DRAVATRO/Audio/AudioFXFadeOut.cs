/*
 * Turns a stop of an AudioEvent into a fade-out. The stop hook starts a timer. Update then scales
 * the volume by the curve and by the volume captured at Awake, and calls StopFromFX once the fade
 * time has passed. A second stop during the fade ends the sound at once, playing again cancels the
 * fade, and pausing holds the fade until resume.
 */
using UnityEngine;

namespace DRAVATRO.Audio
{
	public class AudioFXFadeOut : AudioFXBase 
	{
		//=============================================================================
		//Public - Attributes
		//=============================================================================
		public float 			m_FadingTime = 1f;
		public AnimationCurve 	m_Curve = AnimationCurve.Linear(0f, 1f, 1f, 0f);
		
		float 					m_Timer;
		bool					m_FxEnable;
		float					m_InitialVolume;
		//=============================================================================
		//Private - Methods
		//=============================================================================
		protected override void Reset()
		{
			base.Reset();
			m_Curve = AnimationCurve.Linear(0f, 1f, 1f, 0f);
		}
		//=============================================================================
		void Awake()
		{
			m_AudioEvent.m_AudioEffectHookStop 	+= new AudioEventBase.AudioEffect(EffectHookStopEvent);
			m_AudioEvent.m_AudioPlay 			+= new AudioEventBase.AudioEffect(PlayEvent);
			m_AudioEvent.m_AudioPause 			+= new AudioEventBase.AudioEffect(PauseEvent);
			m_AudioEvent.m_AudioStop 			+= new AudioEventBase.AudioEffect(StopEvent);
			
			m_FxEnable = false;
			enabled = false;
			
			// Read only once at Awake, so later changes to m_VolumeFactor do not change the
			// starting level of the fade.
			m_InitialVolume = m_AudioEvent.m_VolumeFactor;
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
			if (m_Timer >= m_FadingTime && m_FxEnable)
			{
				m_AudioEvent.StopFromFX();
				m_FxEnable = false;
				enabled = false;
				return ;
			}
			
			// Time is divided by m_FadingTime. For example, with a 1 s fade, an initial volume of
			// 0.8 and the default curve, at 0.25 s the volume is 0.75 × 0.8 = 0.6.
			m_AudioEvent.SetVolume(Mathf.Clamp01(m_Curve.Evaluate(m_Timer / m_FadingTime ) ) * m_InitialVolume);
		}
		void OnDestroy()
		{
		}
		
		void EffectHookStopEvent(AudioEventBase i_Audio)
		{
			// If a fade is already running, a repeated stop skips the rest of the fade and stops
			// immediately.
			if (m_FxEnable)
			{
				m_FxEnable = false;
				enabled = false;
				m_AudioEvent.StopFromFX();
				return ;
			}
			
			m_Timer = 0f;
			m_FxEnable = true;
			
			// While paused, the fade is armed but waits; PauseEvent enables it when playback
			// resumes.
			if (m_AudioEvent.Paused)
			{
				enabled = false;
				return ;
			}
			enabled = true;
		}
		void PlayEvent(AudioEventBase i_Audio)
		{
			m_FxEnable = false;
			enabled = false;
		}
		void StopEvent(AudioEventBase i_Audio)
		{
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
