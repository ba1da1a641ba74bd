using System.Linq;
using DRAVATRO;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

/// <summary>A level raced from the level selector to the result, through the game's windows and managers.</summary>
public class RaceTests : GameTest
{
	/// <summary>Launches the game, runs i_Setup at the main menu, and starts world i_World level i_Level; returns once the karts are on the grid.</summary>
	protected void StartLevel(int i_World, int i_Level, System.Action i_Setup = null)
	{
		Object.Instantiate(Resources.Load<GameObject>("ApplicationManager"));
		Engine.Advance(15f);
		i_Setup?.Invoke();
		Open<MainMenuWindow>().OnClick_Race();
		Engine.Advance(3f);
		Open<LevelSelectorWindow>().SelectLevel(i_World, i_Level);
		Engine.Advance(2f);
		Open<LevelPreviewPopup>().OnClick_Accept();
		for (int i = 0; i < 600 && !(CircuitManager.Exists() && CircuitManager.Instance.PlayerKart != null); i++) Engine.Step();
		Assert.NotNull(CircuitManager.Instance.PlayerKart);
	}

	/// <summary>Taps the tutorial's OK once it shows (its button is not there during its delay).</summary>
	static void CloseTutorial()
	{
		TutorialPopup l_Tutorial = Open<TutorialPopup>();
		if (l_Tutorial != null && l_Tutorial.GetComponent<CanvasGroup>().alpha == 1f) l_Tutorial.OnClick_Back();
	}

	/// <summary>Touches through the camera intro, closes tutorials, and waits for the race to start.</summary>
	static void WaitRaceActive()
	{
		for (int i = 0; i < 900 && CircuitManager.Instance.CircuitState != CircuitManager.GameState.Active; i++)
		{
			if (i % 60 == 59) { InputHost.TouchDown(1, Vector2.zero); Engine.Step(); InputHost.TouchUp(1); }
			if (i % 60 == 30) CloseTutorial();
			Engine.Step();
		}
		Assert.Equal(CircuitManager.GameState.Active, CircuitManager.Instance.CircuitState);
	}

	/// <summary>A finger down through the loading window does not skip the camera intro before it shows; restart from pause, confirmed: the level starts again with its karts and the race runs at its AI strength.</summary>
	[Fact]
	public void APausedRaceRestarts()
	{
		StartLevel(0, 0, () => InputHost.TouchDown(2, Vector2.zero));
		for (int i = 0; i < 300 && WindowManager.Instance.GetWindow(WindowID.ID.LoadingWindow) != null; i++) Engine.Step();
		Assert.True(CameraIntro.Instance.m_IntroAnimatorInstance != null && CameraIntro.Instance.m_IntroAnimatorInstance.gameObject.activeSelf);
		InputHost.TouchUp(2);
		WaitRaceActive();
		HUDWindow l_Hud = Open<HUDWindow>();
		PointerHost.Press(l_Hud.m_TriggerRight.gameObject, Vector2.zero);
		Engine.Advance(2f);
		PointerHost.Release();
		PressBack();
		Open<PausePopup>().OnClick_Restart();
		Engine.Advance(1f);
		Open<ConfirmationPopup>().OnClick_Accept();
		Engine.Advance(6f);
		Open<LevelPreviewPopup>().OnClick_Accept();
		for (int i = 0; i < 300 && CircuitManager.Instance.CircuitState != CircuitManager.GameState.Countdown; i++) Engine.Step();
		Assert.NotNull(CircuitManager.Instance.PlayerKart);
		WaitRaceActive();
		Assert.Equal(ProgressionManager.Instance.m_ProgressionData.GetAISetting(0, 0), ProgressionManager.Instance.GetCurrentAISetting());
	}

