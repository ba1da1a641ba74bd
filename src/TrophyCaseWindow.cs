/*
 * Builds the trophy case. Awake localizes the title and starts a coroutine that creates one panel
 * per challenge under m_ParentPanels, then copies that parent's height onto the scroll content.
 * Creating a panel also logs a milestone analytics event the first time that challenge is shown,
 * then marks the challenge as notified. The back button and the home button both log the click and
 * close the window.
 */
using System.Collections;
using System.Collections.Generic;
using DRAVATRO;
using DRAVATRO.Audio;
using TMPro;
using UnityEngine;

public class TrophyCaseWindow : BaseWindow
{
    [Header("Trophy Case Window")]
    public GameObject m_TrophyPanel;
    public RectTransform m_ViewportContent;
    public RectTransform m_ParentPanels;
    public TextMeshProUGUI m_TitleLabel;

    //private
    private List<TrophyPanel> m_TrophyPanelList;

    //---- CORE FUNCTIONS ----
    #region Core
    protected override void Awake()
    {
        base.Awake();

        m_TitleLabel.text = Singleton<LocalizationManager>.Instance.GetString(LocID.id_TrophyCaseWindow_Title);
        StartCoroutine(SetTrophy());
    }

    private void Start()
    {
        Singleton<GAManager>.Instance.LogScreen("Trophy Case");
    }

    private IEnumerator SetTrophy()
    {
        List<ChallengesManager.Challenges> challengesList = Singleton<ChallengesManager>.Instance.GetChallengesList();
        m_TrophyPanelList = new List<TrophyPanel>();
        for (int j = 0; j < challengesList.Count; j++)
        {
            m_TrophyPanelList.Add(CreateTrophyPanel(challengesList[j]));
        }

        // Waits until the end of the frame before reading m_ParentPanels' height, so the height is
        // read after the new children have been through a frame.
        yield return new WaitForEndOfFrame();
        m_ViewportContent.sizeDelta = new Vector2(m_ViewportContent.sizeDelta.x, m_ParentPanels.sizeDelta.y);
    }

    private TrophyPanel CreateTrophyPanel(ChallengesManager.Challenges i_Challenge)
    {
        GameObject newGO = Instantiate(m_TrophyPanel) as GameObject;
        Transform newGOTransform = newGO.transform;
        // Passing false keeps the prefab's local values rather than its world position; the scale
        // is then set to one.
        newGOTransform.SetParent(m_ParentPanels, false);
        newGOTransform.localScale = Vector3.one;

        TrophyPanel trophyPanel = newGO.GetComponent<TrophyPanel>();
        trophyPanel.InitPanel(i_Challenge);

        // The milestone event is logged once per challenge, because IsNotified is set right here.
        if (!i_Challenge.IsNotified)
        {
            i_Challenge.IsNotified = true;
            Singleton<GAManager>.Instance.LogEvent("Milestone", i_Challenge.GetName(), string.Empty, 0);
        }

        return trophyPanel;
    }
    
    public override bool OnBackButton()
    {
        OnClick_Home();
        return true;
    }
    #endregion

    //---- UI FUNCTIONS ---
    #region UI
    public void OnClick_Home()
    {
        Singleton<GAManager>.Instance.LogClickEvent("Trophy Case", "Home");
        Close();
    }
    #endregion
}
