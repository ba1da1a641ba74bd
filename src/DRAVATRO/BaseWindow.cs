/*
 * Base UI window run by a state machine with four states. Intro plays the optional in trigger
 * while input is off, Idle turns input on and calls WindowIdle every frame, and Outro plays the
 * out trigger. Leaving Outro tells the WindowManager and destroys the GameObject. Animation events
 * OnFadeInComplete and OnFadeOutComplete move Intro to Idle and Outro to None. When a trigger name
 * is empty, the state moves on directly. Subclasses hook into WindowOpened, WindowIdle and
 * WindowClosed, and other components listen to OnIntroEnter and OnOutroEnter.
 */
using UnityEngine;
using System;

using DRAVATRO.UI;
using DRAVATRO.Audio;
using DRAVATRO.Attribute;
using AnimParameter = System.String;

namespace DRAVATRO
{
	[RequireComponent(typeof(CanvasGroup))]   
	[RequireComponent(typeof(Animator))]   
	public class BaseWindow : MonoBehaviour 
	{
		public enum WindowState
		{
			None,
			Intro,
			Idle,
			Outro,
		}

		// Editor
		[Header("Window")]
		[SerializeField] 
		public Window.Layer 		    m_Layer;
		/// <summary>
		/// Buttons kept disabled whenever the window is not Idle; EnableButtons indexes this array
		/// directly, so it must be assigned.
		/// </summary>
		public EventButton[]            m_ButtonsToDisable;
		/// <summary>
		/// Animator trigger names; an empty name skips the animation and moves the state on at
		/// once.
		/// </summary>
		[AnimatorParameter] public AnimParameter 	m_AnimIn;
		[AnimatorParameter] public AnimParameter 	m_AnimOut;

		// Internal
		protected StateMachine 			m_WindowSM;
		protected CanvasGroup			m_CanvasGroup;
		protected Animator				m_Animator;
		/// <summary>
		/// When true, entering Intro and Outro also plays the shared popup in and out sounds.
		/// </summary>
		protected bool                  m_IsPopup;

		// Callbacks
		public event Action 			OnIntroEnter;
		public event Action 			OnOutroEnter;

		protected virtual void Awake()
		{
			m_CanvasGroup 						= GetComponent<CanvasGroup>();
			m_Animator 							= GetComponent<Animator>();

			// The components are fetched first because InitStateMachine sets Intro, and entering
			// Intro already uses the Animator and the CanvasGroup.
			InitStateMachine();
		}

		protected virtual void InitStateMachine()
		{
			m_WindowSM 							= new StateMachine();

			m_WindowSM.AddState((int)WindowState.None);
			m_WindowSM.AddState((int)WindowState.Intro);
			m_WindowSM.AddCallback((int)WindowState.Intro, StateMachine.CallbackType.LOAD, StateIntro_Enter);
			m_WindowSM.AddCallback((int)WindowState.Intro, StateMachine.CallbackType.UNLOAD, StateIntro_Exit);

			m_WindowSM.AddState((int)WindowState.Idle);
			m_WindowSM.AddCallback((int)WindowState.Idle, StateMachine.CallbackType.LOAD, StateIdle_Enter);
			m_WindowSM.AddCallback((int)WindowState.Idle, StateMachine.CallbackType.UPDATE, StateIdle_Update);

			m_WindowSM.AddState((int)WindowState.Outro);
			m_WindowSM.AddCallback((int)WindowState.Outro, StateMachine.CallbackType.LOAD, StateOutro_Enter);
			m_WindowSM.AddCallback((int)WindowState.Outro, StateMachine.CallbackType.UNLOAD, StateOutro_Exit);

			// Intro is set only after every callback is registered, so the window begins its intro
			// as part of Awake.
			m_WindowSM.SetState((int)WindowState.Intro);
		}

		protected virtual void Update()
		{
			// Guards against Update running before InitStateMachine has created the machine.
			if (m_WindowSM != null)
			{
				m_WindowSM.OnUpdate();
			}
		}

		public void EnableButtons(bool i_Enable)
		{
	        for (int iBtnId = 0; iBtnId < m_ButtonsToDisable.Length; iBtnId++)
	        {
	            m_ButtonsToDisable[iBtnId].disabled = !i_Enable;
	        }
		}

	    /// <summary>
	    /// Only windows in the Popup group close on back and report the press as handled; every
	    /// other group returns false.
	    /// </summary>
	    public virtual bool OnBackButton()
	    {
	        if (m_Layer.m_Group == Window.Layer.Group.Popup)
	        {
	            Close();

	            return true;
	        }

	        return false;
	    }

