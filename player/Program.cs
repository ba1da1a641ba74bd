using System;
using System.IO;
using System.Linq;
using System.Reflection;
using DRAVATRO;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using Object = UnityEngine.Object;

/// <summary>
/// The start: does the Unity player's part. Creates the launch scene's ApplicationManager from its view (or loads
/// the scene a second argument names, e.g. GooglePlayDownloader, the Android build's first scene), steps frames,
/// takes the player's hands as typed commands and prints the screen.
/// </summary>
public static class Program
{
	public static int Main(string[] i_Args)
	{
		Application.persistentDataPath = Path.GetFullPath(i_Args.Length > 0 ? i_Args[0] : "savedata");
		Directory.CreateDirectory(Application.persistentDataPath);
		if (i_Args.Length > 1) SceneManager.LoadSceneAsync(i_Args[1]);
		else Object.Instantiate(Resources.Load<GameObject>("ApplicationManager"));
		Engine.Step();
		Console.WriteLine("commands: wait S | tap WINDOW|NAME HANDLER [ARG...] | type NAME TEXT | touch | press NAME [X Y]|X Y | release | drag NAME|X Y X2 Y2 | back | away | return | screen | quit");
		string l_Line;
		while (!Engine.QuitRequested && (l_Line = Console.ReadLine()) != null)
		{
			string[] l_Words = l_Line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if (l_Words.Length == 0 || l_Words[0].StartsWith("#"))
			{
				continue;
			}
			try
			{
				if (l_Words[0] == "quit")
				{
					break;
				}
				Run(l_Words);
			}
			catch (Exception e)
			{
				Console.WriteLine("! " + (e is TargetInvocationException ? e.InnerException : e));
			}
		}
		Engine.Pause(true);
		Engine.Quit();
		Console.WriteLine(Engine.QuitRequested ? "the game quit" : "bye");
		return 0;
	}

	static void Run(string[] i_Words)
	{
		switch (i_Words[0])
		{
			case "wait":
				// Game time is simulated, the server answers in real time: each frame waits for the replies in flight.
				for (float l_Time = 0f; l_Time < Number(i_Words[1]); l_Time += 1f / 30f)
				{
					Web.WaitIdle(5000);
					Engine.Step();
				}
				break;
			case "type":
				Find(i_Words[1]).GetComponent<TMP_InputField>().text = string.Join(" ", i_Words.Skip(2));
				Engine.Step();
				break;
			case "tap":
				Tap(i_Words[1], i_Words[2], i_Words.Skip(3).ToArray());
				Engine.Step();
				break;
			case "touch":
				InputHost.TouchDown(0, new Vector2(Screen.width / 2, Screen.height / 2));
				Engine.Step();
				InputHost.TouchUp(0);
				Engine.Step();
				break;
			case "press":
				if (i_Words.Length == 3) PointerHost.Press(new Vector2(Number(i_Words[1]), Number(i_Words[2])));
				else if (i_Words.Length == 4) PressAt(Find(i_Words[1]), Number(i_Words[2]), Number(i_Words[3]));
				else PointerHost.Press(Find(i_Words[1]));
				Engine.Step();
				break;
			case "release":
				PointerHost.Release();
				Engine.Step();
				break;
			case "drag":
				if (i_Words.Length > 4) PointerHost.Drag(new Vector2(Number(i_Words[1]), Number(i_Words[2])), new Vector2(Number(i_Words[3]), Number(i_Words[4])));
				else PointerHost.Drag(Find(i_Words[1]), Vector2.zero, new Vector2(Number(i_Words[2]), Number(i_Words[3])));
				break;
			case "back":
				InputHost.PressKey(KeyCode.Escape);
				Engine.Step();
				InputHost.ReleaseKey(KeyCode.Escape);
				Engine.Step();
				break;
			case "away":
				// The device's home key: the game loses focus, then is paused.
				Engine.Focus(false);
				Engine.Pause(true);
				break;
			case "return":
				Engine.Pause(false);
				Engine.Focus(true);
				Engine.Step();
				break;
			case "screen":
				PrintScreen();
				break;
			default:
				Console.WriteLine("? unknown command " + i_Words[0]);
				break;
		}
	}

	/// <summary>Presses on an object at a point given in its local space (UI world space is screen space).</summary>
	static void PressAt(GameObject i_Target, float i_X, float i_Y)
	{
		Vector3 l_Point = i_Target.transform.TransformPoint(new Vector3(i_X, i_Y, 0f));
		PointerHost.Press(i_Target, new Vector2(l_Point.x, l_Point.y));
	}

	static float Number(string i_Word)
	{
		return float.Parse(i_Word, System.Globalization.CultureInfo.InvariantCulture);
	}

