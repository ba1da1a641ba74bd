/*
 * One theme choice in SelectThemePopup, filled from a world's ProgressionData.WorldData. A
 * disabled world is marked locked: its lock image shows and its button is disabled. An enabled
 * world gets the standard material. Clicking an unlocked panel plays the press sound and passes
 * the world's theme back to the popup.
 */
using DRAVATRO;
using DRAVATRO.Audio;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ThemePanel : MonoBehaviour
{
    public DRAVATRO.UI.EventButton   m_Button;
    public Image                m_ThemeImage;
    public Image                m_LockImage;
    /// <summary>
    /// Public, but InitPanel overwrites it from the world's m_Enabled flag.
    /// </summary>
    public bool                 m_Locked;

    private ProgressionData.WorldData   m_WorldData;
    private SelectThemePopup            m_SelectThemePopup;

    public Material             m_StandardMat;
    public Material             m_ShadedMat;
    public TextMeshProUGUI      m_ThemeName;

    public void InitPanel(ProgressionData.WorldData i_WorldData, SelectThemePopup i_SelectThemePopup)
    {
        m_WorldData = i_WorldData;
        m_SelectThemePopup = i_SelectThemePopup;

        m_Locked = (i_WorldData.m_Enabled == false);
        m_ThemeImage.sprite = i_WorldData.m_ThemeSprite.Load<Sprite>();

        if(!m_Locked)
        {
            m_ThemeImage.material = m_StandardMat;
        }
        else
        {
            m_LockImage.gameObject.SetActive(true);
            m_Button.disabled = true;
        }

        // m_WorldName is used as the localization key.
        m_ThemeName.text = LocalizationManager.Instance.GetString(m_WorldData.m_WorldName);
    }

    public void OnClick()
    {
        // Locked clicks are ignored here as well as through the disabled button.
        if(!m_Locked)
        {
            AudioManager.Instance.m_GeneralAudioHandler.Play(AudioID_Global.ui_button_press);
            m_SelectThemePopup.OnClick_Theme(m_WorldData.m_Theme);
        }
    }
}
