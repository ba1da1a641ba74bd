/*
 * Plays one clip through the AudioSource on the same object, follows a target transform, and
 * reports start and end through the base class's send methods. The object whose name lacks "Clone"
 * acts as the prefab. With m_AllowMultipleAudio it registers itself with PoolManager in Start, and
 * while it is playing, further plays go to pooled clones parented under it. Clones return to the
 * pool when their clip ends or they are stopped. The component stays disabled while silent;
 * playback enables it so that Update can detect the clip's end.
 */
using System;
using UnityEngine;

namespace DRAVATRO.Audio
{
    [RequireComponent(typeof(AudioSource))]
	public class AudioEvent : AudioEventBase
	{
		public AudioSource			m_MySource;
		private bool				m_ContainAudioSource;
		private bool				m_CreatePool;
		private Transform			m_TargetTransform;
		private Transform			m_MyTransform;

		[HideInInspector]
		public bool					m_Clone = false;
		public bool					m_AllowMultipleAudio;
		public int					m_AudioInstanceMax;
		[HideInInspector]
		public float				m_VolumeFactor =  1.0f;
		public float                m_Volume = 1.0f;
		public float                m_Pitch = 1.0f;
		public float                m_Pan = 0.0f;
		private float				m_SampleSecond;

		/// <summary>
		/// Zero while muted, so every source volume derived from it is silent.
		/// </summary>
		public float				Volume { get { return (m_Mute ? 0 : m_Volume); } }

		protected override void Awake()
		{
			base.Awake();
			m_MyTransform = transform;
			m_MySource = GetComponent<AudioSource>();
			if (m_MySource != null)
			{
				m_ContainAudioSource = true;
				enabled = true;
				// The source stays disabled until a play call enables it.
				m_MySource.enabled = false;
			}

			// Unity's Instantiate appends "(Clone)" to copies, so pooled copies mark themselves
			// here.
			if (gameObject.name.Contains("Clone"))
				m_Clone = true;


			// Samples per second of the clip, used by Update to look a short step ahead. The
			// source must have a clip assigned by the time Awake runs.
			m_SampleSecond = m_MySource.clip.samples / m_MySource.clip.length;
		}

		private void Start()
		{
			if (m_MySource != null && !m_MySource.isPlaying)
			{
				this.enabled = false;
			}
			//Once, when audio event is instantiate, we create a pool if it is a prefab
			if (!m_Clone && m_AllowMultipleAudio)
			{
				// A max of zero or less is raised to one, so the pool holds at least one clone.
				if (m_AudioInstanceMax <= 0)
					m_AudioInstanceMax = 1;
				PoolManager.Instance.AddLoadedPrefabToPool(gameObject, m_EventName, null, m_AudioInstanceMax);
				m_CreatePool = true;
			}
		}

		protected void Update()
		{
			if (m_ContainAudioSource)
			{
				// The event ends when the source has stopped or is within about 0.0333 s of the
				// last sample; for a 44100-samples-per-second clip that margin is 1468 samples.
				// Paused and looping events keep running.
				if (!m_MySource.isPlaying || m_MySource.timeSamples + (int)(m_SampleSecond * 0.0333f) >= m_MySource.clip.samples)
				{
					if (!Paused && !IsLooping())
					{
						enabled = false;
						m_MySource.enabled = false;
						SendAudioEnded();
						StopAndReturnToPool();
					}
				}

				if (m_MyTransform != null && m_TargetTransform != null)
				{
					m_MyTransform.position = m_TargetTransform.position;
				}
			}
		}

		private void PoolOnStart()
		{
			enabled = false;
			m_MySource.enabled = false;
		}

		protected override void OnDestroy()
		{
			if (!m_Clone && m_AllowMultipleAudio && m_AudioInstanceMax > 0)
			{
				if (m_CreatePool && !PoolManager.IsDestroyed())
					PoolManager.Instance.RemovePrefabFromPool(m_EventName, this.gameObject);
			}
		}

		public override void Play(Transform i_Transform = null)
		{
			// A paused event resumes where it stopped instead of restarting.
			if (Paused)
			{
				Paused = false;
				ResumeSound();
				return;
			}

			m_TargetTransform = i_Transform != null ? i_Transform : m_MyTransform;
			transform.position = m_TargetTransform.position;

			// If the prefab is already sounding, the play goes to a clone and this object keeps
			// playing.
			if (PlayFromPool(m_TargetTransform))
				return;

			base.Play(m_TargetTransform);
			// ForcePlay runs only when SendAudioHookPlay returns false; otherwise this method does
			// not start the source itself.
			if (!SendAudioHookPlay())
				ForcePlay();
		}

		public void ForcePlay()
		{
			if (m_ContainAudioSource)
			{
				// Starting resets the SetVolume factor, so the source begins at Volume: m_Volume,
				// or 0 while muted.
				m_VolumeFactor = 1.0f;
				m_MySource.volume = Volume;
				m_MySource.pitch = m_Pitch;
                m_MySource.panStereo = m_Pan;
				enabled = true;
				m_MySource.enabled = true;
				SendAudioPlay();
				m_MySource.Play();
			}
		}

		public override void PlayAtTime(Transform i_Transform = null, float i_StartTime = 0.0f)
		{
			if (Paused)
			{
				Paused = false;
				ResumeSound();
				return;
			}

			m_TargetTransform = i_Transform != null ? i_Transform : m_MyTransform;
			transform.position = m_TargetTransform.position;

			if (PlayFromPool(m_TargetTransform))
				return;

			base.PlayAtTime(m_TargetTransform, i_StartTime);
			if (!SendAudioHookPlayAtTime())
				ForcePlayAtTime(i_StartTime);
		}

