/*
 * One trophy tile for a ChallengesManager.Challenges entry, showing its icon and name. A completed
 * challenge gets the standard material, the completed mark and the completion effect; an
 * uncompleted one gets the highlight material. Clicking opens ChallengeInfoPopup through
 * WindowManager and passes it the challenge and the icon's current material.
 */
using DRAVATRO;
using DRAVATRO.Audio;
using static DRAVATRO.WindowID;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TrophyPanel : MonoBehaviour 
{
    public Image                m_Icon;
    public Image                m_IconComplete;
    public TextMeshProUGUI      m_NameLabel;
    public GameObject           m_CompleteFX;
    [HideInInspector]
    public ChallengesManager.Challenges  m_Challenge;

    public Material             m_StandardMaterial;
    public Material             m_HighlightMaterial;

    public void InitPanel(ChallengesManager.Challenges i_Challenge)
    {
        m_Challenge = i_Challenge;
        m_Icon.sprite = m_Challenge.m_Icon;
        m_NameLabel.text = m_Challenge.GetName();

        if(m_Challenge.OnceCompleted)
        {
            m_Icon.material = m_StandardMaterial;
            m_IconComplete.enabled = true;
            m_CompleteFX.SetActive(true);
        }
        else
        {
            m_Icon.material = m_HighlightMaterial;
            m_IconComplete.enabled = false;
            m_CompleteFX.SetActive(false);
        }
    }

    public void OnClick()
    {
        // The window is added and then fetched by its ID; if the fetched window is not a
        // ChallengeInfoPopup, it is not initialized.
        WindowManager.Instance.AddWindow(ID.ChallengeInfoPopup, null);
        ChallengeInfoPopup      win = WindowManager.Instance.GetWindow(ID.ChallengeInfoPopup) as ChallengeInfoPopup;
        AudioManager.Instance.m_GeneralAudioHandler.Play(AudioID_Global.ui_button_press);

        if(win != null)
        {
            // Passes the material set by InitPanel, so the popup matches the challenge's completed
            // state.
            win.InitPanels(m_Challenge, m_Icon.material);
        }
    }
}