	/// <summary>A locked level panel refuses: no preview opens.</summary>
	[Fact]
	public void ALockedLevelIsRefused()
	{
		Object.Instantiate(Resources.Load<GameObject>("ApplicationManager"));
		Engine.Advance(15f);
		Open<MainMenuWindow>().OnClick_Race();
		Engine.Advance(3f);
		LevelPanel[] l_Panels = Open<LevelSelectorWindow>().GetComponentsInChildren<LevelPanel>();
		l_Panels[1].OnClick_Level();
		Engine.Advance(1f);
		Assert.Null(Open<LevelPreviewPopup>());
		l_Panels[0].OnClick_Level();
		Engine.Advance(1f);
		Assert.NotNull(Open<LevelPreviewPopup>());
	}

	/// <summary>A booster costing more than the coins left is refused, and nothing is spent.</summary>
	[Fact]
	public void ABoosterIsRefusedWithoutCoins()
	{
		Object.Instantiate(Resources.Load<GameObject>("ApplicationManager"));
		Engine.Advance(15f);
		ProgressionManager.Instance.Coins = 60;
		Open<MainMenuWindow>().OnClick_Race();
		Engine.Advance(3f);
		Open<LevelSelectorWindow>().SelectLevel(0, 0);
		Engine.Advance(2f);
		Open<LevelPreviewPopup>().OnClick_Booster(0);
		Assert.False(BoosterManager.Instance.HasBoosterActivate(BoosterType.Invincibility));
		Open<LevelPreviewPopup>().OnClick_Booster(2);
		Assert.True(BoosterManager.Instance.HasBoosterActivate(BoosterType.Energize));
		Open<LevelPreviewPopup>().OnClick_Accept();
		Engine.Advance(1f);
		Assert.Equal(10, ProgressionManager.Instance.Coins);
	}

	/// <summary>Steps the race, closing tutorials, until i_Done or i_Seconds have passed.</summary>
	static void RaceUntil(System.Func<bool> i_Done, float i_Seconds = 120f)
	{
		for (int i = 0; i < 30 * i_Seconds && !i_Done(); i++)
		{
			Engine.Step();
			if (i % 30 == 0) CloseTutorial();
		}
	}

	/// <summary>At 86 % the drift stays just under the top of the curve-boost band and each curve ends in a boost: W1_L1 is won first (slower, the AI on the inner lane wins; faster, the boost is lost).</summary>
	[Fact]
	public void AWellDrivenLevelIsWonFirst()
	{
		StartLevel(0, 0);
		WaitRaceActive();
		Throttle(72f);
		Kart l_Kart = CircuitManager.Instance.PlayerKart;
		bool l_Boosted = false;
		RaceUntil(() => (l_Boosted |= l_Kart.GetSpeed() > l_Kart.m_MaxSpeed * 1.2f) && CircuitManager.Instance.CircuitState == CircuitManager.GameState.Finish);
		Assert.True(l_Boosted);
		Assert.Equal(CircuitManager.GameState.Finish, CircuitManager.Instance.CircuitState);
		for (int i = 0; i < 30 * 30 && Open<ResultLevelPopup>() == null; i++)
		{
			Engine.Step();
			if (i % 60 == 59) Open<ItemUnlockedPopup>()?.OnClick_Ok();
		}
		Assert.NotNull(Open<ResultLevelPopup>());
		ProgressionManager.LevelProgression l_Level = ProgressionManager.Instance.GetLevel(0, 0);
		Assert.True(l_Level.m_Completed && l_Level.m_StarFirst && l_Level.m_StarFlawless);
		// Three laps after first leaving the start piece, and level 1's reward piece unlocked.
		Assert.Equal(4, l_Kart.Actor.m_CurrentLap);
		Assert.True(ProgressionManager.Instance.IsCircuitPieceUnlocked("Stunt_Jump"));
	}

