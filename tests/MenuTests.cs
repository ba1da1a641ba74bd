using System;
using System.Linq;
using System.Reflection;
using DRAVATRO;
using DRAVATRO.Audio;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

/// <summary>The menu and economy jobs as the player joins them from the start: settings, shop, codes, daily reward, challenges, help, tutorials, audio.</summary>
public class MenuTests : GameTest
{
	/// <summary>Leaves the main menu for the kart shop and comes back, so the menu starts again.</summary>
	static MainMenuWindow Revisit()
	{
		Open<MainMenuWindow>().OnClick_KartShop();
		Engine.Advance(1f);
		Open<KartShopWindow>().OnClick_Home();
		Engine.Advance(1f);
		return Open<MainMenuWindow>();
	}

	/// <summary>Moves the last collection back in time (DailyRewardManager reads DateTime.Now).</summary>
	static void DailyCollectedHoursAgo(double i_Hours)
	{
		typeof(DailyRewardManager).GetField("m_LastDaily", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(DailyRewardManager.Instance, DateTime.Now.AddHours(-i_Hours));
	}

	/// <summary>Starts world 0 level 0 from the main menu; returns once the karts are on the grid.</summary>
	static void StartLevel()
	{
		Launch().OnClick_Race();
		Engine.Advance(1f);
		Open<LevelSelectorWindow>().SelectLevel(0, 0);
		Engine.Advance(1f);
		Open<LevelPreviewPopup>().OnClick_Accept();
		// The scene's asset bundle is read in real time, as the player's frames do.
		for (int i = 0; i < 600 && !(CircuitManager.Exists() && CircuitManager.Instance.PlayerKart != null); i++)
		{
			Web.WaitIdle(5000);
			Engine.Step();
		}
	}

	/// <summary>Steps until the tutorial popup shows (it fades in after its wait), or i_Seconds pass.</summary>
	static TutorialPopup WaitForTutorial(float i_Seconds)
	{
		for (int i = 0; i < i_Seconds * 30 && !(Open<TutorialPopup>() is TutorialPopup t && t.GetComponent<CanvasGroup>().alpha == 1f); i++) Engine.Step();
		return Open<TutorialPopup>();
	}

	/// <summary>Closes the level start's tutorial, waits out the countdown and holds the throttle at 80 % (full throttle wipes out in the curves) to the finish line.</summary>
	static void RaceToTheFinish()
	{
		WaitForTutorial(10f).OnClick_Back();
		for (int i = 0; i < 900 && CircuitManager.Instance.CircuitState != CircuitManager.GameState.Active; i++) Engine.Step();
		Throttle(60f);
		for (int i = 0; i < 30 * 120 && CircuitManager.Instance.CircuitState != CircuitManager.GameState.Finish; i++)
		{
			Engine.Step();
			if (i % 30 == 0 && Open<TutorialPopup>() is TutorialPopup l_Tuto && l_Tuto.GetComponent<CanvasGroup>().alpha == 1f) l_Tuto.OnClick_Back();
		}
		Assert.Equal(CircuitManager.GameState.Finish, CircuitManager.Instance.CircuitState);
		for (int i = 0; i < 30 * 30 && Open<ResultLevelPopup>() == null; i++)
		{
			Engine.Step();
			if (i % 60 == 59) Open<ItemUnlockedPopup>()?.OnClick_Ok();
		}
		Assert.NotNull(Open<ResultLevelPopup>());
	}

	/// <summary>The editor palette's panel of that piece or decor.</summary>
	static PiecePanel Palette(string i_Id) => CircuitPieceDisplay.Instance.m_PieceScroller.SelectMany(s => s.PanelList).First(p => p.Data.m_UniqueID == i_Id);

	static UnlockCodePopup EnterCode(string i_Code)
	{
		Open<MainMenuWindow>().OnClick_UnlockCode();
		Engine.Advance(1f);
		UnlockCodePopup l_Popup = Open<UnlockCodePopup>();
		l_Popup.m_InputField.text = i_Code;
		l_Popup.OnClick_Accept();
		Engine.Advance(1f);
		return l_Popup;
	}

	[Fact]
	public void TheSoundAndHudSideAreKeptAcrossARestart()
	{
		MainMenuWindow l_Menu = Launch();
		l_Menu.OnClick_Sound();
		l_Menu.OnClick_InvertedHUD();
		Assert.Equal(0f, AudioListener.volume);
		Engine.Pause(true);
		Engine.Reset();
		l_Menu = Launch();
		Assert.False(OptionsManager.Instance.AudioActive);
		Assert.Equal(0f, AudioListener.volume);
		Assert.Same(l_Menu.m_IcoSound_Inactive, l_Menu.m_IcoSound.sprite);
		Assert.True(l_Menu.m_ChangeSide.toggled);
		l_Menu.OnClick_Sound();
		Assert.Equal(1f, AudioListener.volume);
	}

	[Fact]
	public void ThePrivacyLinkOpensAndTheBackKeyAsksThenQuits()
	{
		Launch().OnClick_PrivacyPolicy();
		Assert.StartsWith("https://", Engine.OpenedURL);
		PressBack();
		ConfirmationPopup l_Confirm = Open<ConfirmationPopup>();
		Assert.Equal("Quit game", l_Confirm.m_TitleLabel.text);
		Assert.False(Engine.QuitRequested);
		l_Confirm.OnClick_Accept();
		Engine.Advance(1f);
		Assert.True(Engine.QuitRequested);
	}

	[Fact]
	public void AKartIsBoughtWithCoinsAndEquippedForTheRace()
	{
		Launch().OnClick_KartShop();
		Engine.Advance(1f);
		KartShopWindow l_Shop = Open<KartShopWindow>();
		Assert.Equal("Kart01", l_Shop.SelectedPanel.Data.m_UniqueID);
		l_Shop.OnClick_Next();
		Assert.Equal("Kart02", l_Shop.SelectedPanel.Data.m_UniqueID);
		Assert.True(l_Shop.m_BtnBuy.activeSelf);
		Assert.Equal("750", l_Shop.m_PriceLabel.text);
		l_Shop.OnClick_Buy();
		Assert.Equal(2000 - 750, ProgressionManager.Instance.Coins);
		Assert.Equal("1250", l_Shop.GetComponentInChildren<CoinsDisplay>().m_CoinsLabel.text);
		Assert.True(ProgressionManager.Instance.IsKartUnlocked("Kart02"));
		Assert.True(l_Shop.m_BtnSelect.activeSelf);
		l_Shop.OnClick_Equip();
		Engine.Advance(2f);
		Assert.Equal("Kart02", ProgressionManager.Instance.CurrentKart);
		Assert.Null(Open<KartShopWindow>());
		Assert.NotNull(Open<LevelSelectorWindow>());
	}

	[Fact]
	public void BuyingWithoutEnoughCoinsKeepsTheKartLocked()
	{
		Launch().OnClick_KartShop();
		Engine.Advance(1f);
		KartShopWindow l_Shop = Open<KartShopWindow>();
		ProgressionManager.Instance.Coins = 700;
		l_Shop.OnClick_Next();
		l_Shop.OnClick_Buy();
		Assert.Equal(700, ProgressionManager.Instance.Coins);
		Assert.False(ProgressionManager.Instance.IsKartUnlocked("Kart02"));
		Assert.True(l_Shop.m_BtnBuy.activeSelf);
	}

	/// <summary>The shop lists karts by unlock state and shows each its way: the free one owned and equipped, a code kart sold for coins too, a level kart with no way to get it here.</summary>
	[Fact]
	public void TheShopShowsEachUnlockStateItsWay()
	{
		Launch().OnClick_KartShop();
		Engine.Advance(1f);
		KartShopWindow l_Shop = Open<KartShopWindow>();
		KartPanel[] l_Panels = l_Shop.GetComponentsInChildren<KartPanel>();
		Assert.Equal(new[] { UnlockState.FromStart, UnlockState.ByCoins, UnlockState.ByCode, UnlockState.ByDaily, UnlockState.ByLevel }, l_Panels.Select(p => p.Data.m_UnlockState));
		Assert.True(l_Panels[0].m_Equip.activeSelf && l_Panels[0].m_Available.activeSelf);
		Assert.False(l_Shop.m_BtnSelect.activeSelf || l_Shop.m_BtnBuy.activeSelf || l_Shop.m_BtnDaily.activeSelf);
		l_Panels[2].OnClick_Panel();
		Assert.Same(l_Panels[2], l_Shop.SelectedPanel);
		Assert.True(l_Shop.m_BtnBuy.activeSelf);
		Assert.Equal("1250", l_Shop.m_PriceLabel.text);
		l_Panels[4].OnClick_Panel();
		Assert.True(l_Panels[4].m_Lock.activeSelf);
		Assert.False(l_Shop.m_BtnSelect.activeSelf || l_Shop.m_BtnBuy.activeSelf || l_Shop.m_BtnDaily.activeSelf || l_Shop.m_BtnEnterCode.activeSelf || l_Shop.m_BtnNext.activeSelf);
	}

	/// <summary>In the track builder a locked piece opens the popup of its unlock state (level, daily, coins for a code piece too); the coin popup spends nothing when short, else sells a piece or a decor into its own list.</summary>
	[Fact]
	public void TheEditorsLockedPiecesOpenTheirStatesPopupAndTheCoinPopupSellsThem()
	{
		OpenEditor(ThemeType.Carnival);
		Palette("Peril_Pendulum").OnClick_Panel();
		Engine.Advance(1f);
		ItemLockWithLevelPopup l_Level = Open<ItemLockWithLevelPopup>();
		Assert.Equal(("Under the Bed", "3"), (l_Level.m_LevelName.text, l_Level.m_LevelNumber.text));
		l_Level.OnClick_Close();
		Engine.Advance(1f);
		Palette("Peril_AirBlower").OnClick_Panel();
		Engine.Advance(1f);
		Open<ItemLockWithDailyPopup>().OnClick_Close();
		Engine.Advance(1f);
		Palette("Peril_PoliceCar").OnClick_Panel();
		Engine.Advance(1f);
		ItemLockWithCoinPopup l_Popup = Open<ItemLockWithCoinPopup>();
		Assert.Equal("100", l_Popup.m_ItemCostText.text);
		ProgressionManager.Instance.Coins = 80;
		l_Popup.OnClick_Buy();
		Engine.Advance(2f);
		Assert.Equal(80, ProgressionManager.Instance.Coins);
		Assert.False(ProgressionManager.Instance.IsCircuitPieceUnlocked("Peril_PoliceCar"));
		ProgressionManager.Instance.Coins = 1000;
		l_Popup.OnClick_Buy();
		Assert.Equal(900, ProgressionManager.Instance.Coins);
		Assert.True(ProgressionManager.Instance.IsCircuitPieceUnlocked("Peril_PoliceCar"));
		Assert.False(Palette("Peril_PoliceCar").m_LockIcon.activeSelf);
		Engine.Advance(2f);
		Assert.Null(Open<ItemLockWithCoinPopup>());
		Palette("Decor_Tent").OnClick_Panel();
		Engine.Advance(1f);
		Open<ItemLockWithCoinPopup>().OnClick_Buy();
		Assert.Equal(700, ProgressionManager.Instance.Coins);
		Assert.True(ProgressionManager.Instance.IsDecorPieceUnlocked("Decor_Tent"));
		Assert.False(ProgressionManager.Instance.IsCircuitPieceUnlocked("Decor_Tent"));
		Assert.False(Palette("Decor_Tent").m_LockIcon.activeSelf);
	}

	[Fact]
	public void TheShopsCodeAndDailyButtonsOpenTheirPopups()
	{
		Launch().OnClick_KartShop();
		Engine.Advance(1f);
		KartShopWindow l_Shop = Open<KartShopWindow>();
		while (l_Shop.SelectedPanel.Data.m_UnlockState != UnlockState.ByDaily) l_Shop.OnClick_Next();
		Assert.True(l_Shop.m_BtnDaily.activeSelf);
		Assert.False(l_Shop.m_BtnBuy.activeSelf);
		l_Shop.OnClick_DailyReward();
		Engine.Advance(1f);
		Assert.Equal("Daily reward", Open<MessagePopup>().m_TitleLabel.text);
		Open<MessagePopup>().OnClick_Resume();
		Engine.Advance(1f);
		l_Shop.OnClick_EnterCode();
		Engine.Advance(1f);
		Assert.NotNull(Open<UnlockCodePopup>());
	}

	[Fact]
	public void KartAndPieceCodesUnlockAndShowThePopup()
	{
		Launch();
		EnterCode("turbo");
		ItemUnlockedPopup l_Unlocked = Open<ItemUnlockedPopup>();
		Assert.Equal("Turbo Tiger", l_Unlocked.m_LabelItemName.text);
		Assert.True(ProgressionManager.Instance.IsKartUnlocked("Kart04"));
		l_Unlocked.OnClick_Ok();
		Engine.Advance(1f);
		Assert.Null(Open<ItemUnlockedPopup>());
		EnterCode("SIREN");
		Assert.Equal("New piece!", Open<ItemUnlockedPopup>().m_LabelItemName.text);
		Assert.True(ProgressionManager.Instance.IsCircuitPieceUnlocked("Peril_PoliceCar"));
	}

	[Fact]
	public void UnknownAndClaimedCodesShowTheirMessages()
	{
		Launch();
		EnterCode("NOPE");
		Assert.Equal("Invalid code", Open<MessagePopup>().m_TitleLabel.text);
		Assert.Null(Open<ItemUnlockedPopup>());
		Open<MessagePopup>().OnClick_Resume();
		Engine.Advance(1f);
		EnterCode("TURBO");
		Open<ItemUnlockedPopup>().OnClick_Ok();
		Engine.Advance(1f);
		EnterCode("TURBO");
		Assert.Equal("Code already used", Open<MessagePopup>().m_TitleLabel.text);
		Assert.Null(Open<ItemUnlockedPopup>());
	}

	[Fact]
	public void TheDailyRewardPaysCoinsAKartADecorAndAPieceDayByDay()
	{
		Launch();
		Assert.Null(Open<DailyRewardWindow>());
		int l_Coins = ProgressionManager.Instance.Coins;
		for (int l_Day = 0; l_Day < 5; l_Day++)
		{
			Revisit();
			Open<DailyRewardWindow>().OnClick_Collect();
			Engine.Advance(3f);
			Assert.Null(Open<DailyRewardWindow>());
			DailyCollectedHoursAgo(25);
		}
		Assert.Equal(l_Coins + 50 + 100, ProgressionManager.Instance.Coins);
		Assert.True(ProgressionManager.Instance.IsKartUnlocked("Kart03"));
		Assert.True(ProgressionManager.Instance.IsDecorPieceUnlocked("Decor_Lamp"));
		Assert.True(ProgressionManager.Instance.IsCircuitPieceUnlocked("Peril_AirBlower"));
		Assert.Equal(5, DailyRewardManager.Instance.DailyCollected);
	}

	[Fact]
	public void TheDailyRewardDoesNotReturnBefore24Hours()
	{
		Launch();
		Revisit();
		Open<DailyRewardWindow>().OnClick_Collect();
		Engine.Advance(3f);
		Revisit();
		Assert.Null(Open<DailyRewardWindow>());
		DailyCollectedHoursAgo(23.5);
		Revisit();
		Assert.Null(Open<DailyRewardWindow>());
		DailyCollectedHoursAgo(24.5);
		Revisit();
		Assert.NotNull(Open<DailyRewardWindow>());
	}

	/// <summary>Missed days keep the daily streak; after the fifth day the cycle wraps to the first day of the next week, the default week while the next release is off (its days not counted).</summary>
	[Fact]
	public void MissedDaysKeepTheDailyStreakAndTheFifthDayWrapsToTheNextWeek()
	{
		Launch();
		Revisit();
		Open<DailyRewardWindow>().OnClick_Collect();
		Engine.Advance(3f);
		DailyCollectedHoursAgo(72);
		Revisit();
		Assert.Equal("+100", Open<DailyRewardWindow>().m_DailyRewardElements[1].m_CurrentLabelCoins.text);
		int l_Coins = ProgressionManager.Instance.Coins;
		Open<DailyRewardWindow>().OnClick_Collect();
		Engine.Advance(3f);
		Assert.Equal(l_Coins + 100, ProgressionManager.Instance.Coins);
		// Days three to five, as the window collects them.
		for (int i = 0; i < 3; i++) DailyRewardManager.Instance.CollectDaily();
		DailyCollectedHoursAgo(25);
		Revisit();
		Assert.Equal("+25", Open<DailyRewardWindow>().m_DailyRewardElements[0].m_CurrentLabelCoins.text);
		Open<DailyRewardWindow>().OnClick_Collect();
		Engine.Advance(3f);
		Assert.Equal(l_Coins + 100 + 25, ProgressionManager.Instance.Coins);
		Assert.Equal((5, 1), (DailyRewardManager.Instance.DailyCollected, DailyRewardManager.Instance.GetDay()));
	}

	/// <summary>Driving counts its distance in metres towards a distance challenge once it is the active one, and nothing before the race runs; passing the goal makes it collectable.</summary>
	[Fact]
	public void DrivingProgressesTheDistanceChallenge()
	{
		StartLevel();
		ChallengesManager l_Challenges = ChallengesManager.Instance;
		// As EndRacePopup reports a race, then two first places, each collected as the menu does.
		l_Challenges.ProgressChallenge(ChallengesManager.ChallengesType.CompleteRaces, 1f);
		l_Challenges.CollectedCompleteChallenge();
		l_Challenges.ProgressChallenge(ChallengesManager.ChallengesType.CompleteRaceFirst, 2f);
		l_Challenges.CollectedCompleteChallenge();
		ChallengesManager.Challenges l_Distance = l_Challenges.ActiveChallenge();
		Assert.Equal(ChallengesManager.ChallengesType.TravelDistance, l_Distance.m_Type);
		WaitForTutorial(10f).OnClick_Back();
		for (int i = 0; i < 900 && CircuitManager.Instance.CircuitState != CircuitManager.GameState.Active; i++) Engine.Step();
		Assert.Equal(0f, l_Distance.ProgressCount);
		Throttle(60f);
		Transform l_Kart = CircuitManager.Instance.PlayerKart.transform;
		float l_Path = 0f;
		for (int i = 0; i < 90; i++)
		{
			Vector3 l_From = l_Kart.position;
			Engine.Step();
			l_Path += Vector3.Distance(l_From, l_Kart.position);
		}
		// A hundred units to the metre, measured along the track while the kart's lane runs beside it.
		Assert.InRange(l_Distance.ProgressCount, l_Path / 100f * 0.8f, l_Path / 100f * 1.2f);
		// A frame's distance that passes the goal by half a metre completes it, ready for the menu to collect.
		l_Challenges.ProgressChallenge(ChallengesManager.ChallengesType.TravelDistance, l_Distance.m_AmountToAchieve - l_Distance.ProgressCount + 0.5f);
		Assert.True(l_Challenges.ChallengesToCollect());
	}

	/// <summary>A race completes the first challenge; leaving it pays the challenge's coins, once.</summary>
	[Fact]
	public void ARaceProgressesTheChallengeAndTheMenuCollectsItsCoinsOnce()
	{
		StartLevel();
		ChallengesManager.Challenges l_Active = ChallengesManager.Instance.ActiveChallenge();
		Assert.Equal(ChallengesManager.ChallengesType.CompleteRaces, l_Active.m_Type);
		RaceToTheFinish();
		Assert.True(l_Active.ProgressPercent >= 1f);
		Assert.True(ChallengesManager.Instance.ChallengesToCollect());
		int l_Coins = ProgressionManager.Instance.Coins;
		Open<ResultLevelPopup>().OnClick_Quit();
		for (int i = 0; i < 600 && Open<LevelSelectorWindow>() == null; i++) Engine.Step();
		Engine.Advance(1f);
		Assert.True(l_Active.OnceCompleted);
		Assert.True(ProgressionManager.Instance.Coins >= l_Coins + l_Active.m_CoinReward);
		Assert.Equal(ChallengesManager.ChallengesType.CompleteRaceFirst, ChallengesManager.Instance.ActiveChallenge().m_Type);
		// Its coins are paid once: more progress on it, then the menu, pays nothing.
		l_Coins = ProgressionManager.Instance.Coins;
		ChallengesManager.Instance.ProgressChallenge(l_Active.m_Type, 1f);
		Open<LevelSelectorWindow>().OnClick_Home();
		Engine.Advance(1f);
		Assert.Equal(l_Coins, ProgressionManager.Instance.Coins);
	}

	[Fact]
	public void TheTrophyCaseShowsEachChallengeAndItsInfo()
	{
		StartLevel();
		// As EndRacePopup reports the end of a race: the first challenge done, then half of the second.
		ChallengesManager.Instance.ProgressChallenge(ChallengesManager.ChallengesType.CompleteRaces, 1f);
		ChallengesManager.Instance.CollectedCompleteChallenge();
		ChallengesManager.Instance.ProgressChallenge(ChallengesManager.ChallengesType.CompleteRaceFirst, 1f);
		WindowManager.Instance.AddWindow(WindowID.ID.TrophyCaseWindow);
		Engine.Advance(1f);
		TrophyPanel[] l_Panels = Open<TrophyCaseWindow>().GetComponentsInChildren<TrophyPanel>();
		Assert.Equal(ChallengesManager.Instance.GetChallengesTotal(), l_Panels.Length);
		Assert.True(l_Panels[0].m_CompleteFX.activeSelf);
		Assert.False(l_Panels[1].m_CompleteFX.activeSelf);
		l_Panels[0].OnClick();
		Engine.Advance(1f);
		ChallengeInfoPopup l_Info = Open<ChallengeInfoPopup>();
		Assert.Equal("100%", l_Info.m_ChallengePercent.text);
		Assert.True(l_Info.m_Completed.gameObject.activeSelf);
		l_Info.OnClick_Close();
		Engine.Advance(1f);
		l_Panels[1].OnClick();
		Engine.Advance(1f);
		l_Info = Open<ChallengeInfoPopup>();
		Assert.Equal("50%", l_Info.m_ChallengePercent.text);
		Assert.Equal(l_Panels[1].m_NameLabel.text, l_Info.m_LabelTitle.text);
		l_Info.OnClick_Close();
		Engine.Advance(1f);
		l_Panels[2].OnClick();
		Engine.Advance(1f);
		Assert.False(Open<ChallengeInfoPopup>().m_ProgressContainer.activeSelf);
	}

	[Fact]
	public void TheHelpPagesTurnFromTheMenu()
	{
		Launch().OnClick_Help();
		Engine.Advance(1f);
		HelpPopup l_Help = Open<HelpPopup>();
		HelpPanel[] l_Pages = l_Help.GetComponentsInChildren<HelpPanel>();
		Assert.Equal(l_Help.m_Data.m_Helps.Count(h => ProgressionManager.Instance.IsReleaseEnabled(h.m_Release)), l_Pages.Length);
		Assert.Equal("Controls", l_Pages[0].m_LabelTitle.text);
		Assert.Equal(0, l_Help.m_ScrollRectHelper.CurrentPanel);
		l_Help.OnClick_Next();
		l_Help.OnClick_Next();
		l_Help.OnClick_Previous();
		Assert.Equal(1, l_Help.m_ScrollRectHelper.CurrentPanel);
		l_Help.OnClick_Back();
		Engine.Advance(1f);
		Assert.Null(Open<HelpPopup>());
	}

	[Fact]
	public void TheMenuPlaysItsMusicAndAmbience()
	{
		MainMenuWindow l_Menu = Launch();
		AudioManager l_Audio = AudioManager.Instance;
		Assert.True(l_Audio.m_MenuAudioHandler.IsPlaying(AudioID_Global.mus_title_menu_onboot));
		Assert.True(l_Audio.m_GeneralAudioHandler.IsPlaying(AudioID_Global.amb_garage));
		l_Menu.OnClick_TrackBuilder();
		Engine.Advance(1f);
		Assert.True(l_Audio.m_CustomAudioHandler.IsPlaying(AudioID_Global.mus_levelbuilder_loop));
	}

	[Fact]
	public void TheLevelStartAndTheFirstWipeOutShowTheirTutorialsOnce()
	{
		StartLevel();
		TutorialPopup l_Tuto = WaitForTutorial(10f);
		Assert.Equal("Controls", l_Tuto.m_LabelTitle.text);
		Assert.True(CircuitManager.Instance.isGamePaused);
		l_Tuto.OnClick_Back();
		for (int i = 0; i < 900 && CircuitManager.Instance.CircuitState != CircuitManager.GameState.Active; i++) Engine.Step();
		Assert.False(CircuitManager.Instance.isGamePaused);
		// As Kart reports a wipe-out.
		TutorialManager.Instance.WipeOut();
		Assert.Equal("Wipe out", WaitForTutorial(3f).m_LabelTitle.text);
		Open<TutorialPopup>().OnClick_Back();
		Engine.Advance(5f);
		TutorialManager.Instance.WipeOut();
		Engine.Advance(2f);
		Assert.Null(Open<TutorialPopup>());
	}

	[Fact]
	public void TheEditorShowsItsTutorial()
	{
		OpenEditor(ThemeType.UnderTheBed);
		Assert.Equal("Track builder", WaitForTutorial(5f).m_LabelTitle.text);
	}

	[Fact]
	public void ThePauseOpensTheHelpPages()
	{
		StartLevel();
		WaitForTutorial(10f).OnClick_Back();
		for (int i = 0; i < 900 && CircuitManager.Instance.CircuitState != CircuitManager.GameState.Active; i++) Engine.Step();
		Engine.Focus(false);	// the home key during a race opens the pause
		Engine.Advance(1f);
		Open<PausePopup>().OnClick_Help();
		Engine.Advance(1f);
		Assert.Equal(BaseWindow.WindowState.Idle, Open<HelpPopup>().CurrentState);
	}

	[Fact]
	public void ARacePlaysItsWorldsMusicAndAmbience()
	{
		StartLevel();
		AudioManager l_Audio = AudioManager.Instance;
		Assert.True(l_Audio.m_GeneralAudioHandler.IsPlaying(AudioID_Global.amb_world_01));
		Assert.False(l_Audio.m_GeneralAudioHandler.IsPlaying(AudioID_Global.amb_garage));
		Assert.False(l_Audio.m_MenuAudioHandler.IsPlaying(AudioID_Global.mus_title_menu_onboot));
		WaitForTutorial(10f).OnClick_Back();
		for (int i = 0; i < 900 && CircuitManager.Instance.CircuitState != CircuitManager.GameState.Active; i++) Engine.Step();
		Assert.True(l_Audio.m_RaceAudioHandler.IsPlaying(AudioID_Global.mus_race_underthebed));
	}
}