	/// <summary>Calls the handler a button calls: on the open window of that type, else on a component of the object of that name.</summary>
	static void Tap(string i_Target, string i_Handler, string[] i_Args)
	{
		BaseWindow l_Window = WindowManager.Instance.GetAllWindows().Reverse().FirstOrDefault(w => w != null && w.GetType().Name == i_Target);
		Component[] l_Components = l_Window != null ? new Component[] { l_Window } : Find(i_Target).GetComponents<MonoBehaviour>();
		foreach (Component l_Component in l_Components)
		{
			for (Type t = l_Component.GetType(); t != null; t = t.BaseType)
			{
				MethodInfo l_Method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(m => m.Name == i_Handler && m.GetParameters().Length == i_Args.Length);
				if (l_Method == null) continue;
				object[] l_Args = i_Args.Select((a, i) => Convert(a, l_Method.GetParameters()[i].ParameterType, l_Component.gameObject)).ToArray();
				if (l_Method.Invoke(l_Component, l_Args) is System.Collections.IEnumerator l_Routine)
				{
					((MonoBehaviour)l_Component).StartCoroutine(l_Routine);
				}
				return;
			}
		}
		Console.WriteLine("? no handler " + i_Handler + " on " + i_Target);
	}

	static object Convert(string i_Arg, Type i_Type, GameObject i_Root)
	{
		if (i_Type.IsEnum) return Enum.Parse(i_Type, i_Arg);
		if (i_Type == typeof(GameObject)) return Find(i_Arg, i_Root);
		if (typeof(Component).IsAssignableFrom(i_Type)) return Find(i_Arg, i_Root).GetComponent(i_Type);
		return System.Convert.ChangeType(i_Arg, i_Type, System.Globalization.CultureInfo.InvariantCulture);
	}

	/// <summary>An active object of that name under i_Root, or anywhere on the screen; "NAME#K" is the K-th of that name (from 1).</summary>
	static GameObject Find(string i_Name, GameObject i_Root = null)
	{
		string[] l_Parts = i_Name.Split('#');
		var l_Found = (i_Root != null ? new[] { i_Root } : Engine.Roots.ToArray())
			.SelectMany(r => r.GetComponentsInChildren<Transform>()).Where(t => t.name == l_Parts[0]).ToArray();
		int l_Index = l_Parts.Length > 1 ? int.Parse(l_Parts[1]) - 1 : l_Found.Length - 1;
		if (l_Index < 0 || l_Index >= l_Found.Length) throw new ArgumentException("no object named " + i_Name);
		return l_Found[l_Index].gameObject;
	}

	/// <summary>The texts shown under i_Root, one line each.</summary>
	static void PrintTexts(Component i_Root)
	{
		foreach (TMP_Text l_Text in i_Root.GetComponentsInChildren<TMP_Text>())
		{
			if (!string.IsNullOrEmpty(l_Text.text)) Console.WriteLine("  " + l_Text.name + ": " + l_Text.text.Replace("\n", " / "));
		}
		foreach (UnityEngine.UI.Text l_Text in i_Root.GetComponentsInChildren<UnityEngine.UI.Text>())
		{
			if (!string.IsNullOrEmpty(l_Text.text)) Console.WriteLine("  " + l_Text.name + ": " + l_Text.text.Replace("\n", " / "));
		}
	}

	/// <summary>The open windows, top first, with the texts they show.</summary>
	static void PrintScreen()
	{
		Console.WriteLine("== screen (" + Engine.SceneName + ")");
		foreach (BaseWindow l_Window in (WindowManager.Exists() ? WindowManager.Instance.GetAllWindows() : new BaseWindow[0]).Reverse())
		{
			if (l_Window == null || !l_Window.gameObject.activeInHierarchy) continue;
			string l_State;
			try { l_State = l_Window.CurrentState.ToString(); }
			catch (NullReferenceException) { l_State = "setting up"; }	// a window whose Awake waits for its setup
			Console.WriteLine("[" + l_Window.GetType().Name + "] " + l_State);
			PrintTexts(l_Window);
		}
		foreach (DownloadScreen l_Download in Object.FindObjectsOfType<DownloadScreen>())
		{
			// The expansion download's screen, which is no window.
			Console.WriteLine("[DownloadScreen]");
			PrintTexts(l_Download);
		}
		if (Gameflow.Exists() && Gameflow.Instance.CurrentState == Gameflow.GameState.CircuitEditor && CircuitManager.Exists())
		{
			// The grid, which the editor shows in 3D: each placed piece with its cell and rotation.
			foreach (CircuitPiece l_Piece in CircuitManager.Instance.CircuitPieces)
				Console.WriteLine("  piece " + l_Piece.m_Data.m_PieceName + " at " + l_Piece.m_Data.m_Cell.x + "," + l_Piece.m_Data.m_Cell.y + "," + l_Piece.m_Data.m_Cell.z + " turned " + l_Piece.m_Data.m_Rotation);
		}
		if (Gameflow.Exists() && Gameflow.Instance.CurrentState != Gameflow.GameState.CircuitEditor && CircuitManager.Exists())
		{
			// The karts on the track, which the race shows in 3D.
			foreach (Kart l_Kart in new[] { CircuitManager.Instance.PlayerKart, CircuitManager.Instance.AIKart })
				if (l_Kart != null && l_Kart.Actor != null && l_Kart.Actor.m_CurrentPiece != null)
					Console.WriteLine("  kart " + (l_Kart.IsPlayer ? "player" : "AI") + ": speed " + l_Kart.GetSpeed().ToString("0.0", System.Globalization.CultureInfo.InvariantCulture) + ", lap " + l_Kart.Actor.m_CurrentLap + ", on " + l_Kart.Actor.m_CurrentPiece.name);
		}
		if (Engine.OpenedURL != null) Console.WriteLine("(opened " + Engine.OpenedURL + ")");
		Engine.OpenedURL = null;
	}
}