	/// <summary>W1_L3 at full throttle: the pendulum stops the kart in a wipe-out and takes a hit point, and the kart drives on; too fast in a curve it wipes out and loses another; the third ends the race lost.</summary>
	[Fact]
	public void ALevelIsLost()
	{
		StartLevel(0, 2);
		WaitRaceActive();
		Throttle(100f);
		Kart l_Kart = CircuitManager.Instance.PlayerKart;
		PlayerDriver l_Driver = l_Kart.GetComponent<PlayerDriver>();
		RaceUntil(() => l_Kart.IsInWipeOut(), 20f);
		Assert.StartsWith("Peril_Pendulum", l_Kart.Actor.m_CurrentPiece.name);
		Assert.Equal(2, l_Driver.HitPoint);
		Engine.Step();
		Assert.Equal(0f, l_Kart.GetSpeed());
		RaceUntil(() => !l_Kart.IsInWipeOut(), 10f);
		Engine.Advance(1f);
		Assert.True(l_Kart.GetSpeed() > 0f);
		RaceUntil(() => l_Driver.HitPoint < 2, 20f);
		Assert.True(l_Kart.IsInWipeOut());
		Assert.StartsWith("Curve_Classic", l_Kart.Actor.m_CurrentPiece.name);
		RaceUntil(() => CircuitManager.Instance.CircuitState == CircuitManager.GameState.Finish);
		Assert.Equal(0, l_Driver.HitPoint);
		Engine.Advance(3f);
		Assert.NotNull(Open<ResultLevelPopup>());
		Assert.False(ProgressionManager.Instance.GetLevel(0, 2)?.m_Completed ?? false);
	}

	/// <summary>W1_L2's boost (only the player collects it) raises the kart above its max speed; the pickup hides at once and comes back 20 to 30 s later.</summary>
	[Fact]
	public void ABoostPowerUpSpeedsTheKartUpThenHidesUntilItRespawns()
	{
		StartLevel(0, 1);
		WaitRaceActive();
		Throttle(80f);
		Kart l_Kart = CircuitManager.Instance.PlayerKart;
		RaceUntil(() => l_Kart.PowerUp.HasPowerUp(PowerUpType.SpeedModifier), 20f);
		PowerUp l_Boost = Object.FindObjectsOfType<PowerUpBoost>().Single();
		Assert.False(l_Boost.m_Visual.activeSelf);
		float l_Collected = Time.time;
		Engine.Advance(0.5f);
		Assert.True(l_Kart.PowerUp.HasPowerUp(PowerUpType.SpeedModifier));
		Assert.True(l_Kart.GetSpeed() > l_Kart.m_MaxSpeed * 1.4f);
		RaceUntil(() => l_Boost.m_Visual.activeSelf, 31f);
		Assert.InRange(Time.time - l_Collected, 20f, 30.1f);
	}

	/// <summary>A custom circuit not yet completed has no target time: its race shows "--:--" and plays no failed-objective sound.</summary>
	[Fact]
	public void AnUncompletedCustomCircuitHasNoTimeObjective()
	{
		Object.Instantiate(Resources.Load<GameObject>("ApplicationManager"));
		Engine.Advance(15f);
		CircuitSave l_Level = Resources.Load<LevelData>("Data/Levels/W1_L1").m_CircuitData;
		CircuitLoader.Instance.m_CustomList[0] = new CircuitSave { m_CircuitPieceList = l_Level.m_CircuitPieceList.ToList(), m_Theme = l_Level.m_Theme, m_Playable = true };
		Open<MainMenuWindow>().OnClick_TrackBuilder();
		Engine.Advance(2f);
		Open<CircuitCustomWindow>().GetComponentsInChildren<LoadGamePanel>().Single(p => p.m_LoadCircuitGroup.activeSelf).OnClick_Circuit();
		Engine.Advance(1f);
		Open<CustomCircuitPopup>().OnClick_Race();
		for (int i = 0; i < 600 && !(CircuitManager.Exists() && CircuitManager.Instance.PlayerKart != null); i++) Engine.Step();
		int l_Failed = 0;
		foreach (DRAVATRO.Audio.AudioEventBase l_Event in Object.FindObjectsOfType<DRAVATRO.Audio.AudioEventBase>().Where(e => e.m_EventName == "fx_timeobjective_failed"))
			l_Event.m_AudioPlay += e => l_Failed++;
		WaitRaceActive();
		Throttle(60f);
		Engine.Advance(3f);
		Assert.Equal("--:--", Open<HUDWindow>().m_TimeToBeatLabels.text);
		Assert.Equal(0, l_Failed);
	}

