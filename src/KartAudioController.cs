/*
 * Plays a kart's sounds through its AudioHandler and keeps the engine loop's pitch and volume in
 * step with the kart's speed. Start waits for the audio controller, then gives the player kart its
 * own listener in place of the menu one, and OnDestroy hands the menu listener back. Skid sounds
 * change only when CheckSkidSound sees a new skid state.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using DRAVATRO;
using DRAVATRO.Audio;

public class KartAudioController : MonoBehaviour 
{
	public Kart m_Kart;
	public AudioHandler m_KartAudio;
	public AudioListener m_KartAudioListener;
	
	// The event handler for the kart sound
	//
	private AudioEvent m_EngineAudio;
	/// <summary>
	/// Update changes the engine only while this flag is set and the engine event handle is
	/// resolved.
	/// </summary>
	private bool m_IsEngineStarted;
	
	/// <summary>
	/// Waits one fixed step at a time until an AudioController child exists, since the engine event
	/// handle can only be read from it; Update waits for that handle as well as for m_IsEngineStarted.
	/// </summary>
	IEnumerator Start()
	{
		AudioController l_AudioController = m_KartAudio.GetComponentInChildren<AudioController>();
		while (l_AudioController == null)
		{
			yield return new WaitForFixedUpdate();
			l_AudioController = m_KartAudio.GetComponentInChildren<AudioController>();
		}
		
		AudioManager.Instance.SetMenuAudioListener(false);
		
		if (m_Kart.IsPlayer)
		{
			m_KartAudioListener.enabled = true;
		}
		
		m_EngineAudio = (AudioEvent)l_AudioController.m_AudioEvents[AudioID_Global.veh_engine_loop];
	}
	
	void Update()
	{
		if (m_IsEngineStarted && m_EngineAudio != null)
		{
			// Speed ratio example: speed 10 with max 20 gives 0.5, so pitch 1.5 and volume
			// min(0.75, 1) = 0.75; at max speed pitch is 2 and volume 1, and above max the volume
			// stays at 1.
			float l_pitch = m_Kart.GetSpeed() / m_Kart.m_MaxSpeed;
			m_EngineAudio.ChangePitch(l_pitch + 1);
			m_EngineAudio.ChangeVolume(Mathf.Min(l_pitch / 2 + 0.5f, 1));
		}
	}
	
	void OnDestroy()
	{
		if (AudioManager.Exists())
		{
			AudioManager.Instance.SetMenuAudioListener(true);
		}
	}
	
	public void PlaySound(AudioID_Global i_EventId)
	{
		m_KartAudio.Play(i_EventId, transform);
	}
	
	public void StopSound(AudioID_Global i_EventId)
	{
		m_KartAudio.Stop(i_EventId);
	}
	
	//===========================================================
	// Time controlled sound
	//============================================================
	
	public void PlaySound(AudioID_Global i_EventId, float i_Time)
	{
		m_KartAudio.Play(i_EventId, transform);
		// Each call starts its own coroutine, which stops this event i_Time seconds later.
		StartCoroutine(StopTimedSound(i_EventId, i_Time));
	}
	
	IEnumerator StopTimedSound(AudioID_Global i_EventId, float i_Time)
	{
		yield return new WaitForSeconds(i_Time);
		StopSound(i_EventId);
	}
	
	//-----------------------------------------------------------
	// Engine Loop
	//
	public void StartEngineLoopSound()
	{
		// Keeps a second call from replaying the loop on top of the one already running.
		if (m_IsEngineStarted)
		{
			return;
		}
		
		m_IsEngineStarted = true;
		
		m_KartAudio.Play(AudioID_Global.veh_engine_loop, transform);
	}
	
	public void StopEngineLoopSound()
	{
		m_IsEngineStarted = false;
		m_KartAudio.Stop(AudioID_Global.veh_engine_loop);
	}
	
	//----------------------------------------------
	// Skid
	//
	public void CheckSkidSound()
	{
		int l_NewSkidState = m_Kart.m_FxController.GetSkidState();
		// Each state plays its own sound and stops the other two, so at most one skid sound runs.
		if (l_NewSkidState != m_LastSkidState)
		{
			switch ((KartFxController.SKID_STATE)l_NewSkidState)
			{
				case KartFxController.SKID_STATE.NONE:
					StopSound(AudioID_Global.veh_drift);
					StopSound(AudioID_Global.veh_skid_edge);
					StopSound(AudioID_Global.veh_skid_danger);
					break;
				
				case KartFxController.SKID_STATE.NORMAL:
					PlaySound(AudioID_Global.veh_drift);
					StopSound(AudioID_Global.veh_skid_edge);
					StopSound(AudioID_Global.veh_skid_danger);
					break;
				
				case KartFxController.SKID_STATE.MILESTONE_1:
					PlaySound(AudioID_Global.veh_skid_edge);
					StopSound(AudioID_Global.veh_drift);
					StopSound(AudioID_Global.veh_skid_danger);
					break;
				
				case KartFxController.SKID_STATE.MILESTONE_2:
					PlaySound(AudioID_Global.veh_skid_danger);
					StopSound(AudioID_Global.veh_drift);
					StopSound(AudioID_Global.veh_skid_edge);
					break;
			}
			
			m_LastSkidState = l_NewSkidState;
		}
	}
	
	/// <summary>
	/// Starts at 0 and is compared as an int against the FX controller's skid state.
	/// </summary>
	int m_LastSkidState;
}
