/*
 * End-of-race popup that shows the win or lose panel, labels each result star and handles the coin
 * reward and the way out. SetInfo, run from Start, adds the coin value of each star won this race
 * to both the displayed total and a pending count of coins not yet credited. OnStarCoinGain
 * credits one won star's coins to the player and lowers the pending count. Each exit button acts
 * once, credits whatever is still pending, and sets the loading window's next scene, state and
 * window before adding it.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

using DRAVATRO;
using DRAVATRO.Audio;
using DRAVATRO.UI;

public class ResultLevelPopup : BaseWindow 
{
	/// <summary>
	/// Per-star UI slot. The list index also selects the coin value in the world's star value
	/// table, so the list order must match that table.
	/// </summary>
	[System.Serializable]
	public class Star
	{
		public Image 		m_Star;
		public GameObject 	m_StarFX;
		public TextMeshProUGUI	m_StarCoinFX;
		public ResultStarType m_StarType;
		public TextMeshProUGUI		m_StarLabel;
		public FXDirectionControl 	m_CoinFXControl;

		[HideInInspector]
		public bool			m_Won = false;
	}

	[Header("Result Level Popup")]
	public TextMeshProUGUI		m_TitleLabel;
	public TextMeshProUGUI 		m_TryAgainLabel;
	public GameObject			m_WinObj;
	public GameObject			m_LoseObj;
	// animation
	public GameObject 			m_NextButtonGlow;
	public TextMeshProUGUI		m_TotalCoinsEarned;
	public Transform			m_CoinTransform;

	[Header("Stars")]
	public Sprite				m_EmptyStar;
	public Sprite				m_FullStar;
	public List<Star>			m_StarList;

	[Header("Challenge")]
	public RectTransform		m_ChallengePosition;
	ChallengePanel				m_ChallengePanels;
	/// <summary>
	/// Counts won stars as they appear, to pick the first, second or third star sound.
	/// </summary>
	int							m_StarCounter = 0;

	int							m_TotalCoins = 0;
	/// <summary>
	/// Coins shown in the total but not yet credited to the player; lowered as each star pays out,
	/// and any remainder is credited on exit.
	/// </summary>
	int							m_CoinEarnedNotShown = 0;
	/// <summary>
	/// Set by the first exit button, so a second click cannot credit coins or queue a load again.
	/// </summary>
	bool						m_Click = false;

	void Start () 
	{
		m_IsPopup = true;
		SetInfo();

		// challenge
		GameObject ChallengePanel = (GameObject)Instantiate(ChallengesManager.Instance.m_ChallengePanel);
		// Created from the challenges manager's prefab and parented under the challenge anchor.
		m_ChallengePanels = ChallengePanel.GetComponent<ChallengePanel>();
		m_ChallengePanels.InitPanels(true);
		m_ChallengePanels.SetCoinTarget(m_CoinTransform);
		ChallengePanel.transform.SetParent((Transform)m_ChallengePosition);
		// SetParent keeps world scale by default, so local scale is reset to one after
		// reparenting.
		ChallengePanel.transform.localScale = Vector3.one;

		// Result screen audio snapshot; OnDestroy removes it.
		AudioManager.Instance.SetSnapshot(AudioManager.Instance.m_ResultPauseScreen, 2f);
	}

	void OnDestroy()
	{
		// Exists is checked because the audio manager may already be gone when the popup is
		// destroyed.
		if(AudioManager.Exists()) AudioManager.Instance.RemoveSnapshot(1f);
	}

	void SetInfo() 
	{
		string world = LocalizationManager.Instance.GetString(ProgressionManager.Instance.m_ProgressionData.GetWorldName(ProgressionManager.m_SelectedWorld));
		// The selected level is zero-based, so level 0 is shown as 1.
		string level = (ProgressionManager.m_SelectedLevel+1).ToString();

		m_TitleLabel.text = world + string.Format(LocalizationManager.Instance.GetString(LocID.id_WorldName_Number), level);

		m_LoseObj.SetActive(CircuitManager.Instance.Lost);
		m_WinObj.SetActive(!CircuitManager.Instance.Lost);

		if(!CircuitManager.Instance.Lost)
		{
			for(int i=0; i<m_StarList.Count;i++)
			{
				switch(m_StarList[i].m_StarType)
				{
					case ResultStarType.BeatCreatorTime:
						m_StarList[i].m_StarLabel.text = TimeFormat.TimeString(CircuitLoader.Instance.m_CurrentCircuitData.m_TimeCompletion);
						break;
					case ResultStarType.First:
						m_StarList[i].m_StarLabel.text = LocalizationManager.Instance.GetString((LocID.id_LevelPreviewPopup_First));
						break;
					case ResultStarType.Flawless:
						m_StarList[i].m_StarLabel.text = LocalizationManager.Instance.GetString((LocID.id_LevelPreviewPopup_Flawless));
						break;
				}

				// The sprite shows stars won in earlier races; whether this race pays coins is
				// decided separately by IsWinStar below.
				if(ProgressionManager.Instance.IsStarAlreadyWon(m_StarList[i].m_StarType)) m_StarList[i].m_Star.sprite = m_FullStar;
				else m_StarList[i].m_Star.sprite = m_EmptyStar;

				if(ProgressionManager.Instance.IsWinStar(m_StarList[i].m_StarType))
				{
					m_StarList[i].m_Won = true;
					// Value is read at the same index i. E.g. values 10, 20 and 30 with stars 0
					// and 2 won give a total of 40 and pending coins of 40.
					int StarValue = ProgressionManager.Instance.m_ProgressionData.m_WorldDatas[ProgressionManager.m_SelectedWorld].m_StarValue[i];
					m_TotalCoins += StarValue;
					m_CoinEarnedNotShown += StarValue;
					m_StarList[i].m_StarCoinFX.text = "+ " + StarValue;
					m_StarList[i].m_StarFX.SetActive(true);

					// animation
					m_StarList[i].m_CoinFXControl.SetTarget(m_StarList[i].m_CoinFXControl.m_Target);
					m_StarList[i].m_CoinFXControl.SetNumberOfCoins(StarValue);
				}
				else m_StarList[i].m_Won = false;
			}
		}
		else
		{
			for(int i=0; i<m_StarList.Count;i++)
				m_StarList[i].m_Won = false;
			m_TryAgainLabel.text = LocalizationManager.Instance.GetString(LocID.id_ResultLevelPopup_TryAgain);
		}

		// The total label stays empty when nothing was earned, which includes every lost race.
		m_TotalCoinsEarned.text = m_TotalCoins!=0? "+" + m_TotalCoins : string.Empty;
	}

	void OnStarAppears(int i_Star)
	{
		if(m_StarList[i_Star].m_Won)
		{
			m_StarCounter++;
			AudioManager.Instance.m_RaceAudioHandler.Play(GetResultStarEarnedSound(m_StarCounter), (Transform)null);
		}
	}

	void OnStarCoinGain(int i_Star)
	{
		if(m_StarList[i_Star].m_Won)
		{
			// Uses the same lookup as SetInfo, so pending drops by exactly what was added. E.g.
			// pending 40 minus 10 leaves 30 for AddMissingCoin.
			int StarValue = ProgressionManager.Instance.m_ProgressionData.m_WorldDatas[ProgressionManager.m_SelectedWorld].m_StarValue[i_Star];
			ProgressionManager.Instance.Coins += StarValue;
			m_CoinEarnedNotShown -= StarValue;
		}
	}

	void OnStartChallengeAnim()
	{
		m_ChallengePanels.StartChallengeAnimation();
	}


    /// <summary>
    /// Any count other than one to three falls back to the first sound.
    /// </summary>
    AudioID_Global GetResultStarEarnedSound(int starEarned)
	{
		switch (starEarned)
		{
			case 1:
				return AudioID_Global.ui_result_star_earned_01;
			case 2:
				return AudioID_Global.ui_result_star_earned_02;
			case 3:
				return AudioID_Global.ui_result_star_earned_03;
		}

		return AudioID_Global.ui_result_star_earned_01;
	}

	/// <summary>
	/// Back acts as quit and reports the press as handled.
	/// </summary>
	public override bool OnBackButton()
	{
		OnClick_Quit();
		return true;
	}

	/// <summary>
	/// Credits coins still pending. Each exit handler calls it once, behind the m_Click guard.
	/// </summary>
	public void AddMissingCoin()
	{
		ProgressionManager.Instance.Coins += m_CoinEarnedNotShown;
	}

	public void OnClick_Quit()
	{	
		if(!m_Click)
		{
			m_Click = true;
            Close(true);
            AddMissingCoin();
            WindowManager.Instance.RemoveWindow(WindowID.ID.HUDWindow);
			LoadingWindow.m_NextScene = SceneID.ID.Navigation;
			LoadingWindow.m_NextWindow = WindowID.ID.LevelSelectorWindow;
			LoadingWindow.m_NextState = Gameflow.GameState.LevelSelector;

			HUDWindow Window = WindowManager.Instance.GetWindow(WindowID.ID.HUDWindow) as HUDWindow;
			if(Window!=null) Window.Close(true);
            WindowManager.Instance.AddWindow(WindowID.ID.LoadingWindow);
		}
	}

	public void OnClick_Restart()
	{	
		if(!m_Click)
		{
			m_Click = true;
            Close(true);
            AddMissingCoin();
			HUDWindow Window = WindowManager.Instance.GetWindow(WindowID.ID.HUDWindow) as HUDWindow;
			if(Window!=null) Window.Close(true);
			LoadingWindow.m_NextScene = SceneID.ID.Navigation;
			LoadingWindow.m_NextState = Gameflow.GameState.Restart;
			LoadingWindow.m_NextWindow = WindowID.ID.LevelSelectorWindow;
            WindowManager.Instance.AddWindow(WindowID.ID.LoadingWindow);
		}
	}

	public void OnClick_Next()
	{
		if(!m_Click)
		{
			m_Click = true;
            Close(true);
            AddMissingCoin();
			HUDWindow Window = WindowManager.Instance.GetWindow(WindowID.ID.HUDWindow) as HUDWindow;
			if(Window!=null) Window.Close(true);

			// Within a world, the next level is selected and the game restarts. After the world's
			// last level, the world index moves on and the level selector opens instead.
			if(!ProgressionManager.Instance.IsWorldLastLevel())
			{
				ProgressionManager.m_SelectedLevel++;
				LoadingWindow.m_NextScene = SceneID.ID.Navigation;
				LoadingWindow.m_NextState = Gameflow.GameState.Restart;
				LoadingWindow.m_NextWindow = WindowID.ID.LevelSelectorWindow;
                WindowManager.Instance.AddWindow(WindowID.ID.LoadingWindow);
			}
			else
			{
				ProgressionManager.m_SelectedWorld++;
				LoadingWindow.m_NextScene = SceneID.ID.Navigation;
				LoadingWindow.m_NextState = Gameflow.GameState.LevelSelector;
				LoadingWindow.m_NextWindow = WindowID.ID.LevelSelectorWindow;
                WindowManager.Instance.AddWindow(WindowID.ID.LoadingWindow);
            }
		}
	}

	/// <summary>
	/// Like the other exits, but the loading window leads to the kart shop state and window.
	/// </summary>
	public void OnClick_Shop()
	{
		if(!m_Click)
		{
			m_Click = true;
            Close(true);
            AddMissingCoin();
			HUDWindow Window = WindowManager.Instance.GetWindow(WindowID.ID.HUDWindow) as HUDWindow;
			if(Window!=null) Window.Close(true);
			LoadingWindow.m_NextScene = SceneID.ID.Navigation;
			LoadingWindow.m_NextState = Gameflow.GameState.KartShop;
			LoadingWindow.m_NextWindow = WindowID.ID.KartShopWindow;
            WindowManager.Instance.AddWindow(WindowID.ID.LoadingWindow);
		}
	}
}