		public void ForcePlayAtTime(float i_StartTime = 0.0f)
		{
			if (m_ContainAudioSource)
			{
				m_VolumeFactor = 1.0f;
				m_MySource.volume = Volume;
				m_MySource.pitch = m_Pitch;
                m_MySource.panStereo = m_Pan;
				enabled = true;
				m_MySource.enabled = true;
				SendAudioPlayAtTime();
				m_MySource.Play();
				m_MySource.time = i_StartTime;
			}
		}

		public void ChangePitch(float i_Pitch)
		{
			m_Pitch = i_Pitch;
			m_MySource.pitch = m_Pitch;
		}
        public void ChangeVolume(float i_Volume)
        {
            m_Volume = i_Volume;
            // Applies Volume without m_VolumeFactor, unlike SetVolume.
            m_MySource.volume = Volume;
        }

        public override void Stop()
		{
			base.Stop();

			// For a looping prefab, every clone in use is stopped as well; looping clones never
			// end through Update.
			if (!m_Clone && m_ContainAudioSource && m_MySource.loop)
			{
				StopAllSounds();
			}

			if (!SendAudioStop())
				ForceStop();
		}

	#region...AudioEvent
		public override void Pause()
		{
			base.Pause();
			// Paused is only raised when the source was actually playing.
			if (m_ContainAudioSource && m_MySource.isPlaying)
			{
				m_MySource.Pause();
				Paused = true;
			}
		}

		public void StopFromFX()
		{
			if (m_ContainAudioSource)
			{
				m_MySource.Stop();
				Paused = false;
				enabled = false;
				m_MySource.enabled = false;
				SendAudioEnded();
			}
			StopAndReturnToPool();
		}

		public void ForceStop()
		{
			if (m_ContainAudioSource)
			{
				m_MySource.Stop();
				Paused = false;
				enabled = false;
				m_MySource.enabled = false;
				SendAudioEnded();
			}
			
			// A clone goes back to the pool; the prefab stays in place.
			StopAndReturnToPool();

			if (!m_Clone && m_ContainAudioSource && m_MySource.loop)
			{
				StopAllSounds();
			}
		}

		public override bool IsPlaying()
		{
			if (m_ContainAudioSource)
				return m_MySource.isPlaying || Paused;

			return false;
		}

		public override bool IsLooping()
		{
			if (m_ContainAudioSource)
				return m_MySource.loop;

			return false;
		}

		public override void SetVolume(float i_Volume)
		{
			m_VolumeFactor = i_Volume;
			base.SetVolume(i_Volume);
			if (m_ContainAudioSource)
				m_MySource.volume = i_Volume * Volume;
		}

		public override void SetTime(float i_Time)
		{
			base.SetTime(i_Time);
			if (m_ContainAudioSource)
				m_MySource.time = i_Time;
		}

		public override void Mute(bool i_Enable)
		{
			base.Mute(i_Enable);
			if (m_ContainAudioSource)
			{
				m_MySource.mute = i_Enable;

				// This stores a factor of 0 or 1, so unmuting restores factor 1, not the factor
				// set before muting.
				if (i_Enable)
					SetVolume(0);
				else
					SetVolume(1);

				if (!m_Clone)
				{
					// Reaches the clones that PlayFromPool parented under the prefab. Every child
					// object is expected to carry an AudioEvent.
					for (int i = 0; i < transform.childCount; i++)
						transform.GetChild(i).GetComponent<AudioEvent>().Mute(i_Enable);
				}
			}
		}
	#endregion

	#region...Private
		private void ResumeSound()
		{
			if (m_ContainAudioSource)
			{
				m_MySource.Play();
			}
		}

		private void StopAndReturnToPool()
		{
			if(m_Clone)
				PoolManager.Instance.PoolObject(gameObject);
		}

		private bool PlayFromPool(Transform i_Transform = null)
		{
			//If prefab is playing and multiple audio are allowed, we call audio event from the pool
			if (!m_Clone && IsPlaying() && m_AllowMultipleAudio)
			{
				//Get Object Not playing yet
				var go = PoolManager.Instance.GetObjectForType(m_EventName, m_TargetTransform.position, m_TargetTransform.rotation, true);

				//If object not exist, check if there is any object to reuse
				if (go == null)
				{
					// With no free clone, the first in-use clone is force-stopped so that the
					// retry can reuse it.
					go = PoolManager.Instance.GetUsePoolFirstObject(m_EventName);
					if (go != null)
						go.GetComponent<AudioEvent>().ForceStop();

					//Retry to get an object not playing
					go = PoolManager.Instance.GetObjectForType(m_EventName, m_TargetTransform.position, m_TargetTransform.rotation, true);
				}

				//if we have an object to return
				if (go != null)
				{
					AudioEvent ae = go.GetComponent<AudioEvent>();
					ae.Mute(m_MySource.mute);
					go.transform.SetParent(transform);
					ae.Play(i_Transform);
				}
				// Returns true even when no clone was obtained. The prefab's own source is then
				// not restarted, and this play is dropped.
				return true;
			}
			return false;
		}

		private void StopAllSounds()	//I did custom Stop because this function works with LOOP and AudioController
		{
			if (!m_Clone && m_AllowMultipleAudio)
			{
				GameObject[] go = PoolManager.Instance.GetUsePoolObject(m_EventName);
				if (go != null)
				{
					for (int i = 0; i < go.Length; i++)
						go[i].GetComponent<AudioEvent>().Stop();
				}
			}
		}
	#endregion...Private
	}
}
