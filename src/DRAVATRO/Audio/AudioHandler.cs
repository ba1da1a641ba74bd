/*
 * Gives access to one bank of audio events. In Start it gets an AudioController, either from this
 * object or its children or by instantiating a resource. It can register itself with AudioManager
 * under the controller's bank name, and it subscribes to the manager's next-music callback. Play,
 * Stop, Pause and the queries accept either an AudioID_Global or its name, and they are ignored or
 * return false until a controller is loaded. Music and ambiance track what is currently playing,
 * so a new request stops the previous one first.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

namespace DRAVATRO.Audio
{
	public class AudioHandler : MonoBehaviour
	{
		public ResourcesAsset	m_Resource;
		public string			m_BundleName;
		public AudioType 		m_AudioType;
		
		public enum AudioType
		{
			Resource,
			Object,
		}

		[HideInInspector]public AudioController		m_controller ;
		
		public bool m_RegisterBank = true;
		
		/// <summary>
		/// Set only in Start; with Resource mode and no m_Resource it stays false, and every call
		/// is then ignored.
		/// </summary>
		bool 				m_RessourcesLoaded;
		
		//=============================================================================
		//Music
		//=============================================================================
		AudioID_Global		m_MusicPlaying;
		AudioID_Global		m_NextMusic;
		AudioID_Global		m_AmbiancePlaying;
		//=============================================================================
		//=============================================================================
		void Start() 
		{
			switch (m_AudioType)
			{
			case AudioType.Object:
				// Object mode uses the first AudioController found on this object or its children.
				m_controller = GetComponentInChildren<AudioController>();
				m_RessourcesLoaded = true;
				break;
			case AudioType.Resource:
				if (m_Resource != null)
				{
					m_controller = m_Resource.Instantiate().GetComponent<AudioController>();
					// Making the instance a child means it moves with the handler and is destroyed
					// with it.
					m_controller.transform.parent = transform;
					m_RessourcesLoaded = true;
				}
				else
					m_RegisterBank = false;
				break;
			}
			
			if (m_RegisterBank)
				Singleton<AudioManager>.Instance.Register(m_controller.m_BankName, this);
			
			enabled = false;
			// Subscribed even when no controller was loaded; OnDestroy removes the subscription.
			Singleton<AudioManager>.Instance.m_PlayNextMusicCallback += PlayNextMusic;
			
		}
		//=============================================================================
		void OnDestroy()
		{
			// Checks that the manager exists first, so teardown does not touch a manager that is
			// already gone.
			if (Singleton<AudioManager>.Exists())
			{
				if (m_RegisterBank && m_controller != null)
					Singleton<AudioManager>.Instance.Unregister(m_controller.m_BankName);
				
				Singleton<AudioManager>.Instance.m_PlayNextMusicCallback -= PlayNextMusic;
			}
		}
		//=============================================================================
		public void Play(string  i_ID, Transform i_Transform = null) 
		{ 
			Play(GetID(i_ID), i_Transform); 
		}
		public void Play(AudioID_Global i_Event, Transform i_Transform = null) 
		{ 
			if (m_RessourcesLoaded)
				m_controller.Play(i_Event, i_Transform);
		}
		//=============================================================================
		//PlayMusic
		//=============================================================================
		public void PlayMusic(string i_Event) 
		{ 
			// This only records the request. The actual switch happens in PlayNextMusic, which
			// runs through the m_PlayNextMusicCallback subscribed in Start.
			m_NextMusic = GetID(i_Event);
			Singleton<AudioManager>.Instance.PlayNextMusic();
		}
		public void PlayMusic(AudioID_Global  i_Event) 
		{ 
			m_NextMusic = i_Event;
			Singleton<AudioManager>.Instance.PlayNextMusic();
		}
		
		//=============================================================================
		//Ambiance
		//=============================================================================
		public void PlayAmbiance(int i_World)
		{
			// The world index selects an ambiance name from the progression data; a name with no
			// matching ID becomes NONE.
			PlayAmbiance(GetID(Singleton<ProgressionManager>.Instance.m_ProgressionData.m_WorldDatas[i_World].m_WorldAmbiance));
		}
		public void PlayAmbiance(AudioID_Global i_Ambiance)
		{
			// If the requested ambiance is already playing, it keeps playing and is not restarted.
			if (m_AmbiancePlaying == i_Ambiance)
				return ;
			
			// Also runs when m_AmbiancePlaying is NONE, in which case NONE is passed to the
			// controller.
			Stop(m_AmbiancePlaying);
			Play(i_Ambiance);
			m_AmbiancePlaying = i_Ambiance;
		}
		//=============================================================================
		public void StopAmbiance()
		{
			if (m_AmbiancePlaying != AudioID_Global.NONE)
			{
				Stop(m_AmbiancePlaying);
				m_AmbiancePlaying = AudioID_Global.NONE;
			}
		}
		//=============================================================================
		//PlayAtTime
		//=============================================================================
		public void PlayAtTime(string  i_ID, Transform i_Transform = null, float i_StartTime = 0f) 
		{
			PlayAtTime(GetID(i_ID), i_Transform, i_StartTime); 
		}
		public void PlayAtTime(AudioID_Global i_Event, Transform i_Transform = null, float i_StartTime = 0f) 
		{ 
			if (m_RessourcesLoaded)
				m_controller.PlayAtTime(i_Event, i_Transform, i_StartTime); 
		}
		//=============================================================================
		//Stop
		//=============================================================================
		public void Stop(string  i_ID)
		{ 
			Stop(GetID(i_ID)); 
		}
		public void Stop(AudioID_Global i_Event)
		{ 
			if (m_RessourcesLoaded)
				m_controller.Stop(i_Event); 
		}
		
		//=============================================================================
		//StopAll
		//=============================================================================
		public void StopAll()
		{
			// Like the other calls, this is ignored until a controller is available.
			if (m_RessourcesLoaded)
				foreach (KeyValuePair<AudioID_Global, AudioEventBase> lpair in m_controller.m_AudioEvents)
				{
					lpair.Value.Stop();
				}
		}
		//=============================================================================
		//Pause
		//=============================================================================
		public void Pause(string i_ID) 
		{ 
			Pause(GetID(i_ID)); 
		}
		public void Pause(AudioID_Global i_Event) 
		{ 
			if (m_RessourcesLoaded)
				m_controller.Pause(i_Event); 
		}
		//=============================================================================
		//IsPlaying
		//=============================================================================
		public bool IsPlaying(string i_ID) 
		{ 
			return IsPlaying(GetID(i_ID)); 
		}
		public bool IsPlaying(AudioID_Global i_Event) 
		{
			if (m_RessourcesLoaded)
				return m_controller.IsPlaying(i_Event); 
			
			return false;
		}
		//=============================================================================
		//IsLooping
		//=============================================================================
		public bool IsLooping(string i_ID) 
		{ 
			return IsLooping(GetID(i_ID)); 
		}
		public bool IsLooping(AudioID_Global i_Event) 
		{ 
			if (m_RessourcesLoaded)
				return m_controller.IsLooping(i_Event); 
			
			return false;
		}
		//=============================================================================
		AudioID_Global GetID(string i_ID)
		{
			try
			{
				// Enum.Parse here is case-sensitive; a null or unmatched name throws, and the
				// catch turns it into NONE.
				return (AudioID_Global)Enum.Parse(typeof(AudioID_Global), i_ID);
			
			}
			catch
			{
				return AudioID_Global.NONE;
			}
		}
		
		void PlayNextMusic()
		{
			// Keeps the current music if it is the same track, or if the title boot track is
			// playing and its loop is requested; for example, onboot playing with loop queued
			// leaves onboot on and clears the queue.
			if (m_MusicPlaying == m_NextMusic || (m_MusicPlaying == AudioID_Global.mus_title_menu_onboot && m_NextMusic == AudioID_Global.mus_title_menu_loop))
			{
				m_NextMusic = AudioID_Global.NONE;
				return;
			}
			
			// When m_NextMusic is NONE, the current music is stopped and nothing replaces it.
			if (m_MusicPlaying != AudioID_Global.NONE)
			{
				Stop(m_MusicPlaying);
				m_MusicPlaying = AudioID_Global.NONE;
			}
			if (m_NextMusic != AudioID_Global.NONE)
			{
				Play(m_NextMusic);
				m_MusicPlaying = m_NextMusic;
				m_NextMusic = AudioID_Global.NONE;
			}
		}
	}
}
