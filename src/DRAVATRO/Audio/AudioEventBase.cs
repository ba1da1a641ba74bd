/*
 * Defines a named audio event that subclasses build on. It provides virtual play, stop, pause,
 * volume and query calls, and the events through which effect components follow the sound. Play,
 * PlayAtTime and Stop also run the m_ActionList rules, and each rule can play, stop or pause
 * another event through the AudioManager singleton. Subclasses raise the events through the
 * protected Send helpers. Awake sets up the rule targets and then disables the component, so Unity
 * calls per-frame methods only after a subclass enables it again.
 */
using System.Diagnostics.Contracts;
using System;
using System.Collections.Generic;
using DRAVATRO.Attribute;
using UnityEngine;
namespace DRAVATRO.Audio
{
	/// <summary>
	/// Awake also runs while editing, so the rule targets are rewritten in edit mode as well.
	/// </summary>
	[UnityEngine.ExecuteInEditMode]
	public class AudioEventBase : MonoBehaviour 
	{
		//=============================================================================
		//Static - Constant - Enum - Delegate
		//=============================================================================
		//=============================================================================
		//Public - Protected Attributes
		//=============================================================================
		public string 			m_EventName = string.Empty;
		/// <summary>
		/// Because it is static, one value is shared by every AudioEventBase and subclass instance.
		/// </summary>
		protected static float	m_EditorDeltatime;
		/// <summary>
		/// Play, PlayAtTime and Stop check these rules; when the list is null, those calls trigger
		/// nothing.
		/// </summary>
		public List<ActionInfo>	m_ActionList;
		
		//=============================================================================
		//Private - Protected Attributes
		//=============================================================================
		bool			m_Pause;
		/// <summary>
		/// The base class only stores this flag; what muting does to the sound is left to
		/// subclasses.
		/// </summary>
		public bool		m_Mute;
		
		public Color	m_DisplayColor;
		//=============================================================================
		//Private - Protected Methods
		//=============================================================================
		protected virtual void Awake()
		{
			// This has to run before any Play, so that each rule targets m_sAudioEvent and not the
			// serialized m_AudioEvent.
			ReplaceActionTargetID();
			enabled = false;
		}
		protected virtual void OnDestroy()
		{
		}
		
		//=============================================================================
		//Public - Methods
		//=============================================================================
		public virtual void Play(Transform i_Transform = null)
		{ 
			// The base class ignores i_Transform; only rules whose m_If is Play run, and they
			// start their targets with a null transform.
			UpdateAction(ActionIf.Play); 
		}
		public virtual void PlayAtTime(Transform i_Transform = null, float i_StartTime = 0f) 
		{
			// Only rules whose m_Then is PlayAtTime use i_StartTime; i_Transform is ignored here
			// too.
			UpdateAction(ActionIf.PlayAtTime, i_StartTime); 
		}
		
		public virtual void Stop() 
		{ 
			UpdateAction(ActionIf.Stop); 
		}
		
		/// <summary>
		/// Does nothing in the base class and runs no Pause rules.
		/// </summary>
		public virtual void Pause() 
		{
		}
		
		public virtual bool IsPlaying() 
		{ 
			return false; 
		}
		public virtual bool IsLooping() 
		{ 
			return false; 
		}
		
		public virtual void Mute(bool i_Enable) 
		{ 
			m_Mute = i_Enable; 
			return; 
		}

		public virtual void SetVolume(float i_Volume) 
		{ 
			return;
		}
		
		public virtual void SetTime(float i_Time) 
		{ 
			return; 
		}
		//=============================================================================
		//AudioEnded
		//=============================================================================
		public delegate void AudioEnded(AudioEventBase i_Event);
		public event AudioEnded m_AudioEnded;
		/// <summary>
		/// Returns false when no listener is attached, so the caller knows whether anyone was told
		/// that the sound ended.
		/// </summary>
		protected bool SendAudioEnded() 
		{
			if (m_AudioEnded == null)
			{
				return (false);
			}
			
			m_AudioEnded(this);
			
			return (true);
		}
		//=============================================================================
		public bool Paused { 
			get { return (m_Pause); } 
			// Fires m_AudioPause on every assignment: when pausing, when resuming, and even when
			// the value does not change. Listeners read Paused to tell which case it is.
			set { 
				m_Pause = value; 
				if (m_AudioPause != null)
				{
					m_AudioPause(this);
				}
			} 
		}
		//=============================================================================
		//Effect functions
		//=============================================================================
		public delegate void AudioUpdate(AudioEventBase i_Event, float i_deltaTime);
		
		public delegate void AudioEffect(AudioEventBase i_Event);
		
