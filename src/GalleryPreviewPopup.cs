/*
 * Shows a community track's details in a popup and lets the player start a race on it. A caller
 * either passes a callback to LoadPopup or passes a CircuitInfo to the static overload. The
 * callback is parked in a static field, the window is added, and Awake hands the new popup to the
 * callback once; Setup then fills labels, icons and the screenshot from the circuit and the
 * player's progress. OnClick_Race either requests the circuit's save data or reuses data already
 * loaded, and CircuitLoaded decodes it and hands it to CircuitManager for play.
 */
using DRAVATRO;
using DRAVATRO.Audio;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GalleryPreviewPopup : BaseWindow
{
	[Header("Online Preview Popup")]
	public RawImage					m_TrackIcon;
	public TextMeshProUGUI			m_TrackID;
	public TextMeshProUGUI			m_RaceLabel;
	
	[Header("Like")]
	public Image					m_LikeIcon;
	public Sprite					m_LikeOFF;
	public Sprite					m_LikeON;

	[Header("Played")]
	public TextMeshProUGUI			m_PlayedLabel;
	public TextMeshProUGUI			m_PlayedTimeLabel;
	public Image					m_PlayedIcon;
	public Sprite					m_PlayedOFF;
	public Sprite					m_PlayedON;

	[Header("Champion")]
	public TextMeshProUGUI			m_ChampionLabel;
	public TextMeshProUGUI			m_ChampionTimeLabel;
	public Image					m_ChampionIcon;
	public Sprite					m_ChampionOFF;
	public Sprite					m_ChampionON;

	/// <summary>
	/// Pending callback shared by all instances; while it is non-null a popup load is in progress,
	/// so LoadPopup refuses a second one.
	/// </summary>
	private static Action<GalleryPreviewPopup>		m_LoadedCallback	= null;

	private GalleryWindow.CircuitInfo				m_Circuit			= null;

	//=================================================================================

	protected override void Awake()
	{
		base.Awake();

		m_IsPopup			= true;

		m_RaceLabel.text = Singleton<LocalizationManager>.Instance.GetString(LocID.id_OnlinePopups_BtnRace);

		// Cleared after the call so the next LoadPopup can succeed and a later instance does not
		// reuse it.
		if (m_LoadedCallback != null)
		{
			m_LoadedCallback(this);
			m_LoadedCallback = null;
		}
	}

	//=================================================================================

	private void Start()
	{
		Singleton<GAManager>.Instance.LogScreen("Community Tracks", false);
	}

	//=================================================================================
	public void Setup(GalleryWindow.CircuitInfo i_Circuit)
	{
		m_Circuit = i_Circuit;

		m_TrackID.text = string.Format(Singleton<LocalizationManager>.Instance.GetString(LocID.id_OnlinePopups_Title), i_Circuit.m_CircuitID);
		// A time of -1 means the player has no recorded time; it shows as "--:--" with the OFF
		// played icon.
		float time = Singleton<ProgressionManager>.Instance.GetPlayerCircuitTime(i_Circuit.m_CircuitID);
		string title = (time == -1f) ? "--:--" : TimeFormat.TimeString(time);
		m_PlayedLabel.text = Singleton<LocalizationManager>.Instance.GetString(LocID.id_OnlinePopups_Completion);
		m_PlayedTimeLabel.text = title;
		m_ChampionLabel.text = Singleton<LocalizationManager>.Instance.GetString(LocID.id_OnlinePopups_Highscore);
		m_ChampionTimeLabel.text = TimeFormat.TimeString(i_Circuit.m_Highscore);
		m_PlayedIcon.sprite = (time == -1) ? m_PlayedOFF : m_PlayedON;
		// The champion icon lights only if the player has a time not above the high score: a time
		// of 38 against 40 gives ON, while 42 or -1 gives OFF.
		m_ChampionIcon.sprite = ((time > i_Circuit.m_Highscore) || (time == -1)) ? m_ChampionOFF : m_ChampionON;
		m_LikeIcon.sprite = Singleton<ProgressionManager>.Instance.HasFavoritedCircuit(i_Circuit.m_CircuitID) ? m_LikeON : m_LikeOFF;

		m_TrackIcon.texture = i_Circuit.m_Screenshot;
	}

	//=================================================================================
	public void OnClick_Close()
	{
		Close();
	}

	//=================================================================================

	public void OnClick_Race()
	{
		// Save data already present is decoded at once; otherwise the load is requested and
		// CircuitLoaded runs as its callback.
		if (m_Circuit.m_CircuitSave == null)
		{
			Singleton<RequestHandler>.Instance.LoadCircuit(m_Circuit.m_CircuitID, CircuitLoaded);
		}
		else
		{
			CircuitLoaded(m_Circuit);
		}
		Close();
		Singleton<GAManager>.Instance.LogClickEvent("Community Tracks", "Race", m_Circuit.m_CircuitID, 0, false);
	}

	private void CircuitLoaded(GalleryWindow.CircuitInfo i_Circuit)
	{
		// A null result leaves the gallery window in place and starts nothing.
		if (i_Circuit != null)
		{
			Singleton<WindowManager>.Instance.RemoveWindow(WindowID.ID.GalleryWindow);

			CircuitSave Save = new CircuitSave();
			Save.DecodeSave(i_Circuit);
			// Stores this popup's circuit, not the argument, as the current gallery circuit before
			// loading.
			CircuitManager.m_CurrentGalleryCircuit = m_Circuit;
			CircuitManager.LoadCircuit(Save, null, Gameflow.GameState.CircuitPlay, SceneID.ID.None);
		}
	}

	//=================================================================================

	public static bool LoadPopup(Action<GalleryPreviewPopup> ao_Callback)
	{
		// Returns false when a load is pending or the WindowManager singleton is already
		// destroyed. The callback is stored before AddWindow so that the new popup's Awake can
		// find it.
		if (m_LoadedCallback == null && !Singleton<WindowManager>.IsDestroyed())
		{
			m_LoadedCallback = ao_Callback;
			Singleton<WindowManager>.Instance.AddWindow(WindowID.ID.GalleryPreviewPopup);
			return true;
		}
		return false;
	}

	//=================================================================================

	private static GalleryWindow.CircuitInfo			m_StaticCircuit	= null;

	//=================================================================================
	public static void LoadPopup(GalleryWindow.CircuitInfo i_Circuit)
	{
		// Kept in a static field because the static PopupLoaded only receives the popup; it is
		// cleared once Setup has used it.
		m_StaticCircuit = i_Circuit;

		LoadPopup(PopupLoaded);
	}

	//=================================================================================
	private static void PopupLoaded(GalleryPreviewPopup i_Popup)
	{
		i_Popup.Setup(m_StaticCircuit);
		m_StaticCircuit = null;
	}
}
