/*
 * Shows the result of a race on a gallery circuit taken from
 * CircuitManager.m_CurrentGalleryCircuit. Awake reads the race time from the HUD, using
 * float.MaxValue for a lost race, and compares it with the circuit's highscore to choose labels,
 * icons and sounds. It records a won run locally and remembers whether the circuit was a favorite
 * when the popup opened. The like toggle updates favorites at once. Quit and Restart share one
 * m_Click guard; on a won race either one reports completion to the server, sending the favorite
 * state only if it changed, then removes the HUD and leaves.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DRAVATRO;

public class ResultGalleryPopup : BaseWindow {

	[Header("Result Gallery Popup")]
	public TextMeshProUGUI m_TitleLabel;

	[Header("Like")]
	public DRAVATRO.UI.EventToggle m_LikeToggle;

	[Header("Played")]
	public TextMeshProUGUI m_PlayedLabel;
	public TextMeshProUGUI m_PlayedTimeLabel;
	public Image m_PlayedIcon;
	public Sprite m_PlayedOFF;
	public Sprite m_PlayedON;

	[Header("Champion")]
	public TextMeshProUGUI m_ChampionLabel;
	public TextMeshProUGUI m_ChampionTimeLabel;
	public Image m_ChampionIcon;
	public Sprite m_ChampionOFF;
	public Sprite m_ChampionON;


	/// <summary>
	/// Favorite state when the popup opened, compared on exit so the server hears only a net
	/// change.
	/// </summary>
	private bool m_StartedWithFavorite;

	/// <summary>
	/// float.MaxValue for a lost race, so the highscore comparisons below treat that race as never
	/// beating the record.
	/// </summary>
	private float m_YourTime;

	private bool m_Click;

	protected override void Awake()
	{
		base.Awake();

		m_IsPopup = true;

		//Sound
		DRAVATRO.Audio.AudioManager.Instance.m_RaceAudioHandler.Play(DRAVATRO.Audio.AudioID_Global.ui_customcircuit_level_completed);

		// Get HUDTime to get the racetime.
		HUDWindow l_HUDWindow = WindowManager.Instance.GetWindow(WindowID.ID.HUDWindow) as HUDWindow;
		// HUD time is read only when the race was not lost, because the conditional skips the
		// other branch.
		m_YourTime = CircuitManager.Instance.Lost ? float.MaxValue : l_HUDWindow.CurrentTime;

		// Show circuit info.
		GalleryWindow.CircuitInfo l_CurrentCircuit = CircuitManager.m_CurrentGalleryCircuit;

		m_TitleLabel.text = string.Format(DRAVATRO.LocalizationManager.Instance.GetString(LocID.id_OnlinePopups_Title), l_CurrentCircuit.m_CircuitID);

		// Set time labels.
		string l_YourTimeText = CircuitManager.Instance.Lost ? "--:--" : TimeFormat.TimeString(m_YourTime);

		m_PlayedLabel.text = DRAVATRO.LocalizationManager.Instance.GetString(LocID.id_OnlinePopups_Completion);
		m_PlayedTimeLabel.text = l_YourTimeText;

		m_ChampionLabel.text = DRAVATRO.LocalizationManager.Instance.GetString(LocID.id_OnlinePopups_Highscore);

        float l_ChampionTime = l_CurrentCircuit.m_Highscore;
        // Shows the highscore only if it is strictly lower than your time; with highscore 50 and
        // your time 45, your time text is shown instead.
        m_ChampionTimeLabel.text = l_ChampionTime < m_YourTime ? TimeFormat.TimeString(l_ChampionTime) : l_YourTimeText;

		// Set icons.
		m_PlayedIcon.sprite = CircuitManager.Instance.Lost ? m_PlayedOFF : m_PlayedON;

		// Uses <=, so equalling the highscore also counts as reaching it and plays the highscore
		// sound.
		if (m_YourTime <= l_ChampionTime)
		{
			//Sound
			DRAVATRO.Audio.AudioManager.Instance.m_RaceAudioHandler.Play(DRAVATRO.Audio.AudioID_Global.ui_customcircuit_highscore_reached);

			m_ChampionIcon.sprite = m_ChampionON;
		}
		else
		{
			m_ChampionIcon.sprite = m_ChampionOFF;
		}

		// Check if circuit is favourite.
		m_StartedWithFavorite = ProgressionManager.Instance.HasFavoritedCircuit(l_CurrentCircuit.m_CircuitID);

		m_LikeToggle.toggled = m_StartedWithFavorite;

		// Save played circuit.
		if (!CircuitManager.Instance.Lost)
		{
			// Only won runs are stored locally, together with their time.
			ProgressionManager.Instance.AddPlayedCircuit(l_CurrentCircuit.m_CircuitID, m_YourTime);
		}

		// Paired with RemoveSnapshot in OnDestroy.
		DRAVATRO.Audio.AudioManager.Instance.SetSnapshot(DRAVATRO.Audio.AudioManager.Instance.m_ResultPauseScreen, 2f);
	}

	void OnDestroy()
	{
		DRAVATRO.Audio.AudioManager.Instance.RemoveSnapshot(1f);
	}

	protected override void WindowClosed()
	{
		base.WindowClosed();
	}

	public override bool OnBackButton()
	{
		OnClick_Quit();

		return true;
	}

	/// <summary>
	/// Sends null when the favorite state is unchanged: starting as a favorite, unliking sends
	/// false, while unliking and liking again sends null.
	/// </summary>
	private void SendCompleteToServer()
	{
		string l_CurrentCircuitID = CircuitManager.m_CurrentGalleryCircuit.m_CircuitID;
		bool l_CurrentFavoriteStatus = ProgressionManager.Instance.HasFavoritedCircuit(l_CurrentCircuitID);

		bool? l_HasNewFavoriteStatus = null;
		if (l_CurrentFavoriteStatus != m_StartedWithFavorite)
		{
			l_HasNewFavoriteStatus = l_CurrentFavoriteStatus;
		}

		RequestHandler.Instance.CompleteCircuit(l_CurrentCircuitID, m_YourTime, l_HasNewFavoriteStatus);
	}

	public void OnClick_Quit()
	{
		if (!m_Click)
		{
			m_Click = true;

			// Lost races report nothing to the server.
			if (!CircuitManager.Instance.Lost)
			{
				SendCompleteToServer();
			}

			Close();
			// The HUD is removed before the loading window is queued with its next scene, state
			// and window.
			WindowManager.Instance.RemoveWindow(WindowID.ID.HUDWindow);

			LoadingWindow.m_NextScene = SceneID.ID.Navigation;
			LoadingWindow.m_NextState = Gameflow.GameState.CommunityCircuit;
			LoadingWindow.m_NextWindow = WindowID.ID.GalleryWindow;
			WindowManager.Instance.AddWindow(WindowID.ID.LoadingWindow);
		}
	}



	public void OnClick_Restart()
	{
		if (!m_Click)
		{
			m_Click = true;

			if (!CircuitManager.Instance.Lost)
			{
				SendCompleteToServer();
			}

			Close();

			WindowManager.Instance.RemoveWindow(WindowID.ID.HUDWindow);

			Gameflow.Instance.SetState(Gameflow.Instance.PreviousState);
			// Reloads from CircuitLoader's current circuit data, not from the gallery circuit
			// info.
			CircuitManager.LoadCircuit(CircuitLoader.Instance.m_CurrentCircuitData, null, Gameflow.GameState.CircuitPlay);
		}
	}

	/// <summary>
	/// Writes each toggle to local favorites at once; the server is told of the net change only on
	/// exit after a won race.
	/// </summary>
	public void OnClick_Like()
	{
		if (m_LikeToggle.toggled)
		{
			ProgressionManager.Instance.AddFavoritedCircuit(CircuitManager.m_CurrentGalleryCircuit.m_CircuitID);
		}
		else
		{
			ProgressionManager.Instance.RemoveFavoritedCircuit(CircuitManager.m_CurrentGalleryCircuit.m_CircuitID);
		}
	}
}
