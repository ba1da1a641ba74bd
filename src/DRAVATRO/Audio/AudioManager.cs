using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

namespace DRAVATRO.Audio
{
	/// <summary>
	/// Entry point of the game's sounds: keeps the banks registered by the AudioHandlers and sends
	/// a play, stop or pause of an event to the handler whose bank holds it. Also mutes everything,
	/// switches mixer snapshots and the menu's audio listener.
	/// </summary>
	public class AudioManager : Singleton<AudioManager>
	{
		public AudioHandler			m_GeneralAudioHandler;
		public AudioHandler			m_MenuAudioHandler;
		public AudioHandler			m_RaceAudioHandler;
		public AudioHandler			m_CustomAudioHandler;

		[Header("Snapshots")]
		public AudioMixerSnapshot	m_DefaultSnapshot;
		public AudioMixerSnapshot	m_ResultPauseScreen;

		/// <summary>Listens while no kart listener does.</summary>
		public AudioListener		m_MenuAudioListener;

		/// <summary>Each handler subscribes; PlayNextMusic asks them all to switch to their next music.</summary>
		public Action				m_PlayNextMusicCallback;

		private Dictionary<string, AudioHandler>	m_Banks	= new Dictionary<string, AudioHandler>();

		public override void Awake()
		{
			m_DontDestroyOnLoad = true;
			base.Awake();
		}

		/// <summary>A bank registered twice is held by its latest handler.</summary>
		public void Register(string i_BankName, AudioHandler i_Handler)
		{
			m_Banks[i_BankName] = i_Handler;
		}

		public void Unregister(string i_BankName)
		{
			m_Banks.Remove(i_BankName);
		}

		public void Play(AudioID_Global i_ID, Transform i_Transform = null)
		{
			AudioHandler lHandler = GetHandler(i_ID);
			if (lHandler != null)
				lHandler.Play(i_ID, i_Transform);
		}

		/// <summary>An unknown name plays nothing.</summary>
		public void Play(string i_Name, Transform i_Transform)
		{
			AudioID_Global lID;
			if (Enum.TryParse(i_Name, out lID))
				Play(lID, i_Transform);
		}

		public void PlayAtTime(AudioID_Global i_ID, Transform i_Transform, float i_StartTime)
		{
			AudioHandler lHandler = GetHandler(i_ID);
			if (lHandler != null)
				lHandler.PlayAtTime(i_ID, i_Transform, i_StartTime);
		}

		public void Stop(AudioID_Global i_ID)
		{
			AudioHandler lHandler = GetHandler(i_ID);
			if (lHandler != null)
				lHandler.Stop(i_ID);
		}

		public void Pause(AudioID_Global i_ID)
		{
			AudioHandler lHandler = GetHandler(i_ID);
			if (lHandler != null)
				lHandler.Pause(i_ID);
		}

		public void PlayNextMusic()
		{
			if (m_PlayNextMusicCallback != null)
				m_PlayNextMusicCallback();
		}

		/// <summary>Silences every source at once through the listeners' global volume.</summary>
		public void MuteAll(bool i_Mute)
		{
			AudioListener.volume = i_Mute ? 0f : 1f;
		}

		public void SetSnapshot(AudioMixerSnapshot i_Snapshot, float i_TransitionTime)
		{
			i_Snapshot.TransitionTo(i_TransitionTime);
		}

		/// <summary>Goes back to the default snapshot.</summary>
		public void RemoveSnapshot(float i_TransitionTime = 0f)
		{
			m_DefaultSnapshot.TransitionTo(i_TransitionTime);
		}

		public void SetMenuAudioListener(bool i_Enable)
		{
			m_MenuAudioListener.enabled = i_Enable;
		}

		/// <summary>The handler whose bank has an event for i_ID, or null.</summary>
		private AudioHandler GetHandler(AudioID_Global i_ID)
		{
			foreach (AudioHandler lHandler in m_Banks.Values)
			{
				if (lHandler.m_controller != null && lHandler.m_controller.m_AudioEvents.ContainsKey(i_ID))
					return lHandler;
			}
			return null;
		}
	}
}