	/// <summary>Completes the first world's levels, so the second world's levels are open.</summary>
	static void WorldOneDone()
	{
		for (int l = 0; l < 12; l++) ProgressionManager.Instance.CompleteLevel(0, l, false, false, false);
	}

	/// <summary>W2_L1 at full throttle: the AI wipes out at the air blower far from the player and respawns on the lane nearest where it left the track; only an AI respawning on the player changes lanes.</summary>
	[Fact]
	public void AnAIRespawningFarFromThePlayerKeepsItsLane()
	{
		StartLevel(1, 0, WorldOneDone);
		WaitRaceActive();
		Throttle(100f);
		Kart l_Player = CircuitManager.Instance.PlayerKart, l_AI = CircuitManager.Instance.AIKart;
		RaceUntil(() => l_AI.IsInWipeOut(), 40f);
		Vector3 l_WipedOutAt = l_AI.Actor.m_PosInfo.m_Position;
		RaceUntil(() => !l_AI.IsInWipeOut(), 10f);
		Assert.True(Vector3.Distance(l_AI.transform.position, l_Player.transform.position) > 20f);
		Assert.Equal(Circuit.ClosestSpline(l_AI.Actor.m_CurrentPiece, l_WipedOutAt, out bool _), l_AI.Actor.m_CurrentLane);
	}

	/// <summary>W2_L1 at 86 %: the police car stops the player, too fast in its zone, and the AI driving in its zone too fast is stopped as well while the player's stop shows.</summary>
	[Fact]
	public void ThePoliceCarStopsTheAIWhileThePlayersStopShows()
	{
		StartLevel(1, 0, WorldOneDone);
		WaitRaceActive();
		Throttle(72f);
		Kart l_Player = CircuitManager.Instance.PlayerKart, l_AI = CircuitManager.Instance.AIKart;
		RaceUntil(() => l_Player.IsInputLocked(), 20f);
		Assert.StartsWith("Peril_PoliceCar", l_Player.Actor.m_CurrentPiece.name);
		RaceUntil(() => l_AI.IsInputLocked(), 2f);
		Assert.True(l_AI.IsInputLocked());
		Assert.StartsWith("Peril_PoliceCar", l_AI.Actor.m_CurrentPiece.name);
	}

	/// <summary>W1_L2 at 80 %: a dash from near the end of a piece, in either lane direction, lands on the next piece as far along the other lane as the circuit's look-ahead puts it.</summary>
	[Fact]
	public void ADashAcrossAPieceEndLandsAtItsDistance()
	{
		StartLevel(0, 1);
		WaitRaceActive();
		Throttle(80f);
		Circuit.CircuitActor l_Actor = CircuitManager.Instance.PlayerKart.Actor;
		bool[] l_Seen = new bool[2];
		for (int i = 0; i < 30 * 40 && !(l_Seen[0] && l_Seen[1]); i++)
		{
			Engine.Step();
			float l_Length = l_Actor.m_CurrentPiece.GetSplineLength(l_Actor.m_CurrentLane);
			if ((1 - l_Actor.m_LanePosition) * l_Length > 4f || l_Actor.m_PosInfo.m_InDash) continue;
			// The kart's dash from here: 15 along the other lane less the step across to it.
			Circuit.CircuitActor l_Dash = new Circuit.CircuitActor();
			l_Dash.Reposition(l_Actor, 0f);
			float l_Across = Vector3.Distance(l_Actor.m_PosInfo.m_Position, l_Actor.m_CurrentPiece.GetOtherLane(l_Actor.m_CurrentLane).EvaluatePosition(l_Actor.m_LaneDirection ? l_Actor.m_LanePosition : 1 - l_Actor.m_LanePosition));
			Vector3 l_Expected = Circuit.PosAfterActor(l_Actor, 15f - l_Across, true).m_Position;
			bool l_Direction = l_Actor.m_LaneDirection;
			l_Dash.StartDash(15f);
			Assert.True(Vector3.Distance(l_Expected, l_Dash.m_CurrentTarget.position) < 0.5f);
			l_Seen[l_Direction ? 1 : 0] = true;
		}
		Assert.True(l_Seen[0] && l_Seen[1]);
	}