		private void StateIntro_Enter()
		{
	        if (OnIntroEnter != null)
			    OnIntroEnter();

			// Input stays off for the whole intro and is turned back on in StateIdle_Enter.
			EnabledCanvasGroup(false);
		
			if (m_Animator != null && !string.IsNullOrEmpty(m_AnimIn))
			{
				m_Animator.SetTrigger(m_AnimIn);
			}
			else
			{
	            // With no intro animation, the window goes to Idle on the next update; its
	            // StateIdle_Enter enables the buttons again after the EnableButtons(false) below.
	            m_WindowSM.SetState((int)WindowState.Idle);
	            EnableButtons(false);
			}

	        if (m_IsPopup)
	        {
	            AudioManager.Instance.m_GeneralAudioHandler.Play(AudioID_Global.ui_popup_in);
	        }
		}

		private void StateIntro_Exit()
		{
			// WindowOpened runs when Intro is left, which is normally the switch to Idle.
			WindowOpened();
		}

		private void StateIdle_Enter()
		{
			// Both the CanvasGroup and the listed buttons are turned on only once the window is
			// Idle.
			EnabledCanvasGroup(true);
	        EnableButtons(true);
		}

		private void StateIdle_Update()
		{
			WindowIdle();
		}

		/// <summary>
		/// OnOutroEnter listeners run before the out trigger is set or the state changes.
		/// </summary>
		private void StateOutro_Enter()
		{
			if (OnOutroEnter != null)
				OnOutroEnter();

			if (m_Animator != null && !string.IsNullOrEmpty(m_AnimOut))
			{		
				m_Animator.SetTrigger(m_AnimOut);
			}
			else
			{
	            // With no out animation the window goes straight to None, and leaving Outro runs
	            // StateOutro_Exit, which removes the window.
	            m_WindowSM.SetState((int)WindowState.None);
			}

	        if (m_IsPopup)
	        {
	            AudioManager.Instance.m_GeneralAudioHandler.Play(AudioID_Global.ui_popup_out);
	        }
	    }

		/// <summary>
		/// Runs when Outro is left, on reaching None.
		/// </summary>
		private void StateOutro_Exit()
		{
			WindowClosed();

			// We make the WindowManager remove us from our current data
			WindowManager.Instance.FinalizeRemoveWindow(this);

			// Unity destroys the object at the end of the frame, after the manager has already
			// dropped it.
			Destroy(gameObject);
		}

		public int GetLayer()
		{
			// Delegates to Layer.Value, so the result is either the group's base value or the
			// custom value.
			return m_Layer.Value;
		}

		public void Close(bool i_Instant = false)
		{
			if (i_Instant)
			{
				// Clearing the Animator makes StateOutro_Enter take the no-animation path, so the
				// window closes at once. The Animator is not fetched again afterwards.
				m_Animator = null;
			}

	        EnableButtons(false);
			EnabledCanvasGroup(false);
			// Input is cut before the outro begins, so nothing can be clicked during the closing
			// animation.
			m_WindowSM.ForceSetState((int)WindowState.Outro);		
		}

	    public WindowState CurrentState
	    {
	        get
	        {
	            // The machine stores states as ints, so this relies on the WindowState values used
	            // in InitStateMachine.
	            return (WindowState) m_WindowSM.CurrentState; 
	        }
	    }

		protected void EnabledCanvasGroup(bool i_Enable)
		{
			if (m_CanvasGroup != null)
			{
				// Only interactable is toggled; alpha and blocksRaycasts are left as they are.
				m_CanvasGroup.interactable = i_Enable;
			}
		}

		protected virtual void WindowOpened() {}
		protected virtual void WindowIdle() {}
		protected virtual void WindowClosed() {}

		// These ones are called from the animations
		public void OnFadeInComplete()
		{
			// Animation events that arrive in any state other than Intro are ignored.
			if (m_WindowSM.CurrentState == (int)WindowState.Intro)
			{
	            m_WindowSM.SetState((int)WindowState.Idle);
			}
		}

		public void OnFadeOutComplete()
		{
			// Only a fade-out that ends during Outro moves the window to None and so triggers its
			// removal.
			if (m_WindowSM.CurrentState == (int)WindowState.Outro)
			{
	            m_WindowSM.SetState((int)WindowState.None);
			}
		}
	}
}
