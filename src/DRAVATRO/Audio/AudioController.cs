/*
 * Routes playback calls, keyed by AudioID_Global, to the audio events found under this object.
 * Awake fills the lookup once and then disables the component, which has no per-frame work. Calls
 * with an unregistered ID do nothing, and the two queries return false for one.
 */
using UnityEngine;
using System.Collections.Generic;
namespace DRAVATRO.Audio
{
	public class AudioController : MonoBehaviour
	{
        public	Dictionary<AudioID_Global, AudioEventBase>		m_AudioEvents;
        public string                                           m_BankName = string.Empty;

        private void Awake()
		{
			BuildEventsDic();
			enabled = false;
        }

		public void Play(AudioID_Global i_ID, Transform i_Transform = null)
		{
			AudioEventBase result;
			if (m_AudioEvents.TryGetValue(i_ID, out result))
			{
				result.Play(i_Transform);
			}
		}

		public void PlayAtTime(AudioID_Global i_ID, Transform i_Transform = null, float i_StartTime = 0.0f)
		{
			AudioEventBase result;
			if (m_AudioEvents.TryGetValue(i_ID, out result))
			{
				result.PlayAtTime(i_Transform, i_StartTime);
			}
		}

		public void Stop(AudioID_Global i_ID)
		{
			AudioEventBase result;
			if (m_AudioEvents.TryGetValue(i_ID, out result))
			{
				result.Stop();
			}
		}

		public void Pause(AudioID_Global i_ID)
		{
			AudioEventBase result;
			if (m_AudioEvents.TryGetValue(i_ID, out result))
			{
				result.Pause();
			}
		}

		public bool IsPlaying(AudioID_Global i_ID)
		{
			AudioEventBase result;
			if (m_AudioEvents.TryGetValue(i_ID, out result))
			{
				return result.IsPlaying();
			}
			return false;
		}

		public bool IsLooping(AudioID_Global i_ID)
		{
			AudioEventBase result;
			if (m_AudioEvents.TryGetValue(i_ID, out result))
			{
				return result.IsLooping();
			}
			return false;
		}

		private void BuildEventsDic()
		{
			if (this.m_AudioEvents != null)
			{
				this.m_AudioEvents.Clear();
			}
			else
			{
				this.m_AudioEvents = new Dictionary<AudioID_Global, AudioEventBase>();
			}
			// GetComponentsInChildren also returns components on this object itself and, by
			// default, skips inactive ones.
			foreach (AudioEventBase current in base.GetComponentsInChildren<AudioEventBase>())
			{
                try
                {
				    // m_EventName must match an AudioID_Global member name exactly. The catch
				    // drops names that fail to parse and IDs already added, since Add throws on a
				    // duplicate key, so the first event found for an ID wins.
				    AudioID_Global key = (AudioID_Global)System.Enum.Parse(typeof(AudioID_Global), current.m_EventName);
				    this.m_AudioEvents.Add(key, current);
                }
                catch
                {
                }
			}
		}

		public void ValueChangeInInspector()
		{
			BuildEventsDic();
		}
	}
}
