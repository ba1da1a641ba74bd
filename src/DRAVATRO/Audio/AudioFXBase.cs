/*
 * Base for effect components placed next to an AudioSource and an AudioEvent; Reset links the
 * sibling AudioEvent and leaves the component disabled.
 */
using UnityEngine;

namespace DRAVATRO.Audio
{
	[RequireComponent(typeof(AudioSource), typeof(AudioEvent))]
	public class AudioFXBase : MonoBehaviour 
	{
		public AudioEvent m_AudioEvent;
		
		//=============================================================================
		//Protected - Methods
		//=============================================================================
		protected virtual void Reset()
		{
			m_AudioEvent = GetComponent<AudioEvent>();
			enabled = false;
		}
	}
}
