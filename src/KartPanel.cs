/*
 * One kart tile in the kart shop. SetupPanel stores the kart and its owning window, spawns the
 * kart's 3D model as the icon, and refreshes the tile's state. UpdatePanel sets the selected,
 * equipped and locked-or-available markers from the window's selected panel and from
 * ProgressionManager. Clicks are forwarded to the window's SelectPanel.
 */
using DRAVATRO;
using DRAVATRO.Audio;
using TMPro;
using UnityEngine;

public class KartPanel : MonoBehaviour 
{
    [Header("Kart Panel")]
    public GameObject   m_Select;
    public GameObject   m_Equip;
    public GameObject   m_Available;
    public GameObject   m_Lock;
    public Transform    m_ParentIcon3D;

    private GameObject  m_CurrentIcon3D;

    private KartItem m_Data;
    public KartItem Data { get { return m_Data; } }

    private KartShopWindow  m_Window;

    public void SetupPanel(KartItem i_Data, KartShopWindow i_Window)
    {
        m_Data     = i_Data;
        m_Window   = i_Window;

        m_CurrentIcon3D = m_Data.InstantiateKart(false);
        m_CurrentIcon3D.transform.SetLayerRecursive(LayerMask.NameToLayer("UI"));
        m_CurrentIcon3D.GetComponent<IconInfo>().Apply(m_ParentIcon3D);

        UpdatePanel();
    }

    public void UpdatePanel()
    {
        // Despite its name, unlock is true when the kart is still locked.
        bool unlock = !ProgressionManager.Instance.IsKartUnlocked(m_Data.m_UniqueID);

        m_Select.SetActive(m_Window.SelectedPanel == this);
        m_Equip.SetActive(ProgressionManager.Instance.CurrentKart == m_Data.m_UniqueID);
        m_Available.SetActive(unlock == false);
        m_Lock.SetActive(unlock == true);
    }

    public void OnClick_Panel()
    {
        // The lock icon's active state, set by UpdatePanel, picks the locked sound or the normal
        // press sound; the panel is selected either way, and the screen is logged with the
        // window's title.
        if(m_Lock.activeSelf)
        {
            AudioManager.Instance.m_MenuAudioHandler.Play(AudioID_Global.ui_item_locked);
        }
        else
        {
            AudioManager.Instance.m_GeneralAudioHandler.Play(AudioID_Global.ui_button_press);
        }

        m_Window.SelectPanel(this);
        
        GAManager.Instance.LogScreen("Kart Shop - " + m_Window.m_TitleLabel.text);
    }
}
