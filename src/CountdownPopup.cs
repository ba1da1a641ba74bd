/*
 * Runs the pre-race countdown. Opening it puts the circuit into the Countdown state, and triggers
 * start either the countdown or the unpause animation. PlaySound_Completed switches the circuit to
 * Active and starts the selected world's music. Update freezes the animation while loading or
 * paused and closes the popup once the race finishes.
 */
using UnityEngine;
using DRAVATRO;
using DRAVATRO.Audio;
using DRAVATRO.Attribute;

public class CountdownPopup : BasePopup<CountdownPopup>
{
    public const string CONTROLLER_COUNTDOWN = "Assets/Art/GUI/Animations/Countdown.controller";

    [Header("Countdown Popup")]
    [ControllerParameter(CONTROLLER_COUNTDOWN)]
    public string m_CountdownTrigger;

    [ControllerParameter(CONTROLLER_COUNTDOWN)]
    public string m_UnpauseTrigger;

    void Start ()
    {
        CircuitManager.Instance.CircuitState = CircuitManager.GameState.Countdown;
    }

    public void StartCountdown()
    {
        m_Animator.SetTrigger(m_CountdownTrigger);
    }

    public void StartUnpause()
    {
        m_Animator.SetTrigger(m_UnpauseTrigger);
    }

    void EndCountdown()
    {
        Close();
    }

    void PlaySound_Countdown()
    {
        AudioManager.Instance.m_RaceAudioHandler.Play(AudioID_Global.fx_countdown);
    }

    void PlaySound_Completed()
    {
        // The state becomes Active before the go sound plays. The music name comes from the world
        // entry at the selected world index.
        CircuitManager.Instance.CircuitState = CircuitManager.GameState.Active;

        AudioManager.Instance.m_RaceAudioHandler.Play(AudioID_Global.fx_countdown_go);

        string music = ProgressionManager.Instance.m_ProgressionData.m_WorldDatas[ProgressionManager.m_SelectedWorld].m_WorldMusic;
        AudioManager.Instance.m_RaceAudioHandler.PlayMusic(music);
    }

    protected override void Update()
    {
        base.Update();

        // A speed of zero holds the animation on its current frame, so the countdown resumes from
        // there once loading ends or the game unpauses.
        if (m_Animator != null)
        {
            if (!Gameflow.Instance.IsLoading && !CircuitManager.Instance.isGamePaused)
            {
                m_Animator.speed = 1.0f;
            }
            else
            {
                m_Animator.speed = 0.0f;
            }

            if (CircuitManager.Instance.CircuitState == CircuitManager.GameState.Finish)
            {
                Close();
            }
        }
    }
}
