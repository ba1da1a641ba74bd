/*
 * Fills a challenge info popup from a ChallengesManager.Challenges entry: title, description,
 * trophy icon with the given material, a floored percentage and a completed mark. InitPanels has
 * to run before the popup is shown, since the fields start empty.
 */
using UnityEngine;
using DRAVATRO;
using TMPro;
using UnityEngine.UI;

public class ChallengeInfoPopup : BasePopup<ChallengeInfoPopup>
{
    [Header("Unlock Code Popup")]
    public TextMeshProUGUI m_LabelTitle;
    public TextMeshProUGUI m_LabelDescription;
    public Image m_ThrophySprite;
    public TextMeshProUGUI m_CurrentProgress;
    public TextMeshProUGUI m_NotReady;
    public Image m_Completed;
    public Slider m_FillSlider;
    public TextMeshProUGUI m_ChallengePercent;
    public GameObject m_ProgressContainer;

    [HideInInspector]
    public ChallengesManager.Challenges m_Challenges;

    public void OnClick_Close()
    {
        Close(false);
    }


    public void InitPanels(ChallengesManager.Challenges i_Challenges, Material i_TrophyMat)
    {
        m_Challenges = i_Challenges;
        m_LabelTitle.text = m_Challenges.GetName();
        m_LabelDescription.text = m_Challenges.GetDescription();
        m_ThrophySprite.sprite = m_Challenges.m_Icon;
        m_ThrophySprite.material = i_TrophyMat;

        // Floors rather than rounds, so a progress of 0.456 gives Mathf.Floor(45.6) = 45 and shows
        // "45%".
        m_ChallengePercent.text = Mathf.Floor(m_Challenges.ProgressPercent * 100f).ToString() + "%";
        m_Completed.gameObject.SetActive(m_Challenges.ProgressPercent >= 1f);

        // The progress section is hidden only when there is no progress at all and the manager
        // does not report the challenge as active; any progress shows the slider.
        if (m_Challenges.ProgressPercent == 0f && !Singleton<ChallengesManager>.Instance.IsChallengeActive(i_Challenges))
        {
            m_ProgressContainer.SetActive(false);
            m_NotReady.text = Singleton<LocalizationManager>.Instance.GetString(LocID.id_Challenges_NotReady);
        }
        else
        {
            m_NotReady.gameObject.SetActive(false);
            // The current-progress label is hidden once progress reaches 1, where the completed
            // mark takes over.
            m_CurrentProgress.gameObject.SetActive(m_Challenges.ProgressPercent < 1f);
            m_FillSlider.value = m_Challenges.ProgressPercent;
        }
    }
}