	/// <summary>W1_L1 at 80 %: the AI on the inner lane ends its laps first, yet the race goes on to the player's own; placed 2nd, the first-place star is not won but one from an earlier run stays, each star won this run pays its coins (owned or not), and Next opens level 2 at its AI strength.</summary>
	[Fact]
	public void WhenTheAIFinishesFirstEarlierStarsStay()
	{
		StartLevel(0, 0, () =>
		{
			// An earlier run: first and flawless, and the level's reward piece.
			ProgressionManager.Instance.CompleteLevel(0, 0, false, true, true);
			ProgressionManager.Instance.UnlockCircuitPiece("Stunt_Jump");
		});
		WaitRaceActive();
		Throttle(60f);
		// A finger stays on the screen from here on, as the throttle's.
		InputHost.TouchDown(2, Vector2.zero);
		Kart l_Player = CircuitManager.Instance.PlayerKart, l_AI = CircuitManager.Instance.AIKart;
		RaceUntil(() => l_AI.Actor.m_CurrentLap > 3);
		Assert.Equal(3, l_Player.Actor.m_CurrentLap);
		Assert.Equal(CircuitManager.GameState.Active, CircuitManager.Instance.CircuitState);
		RaceUntil(() => CircuitManager.Instance.CircuitState == CircuitManager.GameState.Finish);
		Assert.Equal(4, l_Player.Actor.m_CurrentLap);
		Assert.True(((EndRacePopup)WindowManager.Instance.GetWindow(WindowID.ID.EndRace_2ndPopup)).m_Container.activeSelf);
		Assert.False(((EndRacePopup)WindowManager.Instance.GetWindow(WindowID.ID.EndRace_1stPopup)).m_Container.activeSelf);
		// The finger still down from the race does not close the popup: it shows until its display time.
		Engine.Advance(4f);
		Assert.Equal(BaseWindow.WindowState.Idle, WindowManager.Instance.GetWindow(WindowID.ID.EndRace_2ndPopup).CurrentState);
		// The reward piece is owned already: no unlock popup before the result.
		for (int i = 0; i < 30 * 30 && Open<ResultLevelPopup>() == null; i++)
		{
			Assert.Null(Open<ItemUnlockedPopup>());
			Engine.Step();
		}
		ResultLevelPopup l_Result = Open<ResultLevelPopup>();
		int l_Coins = ProgressionManager.Instance.Coins;
		// Stars in the view's order: creator time (1:00, beaten), first, flawless.
		Assert.Equal("1:00", l_Result.m_StarList[0].m_StarLabel.text);
		Assert.Equal(new[] { true, false, true }, l_Result.m_StarList.Select(s => s.m_Won));
		Assert.Equal(new[] { l_Result.m_EmptyStar, l_Result.m_FullStar, l_Result.m_FullStar }, l_Result.m_StarList.Select(s => s.m_Star.sprite));
		ProgressionManager.LevelProgression l_Level = ProgressionManager.Instance.GetLevel(0, 0);
		Assert.True(l_Level.m_StarBeatCreatorTime && l_Level.m_StarFirst && l_Level.m_StarFlawless);
		// The star animation pays one coin a won star; Next pays nothing more.
		Engine.Advance(2.4f);
		Assert.Equal(l_Coins + 2, ProgressionManager.Instance.Coins);
		Assert.Equal("+2", l_Result.m_TotalCoinsEarned.text);
		l_Result.OnClick_Next();
		Assert.Equal(l_Coins + 2, ProgressionManager.Instance.Coins);
		for (int i = 0; i < 600 && Open<LevelPreviewPopup>() == null; i++) Engine.Step();
		Engine.Advance(1f);
		Assert.Equal("Under the Bed 2", Open<LevelPreviewPopup>().m_LabelTitle.text);
		// Level 2 races at its own AI strength.
		Open<LevelPreviewPopup>().OnClick_Accept();
		WaitRaceActive();
		Assert.Equal(ProgressionManager.Instance.m_ProgressionData.GetAISetting(0, 1), ProgressionManager.Instance.GetCurrentAISetting());
	}

