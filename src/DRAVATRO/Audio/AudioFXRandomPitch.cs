/*
 * On each play, sets the AudioSource pitch to the event's m_Pitch plus a random offset between the
 * min and max fields.
 */
using UnityEngine;

namespace DRAVATRO.Audio
{
	public class AudioFXRandomPitch : AudioFXBase 
	{
		public float	m_RandomPichRangeMin = .1f;
		public float	m_RandomPichRangeMax = .1f;
		
		void Awake()
		{
			m_AudioEvent.m_AudioPlay += new AudioEventBase.AudioEffect(PlayEvent);
			enabled = false;
		}
		
		
		void PlayEvent(AudioEventBase i_Audio)
		{
			float r = Random.Range(m_RandomPichRangeMin, m_RandomPichRangeMax);
			m_AudioEvent.m_MySource.pitch = m_AudioEvent.m_Pitch + r; 
		}
	}
}
