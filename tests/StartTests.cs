using DRAVATRO;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

/// <summary>The start as the player joins it: splash, loading, main menu, and the windows its buttons open.</summary>
public class StartTests : GameTest
{
	[Fact]
	public void TheStartReachesTheMainMenu()
	{
		MainMenuWindow l_Menu = Launch();
		Assert.Equal(BaseWindow.WindowState.Idle, l_Menu.CurrentState);
		Assert.False(WindowManager.Instance.WindowOpen(WindowID.ID.SplashWindow, WindowID.ID.LoadingWindow));
		Assert.Equal("Race", l_Menu.m_RaceLabel.text);
	}

	[Fact]
	public void TheSettingsButtonShowsAndHidesTheSettings()
	{
		MainMenuWindow l_Menu = Launch();
		l_Menu.OnClick_Menu();
		Assert.True(l_Menu.m_MenuGO.activeSelf);
		l_Menu.OnClick_Menu();
		Assert.False(l_Menu.m_MenuGO.activeSelf);
	}

	[Theory]
	[InlineData("OnClick_Race", WindowID.ID.LevelSelectorWindow)]
	[InlineData("OnClick_KartShop", WindowID.ID.KartShopWindow)]
	[InlineData("OnClick_TrackBuilder", WindowID.ID.CircuitCustomWindow)]
	[InlineData("OnClick_UnlockCode", WindowID.ID.UnlockCodePopup)]
	[InlineData("OnClick_Help", WindowID.ID.HelpPopup)]
	public void AMainMenuButtonOpensItsWindow(string i_Handler, WindowID.ID i_Window)
	{
		MainMenuWindow l_Menu = Launch();
		typeof(MainMenuWindow).GetMethod(i_Handler).Invoke(l_Menu, null);
		Engine.Advance(1f);
		Assert.Equal(BaseWindow.WindowState.Idle, WindowManager.Instance.GetWindow(i_Window).CurrentState);
	}

	[Theory]
	[InlineData("OnClick_Trophy", WindowID.ID.TrophyCaseWindow)]
	[InlineData("OnClick_Community", WindowID.ID.GalleryWindow)]
	public void TheLevelSelectorOpensTrophiesAndGallery(string i_Handler, WindowID.ID i_Window)
	{
		Launch().OnClick_Race();
		Engine.Advance(1f);
		typeof(LevelSelectorWindow).GetMethod(i_Handler).Invoke(WindowManager.Instance.GetWindow(WindowID.ID.LevelSelectorWindow), null);
		Engine.Advance(1f);
		Assert.True(WindowManager.Instance.WindowOpen(i_Window));
	}

	[Fact]
	public void TheDailyRewardWaitsForTheNextVisitThenPaysItsCoins()
	{
		MainMenuWindow l_Menu = Launch();
		l_Menu.OnClick_Race();
		Engine.Advance(1f);
		((LevelSelectorWindow)WindowManager.Instance.GetWindow(WindowID.ID.LevelSelectorWindow)).OnClick_Home();
		Engine.Advance(1f);
		DailyRewardWindow l_Daily = (DailyRewardWindow)WindowManager.Instance.GetWindow(WindowID.ID.DailyRewardWindow);
		int l_Coins = ProgressionManager.Instance.Coins;
		l_Daily.OnClick_Collect();
		Engine.Advance(3f);
		Assert.Equal(l_Coins + 50, ProgressionManager.Instance.Coins);
	}
}
