/*
 * Pre-race popup for the selected campaign level, showing the level title, the stars earned, a
 * challenge panel and boosters that can be toggled before racing. Boosters are switched in
 * BoosterManager as they are clicked, but their coin cost only builds up in m_BoosterCost and is
 * deducted on Accept. LoadPopup stores a callback that Start passes the new instance to, so the
 * caller can assign m_Callback_Accept or m_Callback_Cancel. The chosen button copies one of them
 * into m_CallbackEnd, which OnDestroy invokes.
 */
using DRAVATRO;
using DRAVATRO.Attribute;
using DRAVATRO.Audio;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Inspector-configured UI for one booster button: its type, its cost label, its active-state
/// objects and a label that animates while the booster is on.
/// </summary>
[Serializable]
public class BoosterContainer
{
	public BoosterType				m_Type;
	public TextMeshProUGUI			m_CostLabel				= null;
	public GameObject				m_ActifGO				= null;
	public GameObject				m_FxActive				= null;

	[Header("Label")]
	public TextMeshProUGUI			m_Label					= null;
	[Enum(typeof(LocID), true, "")]
	public string					m_LabelID;
	public Animator					m_LabelAnimator			= null;
	/// <summary>
	/// Trigger id on m_LabelAnimator that SetupPopup fires when this booster is active.
	/// </summary>
	[AnimatorParameter("m_LabelAnimator")]
	public int						m_LabelTrigger			= 0;
}

public class LevelPreviewPopup : BaseWindow
{

	public delegate void CallbackEnd();

	public delegate void LoadedCallback(LevelPreviewPopup ao_Popup);

	[Header("Level Preview Popup")]
	public List<BoosterContainer>	m_BoosterContainers		= null;
	public TextMeshProUGUI			m_LabelTitle			= null;
	public TextMeshProUGUI			m_LabelCoins			= null;
	public TextMeshProUGUI			m_LabelBtnRace			= null;

	private static LoadedCallback	m_LoadedCallback		= null;
	/// <summary>
	/// Coins owed for boosters switched on during this popup; they are not charged until
	/// OnClick_Accept.
	/// </summary>
	private int						m_BoosterCost			= 0;
	/// <summary>
	/// Stays null unless Accept or Cancel chose a callback, so any other way of destroying the
	/// popup fires nothing.
	/// </summary>
	private CallbackEnd				m_CallbackEnd			= null;

	public CallbackEnd				m_Callback_Accept		= null;
	public CallbackEnd				m_Callback_Cancel		= null;


	[Header("Challenge")]
	public Transform				m_ChallengePosition		= null;

	[Header("Stars")]
	public Sprite					m_EmptyStar				= null;
	public Sprite					m_FullStar				= null;
	public Image					m_ImageStarTime			= null;
	public Image					m_ImageStarPosition		= null;
	public Image					m_ImageStarPerfection	= null;
	public TextMeshProUGUI			m_LabelStarTime			= null;
	public TextMeshProUGUI			m_LabelStarPosition		= null;
	public TextMeshProUGUI			m_LabelStarPerfection	= null;

	//=================================================================================

	private void Start()
	{
		string		WorldName		= Singleton<LocalizationManager>.Instance.GetString(Singleton<ProgressionManager>.Instance.m_ProgressionData.GetWorldName(ProgressionManager.m_SelectedWorld));
		// The selected level is zero-based, so level 0 is shown as "1".
		string		levelID			= (ProgressionManager.m_SelectedLevel + 1).ToString();
		m_LabelTitle.text			= WorldName + string.Format(Singleton<LocalizationManager>.Instance.GetString(LocID.id_WorldName_Number), levelID);
		m_LabelStarPosition.text	= Singleton<LocalizationManager>.Instance.GetString(LocID.id_LevelPreviewPopup_First);
		m_LabelStarPerfection.text	= Singleton<LocalizationManager>.Instance.GetString(LocID.id_LevelPreviewPopup_Flawless);
		m_LabelBtnRace.text			= Singleton<LocalizationManager>.Instance.GetString(LocID.id_LevelPreviewPopup_BtnRace);

		LevelData						world		= Singleton<ProgressionManager>.Instance.m_ProgressionData.GetLevelData(ProgressionManager.m_SelectedWorld, ProgressionManager.m_SelectedLevel);
		// Without level data, the creator-time star label shows "--:--".
		m_LabelStarTime.text						= world != null ? TimeFormat.TimeString(world.m_CircuitData.m_TimeCompletion) : "--:--";

		ProgressionManager.LevelProgression level = Singleton<ProgressionManager>.Instance.GetLevel(ProgressionManager.m_SelectedWorld, ProgressionManager.m_SelectedLevel);
		if(level != null)
		{
			m_ImageStarTime.sprite = level.m_StarBeatCreatorTime ? m_FullStar : m_EmptyStar;
			m_ImageStarPosition.sprite = level.m_StarFirst ? m_FullStar : m_EmptyStar;
			m_ImageStarPerfection.sprite = level.m_StarFlawless ? m_FullStar : m_EmptyStar;
		}
		// Runs after the title and stars are set but before the boosters are reset and drawn.
		if (m_LoadedCallback != null)
		{
			m_LoadedCallback(this);
			m_LoadedCallback = null;
		}

		// Boosters are reset before the first draw, so the popup starts with none active, matching
		// m_BoosterCost at zero.
		Singleton<BoosterManager>.Instance.ResetBooster();

		SetupPopup();

		Singleton<AudioManager>.Instance.m_GeneralAudioHandler.PlayAmbiance(ProgressionManager.m_SelectedWorld);

		//Setup Challenge
		GameObject ChallengeGo = (GameObject)Instantiate(Singleton<ChallengesManager>.Instance.m_ChallengePanel);
		ChallengePanel Challenge = ChallengeGo.GetComponent<ChallengePanel>();
		Challenge.InitPanels(false);
		// This SetParent keeps the world position, and only the scale is reset afterwards.
		ChallengeGo.transform.SetParent(m_ChallengePosition);
		ChallengeGo.transform.localScale = Vector3.one;

		//Setup BoosterLabels
		for (int i = 0; i < m_BoosterContainers.Count; ++i)
			m_BoosterContainers[i].m_Label.text = Singleton<LocalizationManager>.Instance.GetString(m_BoosterContainers[i].m_LabelID);

		Singleton<GAManager>.Instance.LogScreen("Pre-Race", true);
	}