		//=============================================================================
		//Effect Hook- Stop
		//=============================================================================
		public event AudioEffect m_AudioEffectHookStop;
		/// <summary>
		/// Calls m_AudioStop listeners first and then the stop hook. The result reports only
		/// whether a stop hook is attached, so having only m_AudioStop listeners still returns
		/// false.
		/// </summary>
		protected bool SendAudioStop() 
		{ 
			if (m_AudioStop != null)
			{
				m_AudioStop(this);
			}
			
			if (m_AudioEffectHookStop == null)
			{
				return (false);
			}
			
			m_AudioEffectHookStop(this);

			return (true);
		}
		
		//=============================================================================
		//Effect Hook - Play
		//=============================================================================
		public event AudioEffect m_AudioEffectHookPlay;
		/// <summary>
		/// Returns true only when a play hook listener exists.
		/// </summary>
		protected bool SendAudioHookPlay() 
		{	
			if (m_AudioEffectHookPlay == null)
			{
				return (false);
			}
			
			m_AudioEffectHookPlay(this);
			
			return (true);
		}
		//=============================================================================
		//Effect Hook - PlayAtTime
		//=============================================================================
		public event AudioEffect m_AudioEffectHookPlayAtTime;
		protected bool SendAudioHookPlayAtTime() 
		{	
			if (m_AudioEffectHookPlayAtTime == null)
			{
				return (false);
			}
			
			m_AudioEffectHookPlayAtTime(this);
			return true;
		}
		//=============================================================================
		//AudioPlay/Pause
		//=============================================================================
		public event AudioEffect m_AudioStop;
		public event AudioEffect m_AudioPlay;
		public event AudioEffect m_AudioPlayAtTime;
		public event AudioEffect m_AudioPause;
		
		protected void SendAudioPlay() 
		{	
			if (m_AudioPlay != null)
			{
				m_AudioPlay(this);
			}
		}
		
		protected void SendAudioPlayAtTime() 
		{	
			if (m_AudioPlayAtTime != null)
			{
				m_AudioPlayAtTime(this);
			}
		}

		//=============================================================================
		//Action
		//=============================================================================
		public enum ActionIf
		{
			NONE,
			Play,
			PlayAtTime,
			Stop,
			Pause,
		}
		public enum ActionThen
		{
			NONE,
			Play,
			PlayAtTime,
			Stop,
			Pause,
		}
		/// <summary>
		/// A single rule: when this event performs m_If, the event m_AudioEvent receives m_Then
		/// through the AudioManager. For example, m_If Stop with m_Then Play makes stopping this
		/// event start another one.
		/// </summary>
		[System.Serializable]
		public class ActionInfo
		{
			public ActionIf	m_If;
			public ActionThen	m_Then;
			/// <summary>
			/// This is the target used at runtime; Awake overwrites it with m_sAudioEvent.
			/// </summary>
			public AudioID_Global m_AudioEvent;
			[SortedEnum(false)]
			public AudioID_Global m_sAudioEvent;
			//=============================================================================
			//Action
			//=============================================================================
			public void Action(ActionIf i_Action, float i_StartTime = 0f)
			{
				// Skips rules whose trigger differs from the call, so each call runs only the
				// rules that match it.
				if (i_Action != m_If)
				{
					return;
				}
				switch (m_Then)
				{
				case ActionThen.NONE: return;
				// This is the only case that uses i_StartTime; the other cases ignore it.
				case ActionThen.PlayAtTime: Singleton<AudioManager>.Instance.PlayAtTime(m_AudioEvent, null, i_StartTime); return;
				case ActionThen.Play: Singleton<AudioManager>.Instance.Play(m_AudioEvent, null); return;
				case ActionThen.Stop: Singleton<AudioManager>.Instance.Stop(m_AudioEvent); return;
				case ActionThen.Pause: Singleton<AudioManager>.Instance.Pause(m_AudioEvent); return;
				}
			}
		}
		private void UpdateAction(ActionIf i_Action, float i_StartTime = 0f)
		{
			if (m_ActionList == null)
			{
				return;
			}
			// Runs the rules from last to first, so when several rules match, the later list
			// entries act first.
			for (int i = m_ActionList.Count - 1; i >= 0; --i)
			{
				m_ActionList[i].Action(i_Action, i_StartTime);
			}
		}
		//=============================================================================
		//Action
		//=============================================================================
		private void ReplaceActionTargetID()
		{
			if (m_ActionList == null)
			{
				return;
			}
			
			foreach (ActionInfo info in m_ActionList)
			{
				try
				{
					info.m_AudioEvent = info.m_sAudioEvent;
				}
				catch
				{
					// If the copy throws, this rule falls back to NONE and the loop carries on
					// with the remaining rules.
					info.m_AudioEvent = AudioID_Global.NONE;
				}
			}
		}
	}
}
