/*
 * Drives the track-editor controls: it sets the piece-category labels and shows the race button,
 * the warning and the best time according to the current circuit's pieces and playability. It also
 * starts a test race or returns to the circuit list. InitCircuitData must run before
 * SetCircuitPlayIcon reaches a playable circuit, since that path reads the completion time from
 * the save it stores. m_CircuitValid carries the playability result from one SetCircuitPlayIcon
 * call to the next. While a piece is held under the mouse, the back handler does nothing and the
 * race handler only logs.
 */
using DRAVATRO;
using DRAVATRO.Audio;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CircuitEditorWindow : BaseWindow
{
	[Header("Circuit Editor Window")]
	public GameObject m_CircuitPlayed;

	public GameObject m_CircuitWarning;

	public GameObject m_CircuitTestBtn;

	public Slider m_ZoomSlider;

	public TextMeshProUGUI m_BestTimeLabels;

	public TextMeshProUGUI m_BtnStartsLabel;

	public TextMeshProUGUI m_BtnStraightsLabel;

	public TextMeshProUGUI m_BtnCurvesLabel;

	public TextMeshProUGUI m_BtnStuntsLabel;

	public TextMeshProUGUI m_BtnPerilsLabel;

	public TextMeshProUGUI m_BtnDecorsLabel;

	public Animator m_AnimButtonRace;

	[Header("Editor Only")]
	public DRAVATRO.UI.EventButton m_EditorSave;

	/// <summary>
	/// Save of the circuit being edited. A completion time of 0 means no recorded time, and the
	/// placeholder is shown instead.
	/// </summary>
	private CircuitSave m_CurrentCircuitData;

	/// <summary>
	/// Playability found by the previous SetCircuitPlayIcon call.
	/// </summary>
	private bool m_CircuitValid;

	protected override void Awake()
	{
		base.Awake();
		m_BtnStartsLabel.text = DRAVATRO.Singleton<LocalizationManager>.Instance.GetString(LocID.id_CircuitEditorWindow_BtnStarts);
		m_BtnStraightsLabel.text = DRAVATRO.Singleton<LocalizationManager>.Instance.GetString(LocID.id_CircuitEditorWindow_BtnStraights);
		m_BtnCurvesLabel.text = DRAVATRO.Singleton<LocalizationManager>.Instance.GetString(LocID.id_CircuitEditorWindow_BtnCurves);
		m_BtnStuntsLabel.text = DRAVATRO.Singleton<LocalizationManager>.Instance.GetString(LocID.id_CircuitEditorWindow_BtnStunts);
		m_BtnPerilsLabel.text = DRAVATRO.Singleton<LocalizationManager>.Instance.GetString(LocID.id_CircuitEditorWindow_BtnPerils);
		m_BtnDecorsLabel.text = DRAVATRO.Singleton<LocalizationManager>.Instance.GetString(LocID.id_CircuitEditorWindow_BtnDecors);
		DRAVATRO.Singleton<AudioManager>.Instance.m_CustomAudioHandler.PlayMusic(AudioID_Global.mus_levelbuilder_loop);
	}

	private void Start()
	{
		DRAVATRO.Singleton<GAManager>.Instance.LogScreen("Track Builder - Building a Track", false);
	}

	public void InitCircuitData(CircuitSave i_circuitData)
	{
		m_CurrentCircuitData = i_circuitData;
		SetCircuitPlayIcon(i_Init: true);
		// The save button appears only when the loader is not flagged as a custom circuit.
		m_EditorSave.gameObject.SetActive(!DRAVATRO.Singleton<CircuitLoader>.Instance.m_IsCustomCircuit);
	}

	public void SetCircuitPlayIcon(bool i_Init = false)
	{
		int count = DRAVATRO.Singleton<CircuitManager>.Instance.CircuitPieces.Count;
		// With no pieces every indicator is hidden, including the race button, and m_CircuitValid
		// keeps its old value.
		if (count == 0)
		{
			m_CircuitTestBtn.SetActive(value: false);
			m_CircuitWarning.SetActive(value: false);
			m_CircuitPlayed.SetActive(value: false);
			m_BestTimeLabels.text = "__:__";
			return;
		}
		m_CircuitTestBtn.SetActive(value: true);
		bool isPlayable = DRAVATRO.Singleton<CircuitManager>.Instance.IsCircuitPlayable(false);
		if (!isPlayable)
		{
			m_CircuitPlayed.SetActive(value: false);
			m_CircuitWarning.SetActive(value: true);
			m_BestTimeLabels.text = "__:__";
			// Cleared so that the next playable result counts as a change and plays the feedback.
			m_CircuitValid = false;
		}
		else
		{
			m_CircuitWarning.SetActive(value: false);
			// The feedback plays only on the change from not valid to valid, not on every refresh
			// while the track stays valid; a circuit valid on first load counts as valid already.
			if (i_Init) m_CircuitValid = true;
			if (!i_Init && !m_CircuitValid)
			{
				bool isMultiSelection = false;
				// While more than one piece is selected through the held piece, the sound and
				// animation are skipped but the circuit is still marked valid, so the feedback is
				// not played for this change at all.
				if (PieceConstruct.m_MouseDownPiece != null && PieceConstruct.m_MouseDownPiece.SelectedPieceCount > 1)
				{
					isMultiSelection = true;
				}
				if (!isMultiSelection)
				{
					DRAVATRO.Singleton<AudioManager>.Instance.m_CustomAudioHandler.Play(AudioID_Global.ui_leveleditor_circuit_valid, null);
					m_AnimButtonRace.SetTrigger("Activate");
				}
				else
				{
					m_CircuitWarning.SetActive(value: false);
				}
				m_CircuitValid = true;
			}
			if (m_CurrentCircuitData.m_TimeCompletion == 0f)
			{
				m_CircuitPlayed.SetActive(value: false);
				m_BestTimeLabels.text = "__:__";
			}
			else
			{
				m_CircuitPlayed.SetActive(value: true);
				m_BestTimeLabels.text = TimeFormat.TimeString(m_CurrentCircuitData.m_TimeCompletion);
			}
		}
	}

	private void OnClick_TestCircuit()
	{
		// The race starts only with no piece held and a playable circuit. The circuit is saved
		// with a time of 0 and this window is closed before the loader's current circuit and level
		// data are loaded in the CircuitPlay state.
		if (PieceConstruct.m_MouseDownPiece == null && DRAVATRO.Singleton<CircuitManager>.Instance.IsCircuitPlayable(true))
		{
			DRAVATRO.Singleton<BoosterManager>.Instance.ResetBooster();
			DRAVATRO.Singleton<CircuitLoader>.Instance.SaveCircuitData(0f);
			DRAVATRO.Singleton<AudioManager>.Instance.m_MenuAudioHandler.Play(AudioID_Global.ui_button_race, null);
			Close(false);
			CircuitManager.LoadCircuit(DRAVATRO.Singleton<CircuitLoader>.Instance.m_CurrentCircuitData, DRAVATRO.Singleton<CircuitLoader>.Instance.m_CurrentLevelData, Gameflow.GameState.CircuitPlay, SceneID.ID.None);
			DRAVATRO.Singleton<GAManager>.Instance.LogClickEvent("Track Builder", "Race - Success", string.Empty, 0L, false);
		}
		// Logged on every click, after the success event when the race starts.
		DRAVATRO.Singleton<GAManager>.Instance.LogClickEvent("Track Builder", "Race - Intent", string.Empty, 0L, false);
	}

	public override bool OnBackButton()
	{
		OnClick_Back();
		return true;
	}

	private void OnClick_Back()
	{
		if (PieceConstruct.m_MouseDownPiece == null)
		{
			// Leaves when a loading window is already open or no circuit is loaded; nothing is
			// saved in either case.
			if (DRAVATRO.Singleton<WindowManager>.Instance.GetWindow(WindowID.ID.LoadingWindow) != null)
			{
				return;
			}
			if (!DRAVATRO.Singleton<CircuitLoader>.Instance.m_IsCircuitLoaded)
			{
				return;
			}
			DRAVATRO.Singleton<CircuitLoader>.Instance.SaveCircuitData(0f);
			// The next scene and state for the loading window are static fields, set before that
			// window and the circuit list are added.
			LoadingWindow.m_NextScene = SceneID.ID.Navigation;
			LoadingWindow.m_NextState = Gameflow.GameState.CustomCircuit;
			DRAVATRO.Singleton<WindowManager>.Instance.AddWindow(WindowID.ID.LoadingWindow, null);
			DRAVATRO.Singleton<WindowManager>.Instance.AddWindow(WindowID.ID.CircuitCustomWindow, null);
			Close(false);
		}
	}

	public void OnClick_Save()
	{
		DRAVATRO.Singleton<CircuitLoader>.Instance.SaveCircuitData(0f);
	}

	public void SetZoomLevel(Slider i_ZoomSlider)
	{
		// The slider value goes to the camera unchanged as a zoom percent, so the slider's range
		// is the range the camera receives.
		DRAVATRO.Singleton<CircuitEditorCamera>.Instance.SetZoomPercent(i_ZoomSlider.value);
	}

	public void SetSliderPosition(float i_Percent)
	{
		m_ZoomSlider.value = i_Percent;
	}
}