	//=================================================================================

	private void SetupPopup(int i_Booster = -1)
	{
		//Setup Booster
		for (int i = 0; i < m_BoosterContainers.Count; ++i)
		{
			// -1 refreshes every container; any other value refreshes only that index, as happens
			// after a click.
			if (i_Booster == -1 || i == i_Booster)
			{
				int BoosterCost = Singleton<BoosterManager>.Instance.BoosterCost(m_BoosterContainers[i].m_Type);
				m_BoosterContainers[i].m_CostLabel.text = BoosterCost.ToString();

				if (Singleton<BoosterManager>.Instance.HasBoosterActivate(m_BoosterContainers[i].m_Type))
				{
					m_BoosterContainers[i].m_ActifGO.SetActive(true);
					m_BoosterContainers[i].m_FxActive.SetActive(true);
					// The trigger fires on every refresh that finds the booster active.
					m_BoosterContainers[i].m_LabelAnimator.SetTrigger(m_BoosterContainers[i].m_LabelTrigger);
				}
				else
				{
					m_BoosterContainers[i].m_ActifGO.SetActive(false);
					m_BoosterContainers[i].m_FxActive.SetActive(false);
				}
			}

		}
	}

	//=================================================================================

	private void OnDestroy()
	{
		if (m_CallbackEnd != null)
		{
			m_CallbackEnd();
		}
	}

	//=================================================================================

	public void OnClick_Booster(int i_Booster)
	{
		// i_Booster comes from the button and indexes m_BoosterContainers directly.
		BoosterType		m_Booster				= m_BoosterContainers[i_Booster].m_Type;

		bool			HasBoosterActivate		= Singleton<BoosterManager>.Instance.HasBoosterActivate(m_Booster);
		int				pBoosterCost			= Singleton<BoosterManager>.Instance.BoosterCost(m_Booster);

		if (!HasBoosterActivate)
		{
            Singleton<GAManager>.Instance.LogClickEvent("Pre-Game", "Buy Boost - Intent", m_BoosterContainers[i_Booster].m_Label.text, pBoosterCost, true);

			// The new cost is checked against the coins together with boosters already chosen: 100
			// coins with 30 pending and a cost of 80 gives 110, so the purchase is refused and
			// nothing changes.
			if ((pBoosterCost + m_BoosterCost) > Singleton<ProgressionManager>.Instance.Coins)
			{
				CoinsDisplay.ShowNotEnough();
				Singleton<AudioManager>.Instance.m_MenuAudioHandler.Play(AudioID_Global.ui_item_locked);
				return;
			}
            Singleton<GAManager>.Instance.LogClickEvent("Pre-Game", "Buy Boost - Purchase", m_BoosterContainers[i_Booster].m_Label.text, pBoosterCost, true);
            m_BoosterCost					+= pBoosterCost;
		}
		else
		{
			// Turning a booster off takes its cost back out of the pending total; no coins have
			// been taken yet.
			m_BoosterCost -= pBoosterCost;
		}

		// Passing the negated state toggles the booster.
		Singleton<BoosterManager>.Instance.ActivateBooster(m_Booster, !HasBoosterActivate);

		SetupPopup(i_Booster);
	}

	//=================================================================================

	/* Close */

	public void OnClick_Accept()
	{
		// Coins are actually spent only here, in one deduction covering all chosen boosters.
		Singleton<ProgressionManager>.Instance.Coins	-= m_BoosterCost;

		m_CallbackEnd = m_Callback_Accept;

		Singleton<AudioManager>.Instance.m_MenuAudioHandler.Play(AudioID_Global.ui_button_race);
        Singleton<GAManager>.Instance.LogClickEvent("Pre-Game", "Start Race", "Level Started", 0, true);
        Close();
	}

	public void OnClick_Cancel()
	{
		// Restores the garage ambiance that Start replaced; the pending cost is dropped along with
		// the popup.
		Singleton<AudioManager>.Instance.m_GeneralAudioHandler.PlayAmbiance(AudioID_Global.amb_garage);

		m_CallbackEnd = m_Callback_Cancel;

		Close();
	}

	//=================================================================================

	public static bool LoadPopup(LoadedCallback ao_Callback)
	{
		// Returns false while a load is pending or when the WindowManager is destroyed.
		if (LevelPreviewPopup.m_LoadedCallback == null && !Singleton<WindowManager>.IsDestroyed())
		{
			LevelPreviewPopup.m_LoadedCallback = ao_Callback;
			Singleton<WindowManager>.Instance.AddWindow(WindowID.ID.LevelPreviewPopup);
			return true;
		}
		return false;
	}
}
