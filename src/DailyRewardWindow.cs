/*
 * Shows the week's daily rewards and grants today's reward on collect. Awake reads the week, the
 * current day and today's reward once. The day indexes both the reward elements and the collected
 * effect, so the element array must not be longer than the week's reward list. OnClick_Collect is
 * reached by the button or the back button. It credits coins or unlocks items, marks the reward
 * collected, plays sounds and the effect, and closes the popup two seconds later.
 */
using DRAVATRO;
using DRAVATRO.Audio;
using TMPro;
using UnityEngine;

public class DailyRewardWindow : BaseWindow
{
	[Header("Daily Reward Window")]
	public TextMeshProUGUI m_LabelTitle;

	public TextMeshProUGUI m_LabelCollect;

	public DailyRewardElement[] m_DailyRewardElements;

	private DailyRewardManager.DailyReward m_Reward;

	private int m_CurrentReward;

	/// <summary>
	/// Set after the first collect, so further clicks or back presses in the two seconds before
	/// closing grant nothing.
	/// </summary>
	private bool m_IsCollecting;

	protected override void Awake()
	{
		base.Awake();
		m_LabelTitle.text = DRAVATRO.Singleton<LocalizationManager>.Instance.GetString(LocID.id_DailyRewardWindow_Title);
		m_LabelCollect.text = DRAVATRO.Singleton<LocalizationManager>.Instance.GetString(LocID.id_DailyRewardWindow_BtnCollect);
		DailyRewardManager.DailyWeek week = DRAVATRO.Singleton<DailyRewardManager>.Instance.GetWeek();
		m_CurrentReward = DRAVATRO.Singleton<DailyRewardManager>.Instance.GetDay();
		m_Reward = DRAVATRO.Singleton<DailyRewardManager>.Instance.GetDaily();
		for (int i = 0; i < m_DailyRewardElements.Length; i++)
		{
			m_DailyRewardElements[i].SetupElement(week.m_DailyRewards[i], i, m_CurrentReward);
		}
	}

	public void OnClick_Collect()
	{
		if (m_IsCollecting)
		{
			return;
		}
		if (m_Reward.m_RewardType == DailyRewardManager.RewardType.Coins)
		{
			DRAVATRO.Singleton<ProgressionManager>.Instance.Coins += m_Reward.m_Coins;
		}
		else
		{
			string[] itemUniqueIDs = m_Reward.m_ItemUniqueIDs;
			foreach (string i_UniqueID in itemUniqueIDs)
			{
				// An item ID that matches a kart unlocks that kart, a decor piece that piece; any other ID
				// is treated as a circuit piece.
				if (DRAVATRO.Singleton<KartManager>.Instance.m_KartData.GetKart(i_UniqueID) != null)
				{
					DRAVATRO.Singleton<ProgressionManager>.Instance.UnlockKart(i_UniqueID);
					continue;
				}
				if (DRAVATRO.Singleton<DataManager>.Instance.m_DecorPieceData.GetDecorPiece(i_UniqueID) != null)
				{
					DRAVATRO.Singleton<ProgressionManager>.Instance.UnlockDecorPiece(i_UniqueID);
					continue;
				}
				DRAVATRO.Singleton<ProgressionManager>.Instance.UnlockCircuitPiece(i_UniqueID);
				// Logged for each item that falls through to the circuit-piece unlock.
				DRAVATRO.Singleton<GAManager>.Instance.LogEvent("Milestone", "Daily Reward", "Locked Piece", 0L);
			}
		}
		DRAVATRO.Singleton<DailyRewardManager>.Instance.CollectDaily();
		// Checked after CollectDaily, so the fifth day of each week, where the day wraps to 0,
		// plays the cycle-cleared sounds.
		if (DRAVATRO.Singleton<DailyRewardManager>.Instance.GetDay() == 0)
		{
			DRAVATRO.Singleton<AudioManager>.Instance.m_MenuAudioHandler.Play(AudioID_Global.ui_dailyreward_collect_5thday, null);
			DRAVATRO.Singleton<AudioManager>.Instance.m_MenuAudioHandler.Play(AudioID_Global.ui_dailyreward_cyclecleared, null);
		}
		else
		{
			DRAVATRO.Singleton<AudioManager>.Instance.m_MenuAudioHandler.Play(AudioID_Global.ui_dailyreward_collect, null);
		}
		m_DailyRewardElements[m_CurrentReward].DisplayCollectedFX();
		m_IsCollecting = true;
		// Invoke finds the method by name, so renaming ClosePopup stops the popup from closing.
		Invoke("ClosePopup", 2f);
	}

	private void ClosePopup()
	{
		Close(false);
	}

	public override bool OnBackButton()
	{
		OnClick_Collect();
		return true;
	}
}