	/// <summary>The selector opens the level after the last completed one, in the next world once a world is done, and has no panel for a world not released; the last level of a world unlocks its reward piece and its Next leads to "coming soon".</summary>
	[Fact]
	public void TheNextLevelOpensAndTheLastLevelOfAWorldLeadsToComingSoon()
	{
		Object.Instantiate(Resources.Load<GameObject>("ApplicationManager"));
		Engine.Advance(15f);
		for (int l = 0; l < 12; l++) ProgressionManager.Instance.CompleteLevel(0, l, l == 0, false, true);
		for (int l = 0; l < 10; l++) ProgressionManager.Instance.CompleteLevel(1, l, false, false, false);
		Open<MainMenuWindow>().OnClick_Race();
		Engine.Advance(3f);
		WorldPanel[] l_Worlds = Open<LevelSelectorWindow>().GetComponentsInChildren<WorldPanel>();
		Assert.Equal(new[] { 0, 1 }, l_Worlds.Select(w => w.World));
		LevelPanel l_Done = l_Worlds[0].GetComponentsInChildren<LevelPanel>()[0];
		Assert.Equal(new[] { l_Done.m_StarON, l_Done.m_StarOFF, l_Done.m_StarON }, l_Done.m_Stars.Select(s => s.sprite));
		LevelPanel[] l_Levels = l_Worlds[1].GetComponentsInChildren<LevelPanel>();
		// Panels 8 to 11 show levels 8 to 11.
		Assert.Equal(new[] { false, false, false, true }, l_Levels.Skip(8).Select(p => p.m_BgLock.activeSelf));
		ProgressionManager.Instance.CompleteLevel(1, 10, false, false, false);
		Open<LevelSelectorWindow>().OnClick_Home();
		Engine.Advance(1f);
		Open<MainMenuWindow>().OnClick_Race();
		Engine.Advance(3f);
		l_Levels = Open<LevelSelectorWindow>().GetComponentsInChildren<WorldPanel>()[1].GetComponentsInChildren<LevelPanel>();
		Assert.False(ProgressionManager.Instance.IsCircuitPieceUnlocked("Peril_Shocker"));
		l_Levels[11].OnClick_Level();
		Engine.Advance(2f);
		Open<LevelPreviewPopup>().OnClick_Accept();
		for (int i = 0; i < 600 && !(CircuitManager.Exists() && CircuitManager.Instance.PlayerKart != null); i++) Engine.Step();
		WaitRaceActive();
		Throttle(60f);
		RaceUntil(() => Open<ItemUnlockedPopup>() != null);
		Assert.Equal("New piece!", Open<ItemUnlockedPopup>().m_LabelItemName.text);
		Assert.True(ProgressionManager.Instance.IsCircuitPieceUnlocked("Peril_Shocker"));
		Assert.True(ProgressionManager.Instance.GetLevel(1, 11).m_Completed);
		Open<ItemUnlockedPopup>().OnClick_Ok();
		RaceUntil(() => Open<ResultLevelPopup>() != null, 10f);
		Open<ResultLevelPopup>().OnClick_Next();
		for (int i = 0; i < 600 && Open<MessagePopup>() == null; i++) Engine.Step();
		Assert.Equal("Coming soon", Open<MessagePopup>().m_TitleLabel.text);
		Assert.Equal(1, ProgressionManager.m_SelectedWorld);
		Assert.NotNull(Open<LevelSelectorWindow>());
	}
}
