using System;
using System.IO;
using System.Linq;
using System.Reflection;
using DRAVATRO;
using TMPro;
using UnityEngine;
using UnityEngine.StandIn;
using Object = UnityEngine.Object;

/// <summary>
/// The start: does the Unity player's part. Creates the launch scene's ApplicationManager from its view,
/// steps frames, takes the player's hands as typed commands and prints the screen.
/// </summary>
public static class Program
{
	public static int Main(string[] i_Args)
	{
		Application.persistentDataPath = Path.GetFullPath(i_Args.Length > 0 ? i_Args[0] : "savedata");
		Directory.CreateDirectory(Application.persistentDataPath);
		Object.Instantiate(Resources.Load<GameObject>("ApplicationManager"));
		Engine.Step();
		Console.WriteLine("commands: wait S | tap WINDOW HANDLER [ARG...] | touch | press NAME|X Y | release | drag NAME|X Y X2 Y2 | back | screen | quit");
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
				Engine.Advance(float.Parse(i_Words[1], System.Globalization.CultureInfo.InvariantCulture));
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
				if (i_Words.Length > 2) PointerHost.Press(new Vector2(Number(i_Words[1]), Number(i_Words[2])));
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
			case "screen":
				PrintScreen();
				break;
			default:
				Console.WriteLine("? unknown command " + i_Words[0]);
				break;
		}
	}

	static float Number(string i_Word)
	{
		return float.Parse(i_Word, System.Globalization.CultureInfo.InvariantCulture);
	}

	/// <summary>Calls the handler a button of the open window calls.</summary>
	static void Tap(string i_Window, string i_Handler, string[] i_Args)
	{
		BaseWindow l_Window = WindowManager.Instance.GetAllWindows().Reverse().FirstOrDefault(w => w != null && w.GetType().Name == i_Window);
		if (l_Window == null)
		{
			Console.WriteLine("? no open window " + i_Window);
			return;
		}
		MethodInfo l_Method = null;
		for (Type t = l_Window.GetType(); t != null && l_Method == null; t = t.BaseType)
		{
			l_Method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
				.FirstOrDefault(m => m.Name == i_Handler && m.GetParameters().Length == i_Args.Length);
		}
		if (l_Method == null)
		{
			Console.WriteLine("? no handler " + i_Handler + " on " + i_Window);
			return;
		}
		object[] l_Args = i_Args.Select((a, i) => Convert(a, l_Method.GetParameters()[i].ParameterType, l_Window.gameObject)).ToArray();
		object l_Result = l_Method.Invoke(l_Window, l_Args);
		if (l_Result is System.Collections.IEnumerator l_Routine)
		{
			l_Window.StartCoroutine(l_Routine);
		}
	}

	static object Convert(string i_Arg, Type i_Type, GameObject i_Root)
	{
		if (i_Type.IsEnum) return Enum.Parse(i_Type, i_Arg);
		if (i_Type == typeof(GameObject)) return Find(i_Arg, i_Root);
		if (typeof(Component).IsAssignableFrom(i_Type)) return Find(i_Arg, i_Root).GetComponent(i_Type);
		return System.Convert.ChangeType(i_Arg, i_Type, System.Globalization.CultureInfo.InvariantCulture);
	}

	/// <summary>An active object of that name: under i_Root, or anywhere on the screen, top window first.</summary>
	static GameObject Find(string i_Name, GameObject i_Root = null)
	{
		var l_Roots = i_Root != null ? new[] { i_Root } : Engine.Roots.ToArray();
		foreach (GameObject l_Root in l_Roots)
		{
			Transform l_Found = l_Root.GetComponentsInChildren<Transform>().LastOrDefault(t => t.name == i_Name);
			if (l_Found != null) return l_Found.gameObject;
		}
		throw new ArgumentException("no object named " + i_Name);
	}

	/// <summary>The open windows, top first, with the texts they show.</summary>
	static void PrintScreen()
	{
		Console.WriteLine("== screen (" + Engine.SceneName + ")");
		foreach (BaseWindow l_Window in WindowManager.Instance.GetAllWindows().Reverse())
		{
			if (l_Window == null) continue;
			Console.WriteLine("[" + l_Window.GetType().Name + "] " + l_Window.CurrentState);
			foreach (TMP_Text l_Text in l_Window.GetComponentsInChildren<TMP_Text>())
			{
				if (!string.IsNullOrEmpty(l_Text.text)) Console.WriteLine("  " + l_Text.name + ": " + l_Text.text.Replace("\n", " / "));
			}
			foreach (UnityEngine.UI.Text l_Text in l_Window.GetComponentsInChildren<UnityEngine.UI.Text>())
			{
				if (!string.IsNullOrEmpty(l_Text.text)) Console.WriteLine("  " + l_Text.name + ": " + l_Text.text.Replace("\n", " / "));
			}
		}
		if (Engine.OpenedURL != null) Console.WriteLine("(opened " + Engine.OpenedURL + ")");
	}
}
