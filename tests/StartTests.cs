using System.Collections.Generic;
using System.Linq;
using DRAVATRO;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

/// <summary>The start as the player joins it: splash, loading, main menu, the level selector and the window stack.</summary>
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

	/// <summary>The level selector's world name and background follow its scroll: Next, Previous, then a drag.</summary>
	[Fact]
	public void TheLevelSelectorShowsTheWorldScrolledTo()
	{
		Launch().OnClick_Race();
		Engine.Advance(1f);
		LevelSelectorWindow l_Selector = Open<LevelSelectorWindow>();
		ProgressionData l_Data = ProgressionManager.Instance.m_ProgressionData;
		l_Selector.OnClick_Next();
		Engine.Advance(2f);
		Assert.Equal(("Carnival", l_Data.GetThemeBackground(1)), (l_Selector.m_WorldNameLabel.text, l_Selector.m_Background.sprite));
		l_Selector.OnClick_Previous();
		Engine.Advance(2f);
		Assert.Equal(("Under the Bed", l_Data.GetThemeBackground(0)), (l_Selector.m_WorldNameLabel.text, l_Selector.m_Background.sprite));
		PointerHost.Drag(l_Selector.m_ScrollHelper.gameObject, Vector2.zero, new Vector2(-600f, 0f));
		Engine.Advance(2f);
		Assert.Equal(("Carnival", l_Data.GetThemeBackground(1)), (l_Selector.m_WorldNameLabel.text, l_Selector.m_Background.sprite));
	}

	/// <summary>Windows sort by layer before opening time (the menu the loading window opens stays under it); the back key goes to the topmost popup first, then to the window beneath.</summary>
	[Fact]
	public void WindowsStackByLayerAndTheBackKeyClosesTheTopmostPopupFirst()
	{
		Object.Instantiate(Resources.Load<GameObject>("ApplicationManager"));
		for (int i = 0; i < 600 && Open<MainMenuWindow>() == null; i++) Engine.Step();
		Assert.Equal(new[] { WindowID.ID.MainMenuWindow, WindowID.ID.LoadingWindow }, WindowManager.Instance.GetAllWindowIDs());
		Engine.Advance(1f);
		Open<MainMenuWindow>().OnClick_Race();
		Engine.Advance(1f);
		Open<LevelSelectorWindow>().SelectLevel(0, 0);
		Engine.Advance(1f);
		PressBack();
		Assert.Null(Open<LevelPreviewPopup>());
		Assert.Equal(BaseWindow.WindowState.Idle, Open<LevelSelectorWindow>().CurrentState);
		PressBack();
		Assert.Null(Open<LevelSelectorWindow>());
		// The menu, back, opens the daily reward over itself: back collects it and does not ask to quit.
		int l_Coins = ProgressionManager.Instance.Coins;
		PressBack();
		Engine.Advance(2f);
		Assert.Equal(l_Coins + 50, ProgressionManager.Instance.Coins);
		Assert.Null(Open<ConfirmationPopup>());
		Assert.Equal(new[] { WindowID.ID.MainMenuWindow }, WindowManager.Instance.GetAllWindowIDs());
		// Two popups of one layer opened in the same frame keep their order: each gets its own text, the second on top.
		MessagePopup.LoadPopup(p => p.SetInfoPopup("first", ""));
		MessagePopup.LoadPopup(p => p.SetInfoPopup("second", ""));
		Engine.Step();
		Assert.Equal(new[] { "first", "second" }, WindowManager.Instance.GetAllWindows().OfType<MessagePopup>().Select(p => p.m_TitleLabel.text));
	}

	/// <summary>The loading window fires the Exit of the state left before the Enter of the state reached, CurrentState reading the target while it loads; the menus' own moves fire nothing and keep the state left.</summary>
	[Fact]
	public void TheLoadingWindowMovesTheGameflowFromTheStateLeftToTheStateReached()
	{
		Object.Instantiate(Resources.Load<GameObject>("ApplicationManager"));
		Engine.Step();
		Gameflow l_Flow = Gameflow.Instance;
		List<string> l_Calls = new List<string>();
		l_Flow.RegisterCallback(Gameflow.GameState.GameStart, Gameflow.CallbackType.Exit, () => l_Calls.Add("exit " + l_Flow.CurrentState));
		l_Flow.RegisterCallback(Gameflow.GameState.MainMenu, Gameflow.CallbackType.Enter, () => l_Calls.Add("enter " + l_Flow.CurrentState));
		l_Flow.RegisterCallbackAnyState((s, t) => l_Calls.Add(t + " " + s));
		Engine.Advance(6f);
		Assert.True(WindowManager.Instance.WindowOpen(WindowID.ID.LoadingWindow));
		Assert.Equal((Gameflow.GameState.MainMenu, true), (l_Flow.CurrentState, l_Flow.IsLoading));
		Assert.Equal(new[] { "exit GameStart", "Exit GameStart" }, l_Calls);
		Engine.Advance(3f);
		Assert.Equal(new[] { "exit GameStart", "Exit GameStart", "enter MainMenu", "Enter MainMenu" }, l_Calls);
		Assert.Equal((Gameflow.GameState.GameStart, false), (l_Flow.PreviousState, l_Flow.IsLoading));
		Open<MainMenuWindow>().OnClick_Race();
		Engine.Advance(1f);
		Open<LevelSelectorWindow>().OnClick_Home();
		Engine.Advance(1f);
		Assert.Equal((Gameflow.GameState.LevelSelector, Gameflow.GameState.MainMenu), (l_Flow.PreviousState, l_Flow.CurrentState));
		Assert.Equal(4, l_Calls.Count);
	}

	/// <summary>A window's state changes at its next update, leaving the old state before entering the new: a popup is in Intro, then Idle and taking input a frame later; a second close re-enters Outro after the first Outro's exit has removed it.</summary>
	[Fact]
	public void APopupChangesStateAtItsNextUpdateAndASecondCloseReentersItsOutro()
	{
		MainMenuWindow l_Menu = Launch();
		l_Menu.OnClick_Help();
		HelpPopup l_Help = Open<HelpPopup>();
		List<bool> l_Outros = new List<bool>();
		l_Help.OnOutroEnter += () => l_Outros.Add(WindowManager.Instance.WindowOpen(WindowID.ID.HelpPopup));
		Engine.Step();
		Assert.Equal(BaseWindow.WindowState.Intro, l_Help.CurrentState);
		Assert.False(l_Help.GetComponent<CanvasGroup>().interactable);
		Engine.Step();
		Assert.Equal(BaseWindow.WindowState.Idle, l_Help.CurrentState);
		Assert.True(l_Help.GetComponent<CanvasGroup>().interactable);
		// The help's back and the menu's Race in the same frame: the menu closes the help again.
		l_Help.OnClick_Back();
		Assert.Equal(BaseWindow.WindowState.Outro, l_Help.CurrentState);
		l_Menu.OnClick_Race();
		Assert.Equal(new[] { true, false }, l_Outros);
		Engine.Advance(1f);
		Assert.Equal(new[] { WindowID.ID.LevelSelectorWindow }, WindowManager.Instance.GetAllWindowIDs());
	}
}
