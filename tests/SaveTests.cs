using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using DRAVATRO;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>The save slots across quitting and starting again, through the managers of the ApplicationManager view.</summary>
public class SaveTests : GameTest
{
	/// <summary>What the player does at launch: the ApplicationManager view, then frames until the managers have registered their slots.</summary>
	static void StartGame()
	{
		Object.Instantiate(Resources.Load<GameObject>("ApplicationManager"));
		Engine.Advance(2f);
	}

	/// <summary>The device leaves the game (pause, then quit) and the process ends.</summary>
	static void Quit()
	{
		Engine.Pause(true);
		Engine.Quit();
		Engine.Reset();
	}

	string SlotFile(string i_Id, string i_Extension) => Path.Combine(m_DataPath, "savegame", i_Id + i_Extension);

	static int LaunchCount() => (int)typeof(LifeCycleMetricManager).GetField("m_NumberOfLaunch", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(LifeCycleMetricManager.Instance);

	static GoogleAnalyticsV4 Tracker() => (GoogleAnalyticsV4)typeof(GAManager).GetField("m_GoogleAnalyticsObject", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(GAManager.Instance);

	[Fact]
	public void QuittingAndStartingAgainKeepsThePlayersState()
	{
		StartGame();
		Engine.Advance(8f);	// splash, loading, main menu
		ProgressionManager l_Progression = ProgressionManager.Instance;
		l_Progression.Coins = 1234;
		l_Progression.UnlockKart("Kart04a");
		l_Progression.CurrentKart = "Kart04a";
		l_Progression.CompleteLevel(0, 0, true, false, true);
		((MainMenuWindow)WindowManager.Instance.GetWindow(WindowID.ID.MainMenuWindow)).OnClick_InvertedHUD();
		CircuitLoader l_Loader = CircuitLoader.Instance;	// made on first use, as the custom circuits window does
		Engine.Step();
		CircuitSave l_Circuit = l_Loader.m_CustomList[2];
		l_Circuit.m_Theme = ThemeType.Night;
		l_Circuit.m_TimeCompletion = 42.5f;
		l_Circuit.m_CircuitPieceList.Add(new PieceSave { m_PieceName = "Start_Classic", m_Rotation = 90 });
		DailyRewardManager.Instance.CollectDaily();
		TutorialManager.Instance.EnterEditor();
		Quit();

		StartGame();
		l_Progression = ProgressionManager.Instance;
		Assert.Equal(1234, l_Progression.Coins);
		Assert.True(l_Progression.IsKartUnlocked("Kart04a"));
		Assert.Equal("Kart04a", l_Progression.CurrentKart);
		ProgressionManager.LevelProgression l_Level = l_Progression.GetLevel(0, 0);
		Assert.True(l_Level.m_Completed && l_Level.m_StarBeatCreatorTime && !l_Level.m_StarFirst && l_Level.m_StarFlawless);
		Assert.True(OptionsManager.Instance.InvertedHud);
		l_Loader = CircuitLoader.Instance;
		Engine.Step();
		l_Circuit = l_Loader.m_CustomList[2];
		Assert.Equal((ThemeType.Night, 42.5f, "Start_Classic", 90), (l_Circuit.m_Theme, l_Circuit.m_TimeCompletion, l_Circuit.m_CircuitPieceList[0].m_PieceName, l_Circuit.m_CircuitPieceList[0].m_Rotation));
		Assert.Equal(1, DailyRewardManager.Instance.GetDay());
		Assert.False(DailyRewardManager.Instance.DailyReady());
		TutorialManager.Instance.EnterEditor();
		Assert.Null(WindowManager.Instance.GetWindow(WindowID.ID.TutorialPopup));
	}

	[Fact]
	public void TheSoundButtonOfTheMainMenuIsRecordedAsAClick()
	{
		StartGame();
		Engine.Advance(8f);
		((MainMenuWindow)WindowManager.Instance.GetWindow(WindowID.ID.MainMenuWindow)).OnClick_Sound();
		Dictionary<string, string> l_Hit = Tracker().m_Hits.Last();
		Assert.Equal(("event", "Home Navigation", "Volume", "Off"), (l_Hit["t"], l_Hit["ec"], l_Hit["ea"], l_Hit["el"]));
	}

	[Fact]
	public void TheLaunchCountGrowsWithEachStartAndTheInstallIsSentOnce()
	{
		StartGame();
		Assert.Equal(1, LaunchCount());
		Assert.Contains(Tracker().m_Hits, h => h.GetValueOrDefault("ea") == "Install/Open App");
		Quit();

		StartGame();
		Assert.Equal(2, LaunchCount());
		Assert.DoesNotContain(Tracker().m_Hits, h => h.GetValueOrDefault("ea") == "Install/Open App" || h.GetValueOrDefault("ea") == "Upgrade/Open App");
	}

	/// <summary>The home key out and back in the kart shop, then quitting: the analytics file holds the session's start, the shop's screen, the launch counted on the return and the session's end.</summary>
	[Fact]
	public void TheHomeKeyAndQuittingAreWrittenToTheAnalyticsFile()
	{
		Launch().OnClick_KartShop();
		Engine.Advance(2f);
		Engine.Focus(false);
		Engine.Pause(true);
		Engine.Pause(false);
		Engine.Focus(true);
		Engine.Quit();
		string[] l_Lines = File.ReadAllLines(Path.Combine(m_DataPath, "analytics.txt"));
		int l_Shop = System.Array.FindIndex(l_Lines, l => l.StartsWith("cd=Kart Shop - "));
		Assert.Equal("t=event\tsc=start", l_Lines[0]);
		Assert.Equal(new[] { "ec=Lifecycle\tcd1", "ec=Lifecycle\tcd2", "ec=Lifecycle\tcd5", "ec=Lifecycle\tcd6", "ec=Lifecycle\tcd3", "ec=Lifecycle\tcd4", "t=event\tsc" }, l_Lines.Skip(l_Shop + 1).Select(l => l.Remove(l.IndexOf('=', l.IndexOf('\t')))));
		Assert.Equal("t=event\tsc=end", l_Lines.Last());
	}

	[Fact]
	public void AMainFileCutShortFallsBackToTheBackup()
	{
		StartGame();
		OptionsManager.Instance.InvertedHud = true;
		Quit();
		StartGame();	// reading the main file makes it the backup
		Quit();
		string l_Main = SlotFile(typeof(OptionsManager).ToString(), ".svg");
		File.WriteAllBytes(l_Main, File.ReadAllBytes(l_Main).Take(10).ToArray());

		StartGame();
		Assert.True(OptionsManager.Instance.InvertedHud);
	}

	[Fact]
	public void AFileChangedBehindItsChecksumIsRejectedAndTheSlotReset()
	{
		StartGame();
		OptionsManager.Instance.InvertedHud = true;
		Quit();
		string l_Main = SlotFile(typeof(OptionsManager).ToString(), ".svg");
		byte[] l_Bytes = File.ReadAllBytes(l_Main);
		l_Bytes[l_Bytes.Length - 2] = 0;	// the audio flag, the payload's first byte, turned off
		File.WriteAllBytes(l_Main, l_Bytes);

		StartGame();
		Assert.True(OptionsManager.Instance.AudioActive);
		Assert.False(OptionsManager.Instance.InvertedHud);
	}

	/// <summary>The challenges' progress (a dictionary of classes) and the best times of played circuits (a dictionary of floats) are kept across quitting and starting again.</summary>
	[Fact]
	public void ChallengeProgressAndCircuitBestTimesAreKept()
	{
		StartGame();
		CircuitLoader.Instance.m_IsCustomCircuit = false;	// as the level selector sets it when a level starts
		ChallengesManager.Instance.ProgressChallenge(ChallengesManager.ChallengesType.CompleteRaces, 1f);
		ChallengesManager.Instance.CollectedCompleteChallenge();
		ChallengesManager.Instance.ProgressChallenge(ChallengesManager.ChallengesType.CompleteRaceFirst, 1f);
		ProgressionManager.Instance.AddPlayedCircuit("12345", 42.5f);
		ProgressionManager.Instance.AddPlayedCircuit("54321", 61f);
		Quit();

		StartGame();
		ChallengesManager.Challenges l_Active = ChallengesManager.Instance.ActiveChallenge();
		Assert.Equal(ChallengesManager.ChallengesType.CompleteRaceFirst, l_Active.m_Type);
		Assert.Equal(0.5f, l_Active.ProgressPercent);
		Assert.True(ChallengesManager.Instance.m_ChallengesList[0].IsCollected && ChallengesManager.Instance.m_ChallengesList[0].OnceCompleted);
		Assert.Equal((42.5f, 61f), (ProgressionManager.Instance.GetPlayerCircuitTime("12345"), ProgressionManager.Instance.GetPlayerCircuitTime("54321")));
	}

	/// <summary>A file of the older layout (no marker nor checksum) at file version 2 is read, its version 2 payload taken as such: the launch count goes on and no install is reported.</summary>
	[Fact]
	public void AFileOfAnOlderVersionIsReadInItsOwnLayout()
	{
		string l_Id = typeof(LifeCycleMetricManager).ToString();
		Directory.CreateDirectory(Path.Combine(m_DataPath, "savegame"));
		using (BinaryWriter l_Writer = new BinaryWriter(File.Create(SlotFile(l_Id, ".svg"))))
		{
			DRAVATRO.Serialization.DravatroSerializer<string>.Write(l_Writer, l_Id);
			DRAVATRO.Serialization.DravatroSerializer<int>.Write(l_Writer, 2);
			DRAVATRO.Serialization.DravatroSerializer<string>.Write(l_Writer, "device");
			DRAVATRO.Serialization.DravatroSerializer<int>.Write(l_Writer, 0);	// version 2 kept an int where the build version now is
			DRAVATRO.Serialization.DravatroSerializer<bool>.Write(l_Writer, false);
			for (int i = 0; i < 3; i++) DRAVATRO.Serialization.DravatroSerializer<long>.Write(l_Writer, System.DateTime.Today.AddDays(-10).Ticks);
			DRAVATRO.Serialization.DravatroSerializer<int>.Write(l_Writer, 7);
		}

		StartGame();
		Assert.Equal(8, LaunchCount());
		Assert.DoesNotContain(Tracker().m_Hits, h => h.GetValueOrDefault("ea") == "Install/Open App");
	}
}
