/*
 * Lists the saved custom circuits as panels under a parent transform, plus one panel for the first
 * empty slot, and sends the player to a new track, a loaded track, the main menu or the community
 * gallery. Start sets the labels and music and builds the panels through UpdatePanels.
 * UpdatePanels destroys any earlier panels and creates one for each chosen save through AddPanel,
 * which initialises the panel with that save and this window. Each navigation handler sets the
 * game state and then closes this window.
 */
using DRAVATRO;
using DRAVATRO.Audio;
using DRAVATRO.UI;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CircuitCustomWindow : BaseWindow
{
	[Header("Circuit Custom Window")]
	public Scrollbar m_ScrollSlider;

	public RectTransform m_ParentPanels;

	public GameObject m_LoadPanel;

	public TextMeshProUGUI m_TitleLabel;

	public TextMeshProUGUI m_CommunityTrackLabel;

	public ScrollRectHelper m_ScrollHelper;

	[Header("Editor Only")]
	public GameObject m_LoadTrackBtn;

	public GameObject m_CreateTrackBtn;

	/// <summary>
	/// Panels made by the last UpdatePanels call. It is null until the first call, then kept so the
	/// next call can destroy them.
	/// </summary>
	private List<LoadGamePanel> m_LoadPanels;

	public void Start()
	{
		m_TitleLabel.text = DRAVATRO.Singleton<LocalizationManager>.Instance.GetString(LocID.id_CircuitCustomWindow_Title);
		m_CommunityTrackLabel.text = DRAVATRO.Singleton<LocalizationManager>.Instance.GetString(LocID.id_LevelSelectorWindow_BtnCommunity);
		UpdatePanels();
		DRAVATRO.Singleton<AudioManager>.Instance.m_CustomAudioHandler.PlayMusic(AudioID_Global.mus_levelbuilder_loop);
		m_LoadTrackBtn.SetActive(false);
		m_CreateTrackBtn.SetActive(false);
		DRAVATRO.Singleton<GAManager>.Instance.LogScreen("Track Builder - Home", false);
	}

	public void UpdatePanels()
	{
		// Removes the old panels first, so a repeated call does not stack duplicates.
		// Object.Destroy takes effect at the end of the frame, but each entry leaves the list at
		// once.
		if (m_LoadPanels != null)
		{
			while (m_LoadPanels.Count > 0)
			{
				Object.Destroy(m_LoadPanels[0].gameObject);
				m_LoadPanels.Remove(m_LoadPanels[0]);
			}
		}
		m_LoadPanels = new List<LoadGamePanel>();
		bool hasEmptySlot = false;
		CircuitSave emptySave = null;
		// Runs when the list holds fewer entries than the slot count, before the loop below
		// indexes every slot up to that count.
		if (DRAVATRO.Singleton<CircuitLoader>.Instance.m_CustomList.Count < CircuitLoader.m_CustomSaveCount)
		{
			DRAVATRO.Singleton<CircuitLoader>.Instance.ResetDataCustom();
		}
		// A slot counts as used when it has any circuit or decor piece. Only the first empty slot
		// is kept, and its panel is added after the loop: with three slots where 0 and 2 are used,
		// panels are created for slots 0, 2, then 1.
		for (int i = 0; i < CircuitLoader.m_CustomSaveCount; i++)
		{
			if (DRAVATRO.Singleton<CircuitLoader>.Instance.m_CustomList[i].m_CircuitPieceList.Count > 0 || DRAVATRO.Singleton<CircuitLoader>.Instance.m_CustomList[i].m_DecorPieceList.Count > 0)
			{
				AddPanel(DRAVATRO.Singleton<CircuitLoader>.Instance.m_CustomList[i]);
			}
			else if (!hasEmptySlot)
			{
				emptySave = DRAVATRO.Singleton<CircuitLoader>.Instance.m_CustomList[i];
				hasEmptySlot = true;
			}
		}
		if (hasEmptySlot)
		{
			AddPanel(emptySave);
		}
	}

	private void AddPanel(CircuitSave i_circuitData)
	{
		GameObject panelObject = Object.Instantiate(m_LoadPanel);
		LoadGamePanel panel = panelObject.GetComponent<LoadGamePanel>();
		panel.InitPanels(i_circuitData, this);
		m_LoadPanels.Add(panel);
		// Each new panel becomes the first sibling, so the child order is the reverse of creation
		// and the empty-slot panel, added last, comes first. In the example above the order is 1,
		// 2, 0.
		panelObject.transform.SetParent(m_ParentPanels);
		// Set after SetParent, which by default keeps the world transform and so can change the
		// local scale.
		panelObject.transform.localScale = Vector3.one;
		panelObject.transform.SetAsFirstSibling();
	}

	public void OnClick_NewTrack()
	{
		DRAVATRO.Singleton<CircuitManager>.Instance.DestroyAllPieces();
		DRAVATRO.Singleton<CircuitLoader>.Instance.CreateScriptableCircuit();
		DRAVATRO.Singleton<Gameflow>.Instance.SetState(Gameflow.GameState.CircuitEditor);
		DRAVATRO.Singleton<GAManager>.Instance.LogClickEvent("Track Builder", "Build New Track", string.Empty, 0L, false);
		Close(false);
	}

	public void OnClick_LoadTrack()
	{
		DRAVATRO.Singleton<CircuitLoader>.Instance.LoadScriptableCircuit();
		DRAVATRO.Singleton<Gameflow>.Instance.SetState(Gameflow.GameState.CircuitEditor);
		Close(false);
	}

	public override bool OnBackButton()
	{
		OnClick_Home();
		return true;
	}

	public void OnClick_Home()
	{
		DRAVATRO.Singleton<GAManager>.Instance.LogClickEvent("Track Builder", "Home", string.Empty, 0L, false);
		CircuitEditorWindow circuitEditorWindow = DRAVATRO.Singleton<WindowManager>.Instance.GetWindow(WindowID.ID.CircuitEditorWindow) as CircuitEditorWindow;
		if (circuitEditorWindow != null)
		{
			circuitEditorWindow.Close(true);
		}
		DRAVATRO.Singleton<Gameflow>.Instance.SetState(Gameflow.GameState.MainMenu);
		LoadingWindow.m_NextWindow = WindowID.ID.MainMenuWindow;
		DRAVATRO.Singleton<WindowManager>.Instance.AddWindow(WindowID.ID.LoadingWindow, null);
		Close(false);
	}

	public void OnClick_Community()
	{
		DRAVATRO.Singleton<Gameflow>.Instance.SetState(Gameflow.GameState.CommunityCircuit);
		DRAVATRO.Singleton<WindowManager>.Instance.AddWindow(WindowID.ID.GalleryWindow, null);
		DRAVATRO.Singleton<WindowManager>.Instance.SetLayer(this, LayersID.ZOrder.UIBlocker);
		Close(false);
	}
}
