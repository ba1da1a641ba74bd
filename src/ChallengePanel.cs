/*
 * Shows the active challenge's name, description, icon, coin reward and progress on a slider, and
 * animates the progress gained since m_InitialProgress. On the result screen with new progress,
 * InitPanels shows the earlier value so StartChallengeAnimation can fill from it. Otherwise it
 * shows the current value and raises m_ChallengeFlowCompleted at once. FillProgressBar steps the
 * slider up to ProgressPercent; reaching exactly 1 plays the completion effects, tells
 * ChallengesManager the challenge was collected and starts DisplayNewObjective. That coroutine
 * then swaps in the challenge ActiveChallenge returns.
 */
using System;
using System.Collections;
using DRAVATRO;
using DRAVATRO.Audio;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ChallengePanel : MonoBehaviour
{
    public TextMeshProUGUI m_ChallengeNameLabels;
    public TextMeshProUGUI m_ChallengeDescriptionLabels;
    public TextMeshProUGUI m_ChallengeCompleteLabels;
    public Slider m_FillSlider;
    public Image m_ChallengeIcons;

    public TextMeshProUGUI m_ChallengeReward;

    public float m_ProgressBarFillTime = 1f;

    public Animator m_Animator;
    public Animator m_BarTipFX;
    public Animator m_BarFull;

    public FXDirectionControl m_CoinFXControl;

    public Action m_ChallengeFlowCompleted;

    public float m_ProgressBarMinValue = 0.1f;

    [HideInInspector]
    public ChallengesManager.Challenges m_Challenge;

    public void InitPanels(bool i_InResultScreen = false)
    {
        m_Challenge = Singleton<ChallengesManager>.Instance.ActiveChallenge();
        m_ChallengeNameLabels.text = m_Challenge.GetName();
        m_ChallengeDescriptionLabels.text = m_Challenge.GetDescription();
        m_ChallengeIcons.sprite = m_Challenge.m_Icon;
        
        // The reward shown depends on whether the challenge was completed before:
        // m_CoinRewardOnceCompleted if so, m_CoinReward if not.
        bool onceComplete = m_Challenge.m_ChallengesSave.m_OnceCompleted;
        if (onceComplete)
        {
            m_ChallengeReward.text = m_Challenge.m_CoinRewardOnceCompleted.ToString();
        }
        else
        {
            m_ChallengeReward.text = m_Challenge.m_CoinReward.ToString();
        }

        // The bar starts from the earlier value only on the result screen and only when progress
        // rose. In that branch m_ChallengeFlowCompleted is not raised here.
        if (m_Challenge.m_InitialProgress < m_Challenge.ProgressPercent && i_InResultScreen)
        {
            ChangeSliderValue(m_Challenge.m_InitialProgress);
        }
        else
        {
            ChangeSliderValue(m_Challenge.ProgressPercent);
            if (m_ChallengeFlowCompleted != null)
            {
                m_ChallengeFlowCompleted();
            }
        }
    }

    public void SetCoinTarget(Transform i_Coin)
    {
        m_CoinFXControl.m_Target = i_Coin;
    }

    // Use this for initialization
    void Start ()
    {
        transform.localPosition = new Vector3();
    }

    /// <summary>
    /// Waits 3 s, plays OUT, then waits another 0.25 s. It then refills every label from
    /// ActiveChallenge's current result, hides the full-bar effect and plays IN.
    /// </summary>
    IEnumerator DisplayNewObjective()
    {
        yield return new WaitForSeconds(3f);
        m_Animator.SetTrigger("OUT");
        yield return new WaitForSeconds(0.25f);

        m_Challenge = Singleton<ChallengesManager>.Instance.ActiveChallenge();
        m_ChallengeNameLabels.text = m_Challenge.GetName();
        m_ChallengeDescriptionLabels.text = m_Challenge.GetDescription();
        m_ChallengeIcons.sprite = m_Challenge.m_Icon;
        m_BarFull.gameObject.SetActive(false);

        bool onceComplete = m_Challenge.m_ChallengesSave.m_OnceCompleted;
        if (onceComplete)
        {
            m_ChallengeReward.text = m_Challenge.m_CoinRewardOnceCompleted.ToString();
        }
        else
        {
            m_ChallengeReward.text = m_Challenge.m_CoinReward.ToString();
        }

        ChangeSliderValue(m_Challenge.ProgressPercent);
        Singleton<AudioManager>.Instance.m_RaceAudioHandler.Play(AudioID_Global.ui_result_objective_new);
        m_Animator.SetTrigger("IN");
    }

    public void StartChallengeAnimation()
    {
        StartCoroutine(FillProgressBar());
    }

    IEnumerator FillProgressBar()
    {
        float progress = m_Challenge.ProgressPercent;

        float distance = progress - m_Challenge.m_InitialProgress;
        // One step runs every 1/60 s, so each step is the gained progress divided by (fill time ×
        // 60). Going from 0.2 to 0.8 over 1 s adds 0.01 per step across 60 steps; below 60 fps the
        // waits stretch and the fill takes longer.
        float distanceByIteration = distance / (m_ProgressBarFillTime * 60f);
        float currentFill = m_Challenge.m_InitialProgress;

        m_BarTipFX.SetTrigger("IN");

        // The update sound plays only when there is progress to fill, but the tip effect's IN and
        // OUT triggers fire either way.
        if(currentFill < progress)
        {
            Singleton<AudioManager>.Instance.m_RaceAudioHandler.Play(AudioID_Global.ui_result_objective_updated);
        }

        while (currentFill < progress)
        {
            currentFill += distanceByIteration;

            // The last step snaps to exactly the target, so the bar never overshoots and the == 1f
            // test below can match.
            if(currentFill >= progress)
            {
                currentFill = progress;

                // The completion sequence runs only when the target is exactly 1. The coin count
                // repeats the same once-completed choice used for the reward label.
                if (progress == 1f)
                {
                    m_BarFull.SetTrigger("IN");
                    m_CoinFXControl.gameObject.SetActive(true);

                    m_CoinFXControl.SetTarget(m_CoinFXControl.m_Target);
                    int numberOfCoins = m_Challenge.m_ChallengesSave.m_OnceCompleted ? m_Challenge.m_CoinRewardOnceCompleted : m_Challenge.m_CoinReward;
                    m_CoinFXControl.SetNumberOfCoins(numberOfCoins);

                    Singleton<AudioManager>.Instance.m_RaceAudioHandler.Play(AudioID_Global.ui_result_objective_completed);
                    Singleton<ChallengesManager>.Instance.CollectedCompleteChallenge();
                    StartCoroutine(DisplayNewObjective());
                }
            }

            ChangeSliderValue(currentFill);

            yield return new WaitForSeconds(1f / 60f);
        }

        m_BarTipFX.SetTrigger("OUT");

        // Raised once the loop ends, including when no progress was gained and the loop never ran.
        // After a completion, DisplayNewObjective is still in its 3 s wait at this point.
        if (m_ChallengeFlowCompleted != null)
        {
            m_ChallengeFlowCompleted();
        }
    }

    /// <summary>
    /// The bar is raised to at least m_ProgressBarMinValue (0.1 by default), but the percentage
    /// text uses the real value: 0.05 shows the bar at 0.1 labelled "5%". The label reads
    /// "completed" only when the slider's value is exactly 1.
    /// </summary>
    private void ChangeSliderValue(float i_Value)
    {
        if (i_Value >= m_ProgressBarMinValue)
        {
            m_FillSlider.value = i_Value;
        }
        else
        {
            m_FillSlider.value = m_ProgressBarMinValue;
        }
        if (m_FillSlider.value == 1.0f)
        {
            m_ChallengeCompleteLabels.text = "completed";
        }
        else
        {
            m_ChallengeCompleteLabels.text = Mathf.Floor(i_Value * 100.0f).ToString() + "%";
        }
    }
}
