using System;
using System.IO;
using System.Linq;
using DRAVATRO;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts from an empty engine and its own persistent folder.</summary>
public abstract class GameTest : IDisposable
{
	protected readonly string m_DataPath = Path.Combine(Path.GetTempPath(), "gametest-" + Guid.NewGuid().ToString("N"));

	protected GameTest()
	{
		Engine.Reset();
		Directory.CreateDirectory(m_DataPath);
		Application.persistentDataPath = m_DataPath;
		// The same random draws whatever ran before, so a race runs the same each time.
		UnityEngine.Random.InitState(1);
		// A new process: the main menu's first-boot flag is static.
		typeof(MainMenuWindow).GetField("m_FirstBoot", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, true);
		// ... and no save upload left pending by a test that ended while it was on its way.
		typeof(DRAVATRO.SaveGameManager).GetField("ms_SaveRequestDataStream", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, null);
	}

	/// <summary>Launches the game as the player does and waits past the splash and the loading window.</summary>
	protected static MainMenuWindow Launch()
	{
		UnityEngine.Object.Instantiate(Resources.Load<GameObject>("ApplicationManager"));
		Engine.Step();
		Assert.True(WindowManager.Instance.WindowOpen(WindowID.ID.SplashWindow));
		Engine.Advance(6f);
		Assert.True(WindowManager.Instance.WindowOpen(WindowID.ID.LoadingWindow));
		Engine.Advance(3f);
		return (MainMenuWindow)WindowManager.Instance.GetWindow(WindowID.ID.MainMenuWindow);
	}

	/// <summary>The topmost open window of that type, or null.</summary>
	protected static T Open<T>() where T : BaseWindow => WindowManager.Instance.GetAllWindows().OfType<T>().LastOrDefault();

	/// <summary>The device's back key (Escape), held for one frame.</summary>
	protected static void PressBack()
	{
		InputHost.PressKey(KeyCode.Escape);
		Engine.Step();
		InputHost.ReleaseKey(KeyCode.Escape);
		Engine.Advance(1f);
	}

	/// <summary>Holds the race HUD's right trigger at local height i_Y (100 = full, 80 = 90 %).</summary>
	protected static void Throttle(float i_Y)
	{
		HUDWindow l_Hud = Open<HUDWindow>();
		Vector3 l_Point = l_Hud.m_TriggerRight.transform.TransformPoint(new Vector3(0f, i_Y, 0f));
		l_Hud.m_TriggerRight.OnPointerDown(new UnityEngine.EventSystems.PointerEventData(null) { position = new Vector2(l_Point.x, l_Point.y) });
	}

	/// <summary>Launches the game and opens the track builder on a new circuit of that theme in the first slot, as the theme popup's accept does.</summary>
	protected static void OpenEditor(ThemeType i_Theme)
	{
		Launch().OnClick_TrackBuilder();
		Engine.Advance(3f);
		UnityEngine.Object.FindObjectsOfType<LoadGamePanel>().First().OnAcceptTheme(i_Theme);
		for (int i = 0; i < 600 && Open<CircuitEditorWindow>() == null; i++) Engine.Step();
		Engine.Advance(3f);
	}

	public void Dispose()
	{
		Engine.Reset();
		Directory.Delete(m_DataPath, true);
	}
}
