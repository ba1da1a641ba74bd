/*
 * Fills one tile of the community track gallery from a GalleryWindow.CircuitInfo: the screenshot,
 * the ID and the favorite count, plus played and champion icons derived from the player's saved
 * time on that circuit. SetupLoading shows a placeholder in place of the button until SetupInfo is
 * called, and Remove hides the tile. A click logs an analytics event and opens the preview popup
 * for the stored info.
 */
using DRAVATRO;
using DRAVATRO.Audio;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GalleryPanel : MonoBehaviour 
{
    [Header("Gallery Panel")]
    public RawImage     m_TrackIcon;
    public TextMeshProUGUI m_TrackID;
    public TextMeshProUGUI m_TrackLikes;

    public GameObject     m_MainButton;
    public GameObject     m_Loading;

    [Header("Played")]
    public Image       m_PlayedIcon;
    public Sprite      m_PlayedOFF;
    public Sprite      m_PlayedON;

    [Header("Champion")]
    public Image       m_ChampionIcon;
    public Sprite      m_ChampionOFF;
    public Sprite      m_ChampionON;

    // PRIVATE
    private GalleryWindow.CircuitInfo       m_Info;

    public void SetupLoading()
    {
        this.gameObject.SetActive(true);
        m_MainButton.SetActive(false);
        m_Loading.SetActive(true);
    }

    public void SetupInfo(GalleryWindow.CircuitInfo i_Info)
    {
        m_Info = i_Info;

        this.gameObject.SetActive(true);
        m_MainButton.SetActive(true);
        m_Loading.SetActive(false);

        m_TrackIcon.texture = i_Info.m_Screenshot;
        m_TrackID.text = i_Info.m_CircuitID;
        m_TrackLikes.text = i_Info.m_NbFavorites.ToString();

        // A value of -1 means the player has no time on this circuit.
        float   time = ProgressionManager.Instance.GetPlayerCircuitTime(i_Info.m_CircuitID);

        m_PlayedIcon.sprite = (time == -1.0f) ? m_PlayedOFF : m_PlayedON;
        // Champion needs a time at or below the highscore: against 42.0, a time of 41.5 shows ON
        // and 43.0 shows OFF; no time always shows OFF.
        m_ChampionIcon.sprite = ((time == -1.0f) || (time > i_Info.m_Highscore)) ? m_ChampionOFF : m_ChampionON;
    }

    public void Remove()
    {
        this.gameObject.SetActive(false);
    }

    /// <summary>
    /// Reads m_Info, so SetupInfo must have run first.
    /// </summary>
    public void OnClick_Panel()
    {
        GAManager.Instance.LogClickEvent("Community Tracks", "View", m_Info.m_CircuitID, 0, false);
        AudioManager.Instance.m_GeneralAudioHandler.Play(AudioID_Global.ui_button_press);

        GalleryPreviewPopup.LoadPopup(m_Info);
    }
}
