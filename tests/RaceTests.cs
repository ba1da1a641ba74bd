using System.Linq;
using DRAVATRO;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

/// <summary>A level raced from the level selector to the result, through the game's windows and managers.</summary>
public class RaceTests : GameTest
{
	static T Open<T>() where T : BaseWindow => WindowManager.Instance.GetAllWindows().OfType<T>().LastOrDefault();

	/// <summary>Launches the game and starts world i_World level i_Level; returns once the karts are on the grid.</summary>
	protected void StartLevel(int i_World, int i_Level)
	{
		Object.Instantiate(Resources.Load<GameObject>("ApplicationManager"));
		Engine.Advance(15f);
		Open<MainMenuWindow>().OnClick_Race();
		Engine.Advance(3f);
		Open<LevelSelectorWindow>().SelectLevel(i_World, i_Level);
		Engine.Advance(2f);
		Open<LevelPreviewPopup>().OnClick_Accept();
		for (int i = 0; i < 600 && !(CircuitManager.Exists() && CircuitManager.Instance.PlayerKart != null); i++) Engine.Step();
		Assert.NotNull(CircuitManager.Instance.PlayerKart);
	}

	[Fact]
	public void ALevelIsRacedToTheResult()
	{
		StartLevel(0, 0);
		for (int i = 0; i < 900 && CircuitManager.Instance.CircuitState != CircuitManager.GameState.Active; i++)
		{
			if (i % 60 == 59) { InputHost.TouchDown(0, Vector2.zero); Engine.Step(); InputHost.TouchUp(0); }
			if (i % 60 == 30) Open<TutorialPopup>()?.OnClick_Back();
			Engine.Step();
		}
		Assert.Equal(CircuitManager.GameState.Active, CircuitManager.Instance.CircuitState);
		HUDWindow l_Hud = Open<HUDWindow>();
		Vector3 l_Top = l_Hud.m_TriggerRight.transform.TransformPoint(new Vector3(0f, 100f, 0f));
		l_Hud.m_TriggerRight.OnPointerDown(new UnityEngine.EventSystems.PointerEventData(null) { position = new Vector2(l_Top.x, l_Top.y) });
		for (int i = 0; i < 30 * 120 && CircuitManager.Instance.CircuitState != CircuitManager.GameState.Finish; i++)
		{
			Engine.Step();
			if (i % 30 == 0) Open<TutorialPopup>()?.OnClick_Back();
		}
		Assert.Equal(CircuitManager.GameState.Finish, CircuitManager.Instance.CircuitState);
		for (int i = 0; i < 30 * 30 && Open<ResultLevelPopup>() == null; i++)
		{
			Engine.Step();
			if (i % 60 == 59) Open<ItemUnlockedPopup>()?.OnClick_Ok();
		}
		Assert.NotNull(Open<ResultLevelPopup>());
		Assert.True(ProgressionManager.Instance.GetLevel(0, 0).m_Completed);
		// Three laps after first leaving the start piece, and level 1's reward piece unlocked.
		Assert.Equal(4, CircuitManager.Instance.PlayerKart.Actor.m_CurrentLap);
		Assert.True(ProgressionManager.Instance.IsCircuitPieceUnlocked("Stunt_Jump"));
	}
}
