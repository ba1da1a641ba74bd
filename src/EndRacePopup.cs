/*
 * Shows an end-of-race popup. When activated after a race or a restart, it records the race
 * result. It closes itself after a set time or on a fresh touch, then runs a one-shot callback.
 * Activate switches the animator and the container together, and SetInfo runs only on activation.
 * Update tracks touches, and WindowIdle counts time toward closing.
 */
using DRAVATRO;
using System;
using UnityEngine;

public class EndRacePopup : BaseWindow
{
	private bool m_InputRelease;

	private bool m_InputDone;

	private float m_Timer;

	private bool m_Active;

	public GameObject m_Container;

	public Action m_CloseCallback;

	[Header("EndRacePopupw")]
	public float m_DisplayTime = 5f;

	public void Activate(bool i_active)
	{
		m_Active = i_active;
		m_Animator.enabled = i_active;
		m_Container.SetActive(i_active);
		if (i_active)
		{
			SetInfo();
		}
	}

	private void SetInfo()
	{
		m_Timer = 0f;
		// Touches from the race or an earlier showing do not count.
		m_InputRelease = false;
		m_InputDone = false;
		// Results are recorded only when the previous state is the level selector, circuit play or
		// restart. CompleteRaces progresses even for a lost race, while the time, first-place and
		// flawless checks and CompleteLevel need the race not lost.
		if (DRAVATRO.Singleton<Gameflow>.Instance.PreviousState == Gameflow.GameState.LevelSelector || DRAVATRO.Singleton<Gameflow>.Instance.PreviousState == Gameflow.GameState.CircuitPlay || DRAVATRO.Singleton<Gameflow>.Instance.PreviousState == Gameflow.GameState.Restart)
		{
			DRAVATRO.Singleton<BoosterManager>.Instance.ResetBooster();
			DRAVATRO.Singleton<ChallengesManager>.Instance.ProgressChallenge(ChallengesManager.ChallengesType.CompleteRaces, 1f);
			HUDWindow hudWindow = DRAVATRO.Singleton<WindowManager>.Instance.GetWindow(WindowID.ID.HUDWindow) as HUDWindow;
			bool i_IsNewTime = false;
			bool i_IsFirstPlace = false;
			bool i_IsFlawless = false;
			if (!DRAVATRO.Singleton<CircuitManager>.Instance.Lost)
			{
				if (hudWindow.CurrentTime < DRAVATRO.Singleton<CircuitLoader>.Instance.m_CurrentCircuitData.m_TimeCompletion)
				{
					i_IsNewTime = true;
				}
				if (hudWindow.FirstPosition)
				{
					i_IsFirstPlace = true;
					DRAVATRO.Singleton<ChallengesManager>.Instance.ProgressChallenge(ChallengesManager.ChallengesType.CompleteRaceFirst, 1f);
				}
				// Flawless means the player kart ends with exactly the hit points given by
				// DataManager's m_HitPoint.
				if (DRAVATRO.Singleton<CircuitManager>.Instance.PlayerKart.GetComponent<PlayerDriver>().HitPoint == DRAVATRO.Singleton<DataManager>.Instance.m_HitPoint)
				{
					i_IsFlawless = true;
					DRAVATRO.Singleton<ChallengesManager>.Instance.ProgressChallenge(ChallengesManager.ChallengesType.CompleteRaceFlawless, 1f);
				}
				DRAVATRO.Singleton<ProgressionManager>.Instance.CompleteLevel(ProgressionManager.m_SelectedWorld, ProgressionManager.m_SelectedLevel, i_IsNewTime, i_IsFirstPlace, i_IsFlawless);
			}
		}
	}

	public override bool OnBackButton()
	{
		// Returns false while inactive, so this popup does not claim the back press.
		if (m_Active)
		{
			return base.OnBackButton();
		}
		return false;
	}

	protected override void Update()
	{
		base.Update();
		if (m_InputRelease && Input.touchCount > 0)
		{
			m_InputDone = true;
		}
		if (Input.touchCount == 0)
		{
			m_InputRelease = true;
		}
	}

	protected override void WindowIdle()
	{
		// With the default display time of 5, the popup closes once the summed idle time passes 5
		// seconds.
		m_Timer += Time.deltaTime;
		// Only a touch after a release closes the popup early.
		if (m_Timer > m_DisplayTime || m_InputDone)
		{
			Close(false);
		}
	}

	protected override void WindowClosed()
	{
		base.WindowClosed();
		// Cleared after running, so a later close does not call it again.
		if (m_CloseCallback != null)
		{
			m_CloseCallback();
		}
		m_CloseCallback = null;
	}
}
