/*
 * Holds two saved options, audio on or off and an inverted HUD, in a singleton that survives scene
 * loads. Start registers it with the save-game manager under its type name, and that manager then
 * calls LoadGame, SaveGame and ResetData. Loading and the AudioActive setter both push the mute
 * state to the audio manager.
 */
using UnityEngine;
using System.IO;
using DRAVATRO.Serialization;

namespace DRAVATRO
{
	public class OptionsManager : Singleton<OptionsManager>
	{
		private bool m_InvertedHud = false;
		private bool m_AudioActive = true;

		public override void Awake ()
		{
			Singleton<OptionsManager>.m_DontDestroyOnLoad = true;
			base.Awake();			
		}

		// Use this for initialization
		private void Start () 
		{
			Singleton<SaveGameManager>.Instance.Register(this.GetType().ToString(), LoadGame, SaveGame, ResetData);			
		}
		
		public override void OnDestroy()
		{
			base.OnDestroy();
		}

		public void ResetData ()
		{
			m_AudioActive = true;
			m_InvertedHud = false;
		}
		
		public void SaveGame(BinaryWriter ao_OutputStream)
		{
			// The audio flag is written before the HUD flag, and LoadGame reads them in that same
			// order, so the two methods must change together.
			DravatroSerializer<bool>.Write(ao_OutputStream, m_AudioActive);
			DravatroSerializer<bool>.Write(ao_OutputStream, m_InvertedHud);
		}

		public void LoadGame(BinaryReader ao_InputStream)
		{
			DravatroSerializer<bool>.Read(ao_InputStream, ref m_AudioActive);
			DravatroSerializer<bool>.Read(ao_InputStream, ref m_InvertedHud);

			// The audio flag is inverted here because MuteAll takes "mute", so an active audio
			// flag means unmuted.
			Singleton<Audio.AudioManager>.Instance.MuteAll(!m_AudioActive);
		}

		public bool InvertedHud
		{
			get { return m_InvertedHud; }
			set { m_InvertedHud = value; }
		}

		public bool AudioActive
		{
			get { return m_AudioActive; }
			set 
			{
				m_AudioActive = value;
				Singleton<Audio.AudioManager>.Instance.MuteAll(!m_AudioActive);
			}
		}
	}
}
