// Stand-in for the Unity player loop (UnityEngine.StandIn): the host steps frames; lifecycle messages, coroutines, Invoke and Destroy run here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine.StandIn
{
	/// <summary>The host's handle on the engine: step frames, reach the scene, focus, pause and quit.</summary>
	public static class Engine
	{
		internal sealed class InvokeEntry { internal MonoBehaviour m_Owner; internal string m_Method; internal float m_Time, m_Rate; }

		internal static readonly List<GameObject> s_Objects = new List<GameObject>();
		internal static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
		internal static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();
		internal static readonly List<AsyncOperation> s_PendingOps = new List<AsyncOperation>();
		static readonly List<(Object m_Obj, float m_Time)> s_Destroys = new List<(Object, float)>();
		static readonly Dictionary<(Type, string), MethodInfo> s_Methods = new Dictionary<(Type, string), MethodInfo>();
		static float s_FixedAccum;
		static int s_FixedCount;
		enum Phase { Fixed, Update, EndOfFrame }

		/// <summary>Folder of the Resources files (default: Resources beside the program).</summary>
		public static string ResourcesPath { get; set; } = System.IO.Path.Combine(AppContext.BaseDirectory, "Resources");
		/// <summary>The name of the scene last loaded with LoadSceneMode.Single ("" at launch).</summary>
		public static string SceneName => SceneManager.s_Active;
		/// <summary>Set by Application.Quit.</summary>
		public static bool QuitRequested { get; set; }
		/// <summary>The last URL given to Application.OpenURL.</summary>
		public static string OpenedURL { get; set; }
		/// <summary>Scene objects without a parent, in creation order.</summary>
		public static IEnumerable<GameObject> Roots => s_Objects.Where(g => Object.IsAlive(g) && g.transform.parent == null).ToArray();

		/// <summary>Destroys everything and restarts the clock, the prefs cache and the loader cache.</summary>
		public static void Reset()
		{
			for (int i = 0; i < 3; i++) foreach (GameObject l_Go in Roots) DestroyNow(l_Go);
			s_Objects.Clear(); s_Coroutines.Clear(); s_Invokes.Clear(); s_PendingOps.Clear(); s_Destroys.Clear();
			s_FixedAccum = 0f; s_FixedCount = 0;
			Time.m_Time = Time.m_DeltaTime = Time.m_UnscaledTime = Time.m_UnscaledDeltaTime = Time.m_FixedTime = Time.m_LevelLoadTime = 0f;
			Time.frameCount = 0; Time.timeScale = 1f; Time.m_InFixed = false;
			PlayerPrefs.s_Values = null;
			Loader.Clear();
			SceneManager.s_Active = "";
			QuitRequested = false; OpenedURL = null;
			InputHost.Reset();
		}

		/// <summary>Runs one frame: fixed steps, Start, Update, Invoke, coroutines, LateUpdate, end of frame, scene loads, destroys.</summary>
		public static void Step(float i_DeltaTime = 1f / 30f)
		{
			Time.frameCount++;
			Time.m_UnscaledDeltaTime = i_DeltaTime;
			Time.m_UnscaledTime += i_DeltaTime;
			Time.m_DeltaTime = i_DeltaTime * Time.timeScale;
			Time.m_Time += Time.m_DeltaTime;
			s_FixedAccum += Time.m_DeltaTime;
			while (s_FixedAccum >= Time.fixedDeltaTime - 1e-5f)
			{
				s_FixedAccum -= Time.fixedDeltaTime;
				Time.m_FixedTime += Time.fixedDeltaTime;
				Time.m_InFixed = true;
				RunStarts();
				Broadcast("FixedUpdate");
				Physics.StepTriggers();
				s_FixedCount++;
				Resume(Phase.Fixed);
				Time.m_InFixed = false;
			}
			RunStarts();
			Broadcast("Update");
			RunInvokes();
			Resume(Phase.Update);
			RunStarts();
			Broadcast("LateUpdate");
			Resume(Phase.EndOfFrame);
			foreach (AsyncOperation l_Op in s_PendingOps.ToArray()) { s_PendingOps.Remove(l_Op); l_Op.m_OnActivate(); l_Op.Finish(); }
			Input.EndFrame();
			foreach (var l_D in s_Destroys.ToArray())
				if (l_D.m_Time <= Time.m_Time) { s_Destroys.Remove(l_D); DestroyNow(l_D.m_Obj); }
		}

		/// <summary>Steps frames of i_DeltaTime for i_Seconds.</summary>
		public static void Advance(float i_Seconds, float i_DeltaTime = 1f / 30f)
		{
			for (int i = (int)Math.Ceiling(i_Seconds / i_DeltaTime - 1e-4); i > 0; i--) Step(i_DeltaTime);
		}

		/// <summary>Sends OnApplicationPause(paused) to live components.</summary>
		public static void Pause(bool i_Paused) => SendAll("OnApplicationPause", i_Paused);
		/// <summary>Sends OnApplicationFocus(focused) to live components.</summary>
		public static void Focus(bool i_Focused) => SendAll("OnApplicationFocus", i_Focused);
		/// <summary>Sends OnApplicationQuit to live components, then destroys every object (OnDisable, OnDestroy) as Unity does at quit.</summary>
		public static void Quit()
		{
			SendAll("OnApplicationQuit", null);
			foreach (GameObject l_Go in Roots) DestroyNow(l_Go);
		}

		static void SendAll(string i_Method, object i_Arg)
		{
			foreach (GameObject l_Go in s_Objects.ToArray())
				if (l_Go.m_Live) foreach (Component l_C in l_Go.m_Components.ToArray()) if (Object.IsAlive(l_C)) Call(l_C, i_Method, i_Arg);
		}

		internal static void Register(GameObject i_Go) => s_Objects.Add(i_Go);

		// ---- messages by reflection ----

		/// <summary>The most derived instance method of that name with 0 or 1 parameters, any access level.</summary>
		internal static MethodInfo FindMethod(Type i_Type, string i_Name)
		{
			if (s_Methods.TryGetValue((i_Type, i_Name), out MethodInfo l_M)) return l_M;
			for (Type l_T = i_Type; l_T != null && l_M == null; l_T = l_T.BaseType)
				l_M = l_T.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(m => m.Name == i_Name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition).OrderBy(m => m.GetParameters().Length).FirstOrDefault();
			return s_Methods[(i_Type, i_Name)] = l_M;
		}

		/// <summary>Calls the method if declared; exceptions are logged as Unity does. An IEnumerator result runs as a coroutine.</summary>
		internal static bool Call(object i_Target, string i_Method, object i_Arg = null)
		{
			MethodInfo l_M = FindMethod(i_Target.GetType(), i_Method);
			if (l_M == null) return false;
			object l_Result = Invoke(i_Target, l_M, i_Arg);
			if (l_Result is IEnumerator l_Routine && i_Target is MonoBehaviour l_Mb) StartCoroutine(l_Mb, l_Routine, null);
			return true;
		}

		/// <summary>Calls a method by name and returns its result (StartCoroutine(string)).</summary>
		internal static object CallMethod(object i_Target, string i_Method, object i_Arg)
		{
			MethodInfo l_M = FindMethod(i_Target.GetType(), i_Method);
			if (l_M == null) { Debug.LogError("No method " + i_Method + " on " + i_Target.GetType().Name); return null; }
			return Invoke(i_Target, l_M, i_Arg);
		}

		static object Invoke(object i_Target, MethodInfo i_M, object i_Arg)
		{
			ParameterInfo[] l_Params = i_M.GetParameters();
			object[] l_Args = l_Params.Length == 0 ? null : new[] { i_Arg ?? (l_Params[0].ParameterType.IsValueType ? Activator.CreateInstance(l_Params[0].ParameterType) : null) };
			try { return i_M.Invoke(i_Target, l_Args); }
			catch (TargetInvocationException l_E) { Debug.LogException(l_E.InnerException); return null; }
		}

		/// <summary>SendMessage on one object: every component with the method (inactive objects get nothing).</summary>
		internal static bool Send(GameObject i_Go, string i_Method, object i_Arg)
		{
			if (!i_Go.activeInHierarchy) return false;
			bool l_Any = false;
			foreach (Component l_C in i_Go.m_Components.ToArray()) if (Object.IsAlive(l_C)) l_Any |= Call(l_C, i_Method, i_Arg);
			return l_Any;
		}

		// ---- lifecycle ----

		static bool IsEnabled(Component i_C) => !(i_C is Behaviour l_B) || l_B.m_CoreEnabled;

		/// <summary>Sends Awake (once) then OnEnable (if enabled) to a component of a live object.</summary>
		internal static void AwakeAndEnable(Component i_C)
		{
			if (!i_C.m_CoreAwoken) { i_C.m_CoreAwoken = true; Call(i_C, "Awake"); }
			if (!Object.IsAlive(i_C) || !i_C.m_GameObject.m_Live || !IsEnabled(i_C) || i_C.m_CoreOnEnabled) return;
			i_C.m_CoreOnEnabled = true;
			Call(i_C, "OnEnable");
		}

		static void Disable(Component i_C)
		{
			if (!i_C.m_CoreOnEnabled) return;
			i_C.m_CoreOnEnabled = false;
			Call(i_C, "OnDisable");
		}

		/// <summary>Brings the lifecycle of an object and its descendants in line with activeInHierarchy.</summary>
		internal static void RefreshActive(GameObject i_Go)
		{
			if (i_Go.m_IsAsset) return;
			foreach (GameObject l_Go in i_Go.Descendants(true).ToArray())
			{
				bool l_Now = Object.IsAlive(l_Go) && !l_Go.m_IsAsset && l_Go.activeInHierarchy;
				if (l_Now == l_Go.m_Live) continue;
				l_Go.m_Live = l_Now;
				foreach (Component l_C in l_Go.m_Components.ToArray())
				{
					if (!Object.IsAlive(l_C) || l_Go.m_Live != l_Now) continue;
					if (l_Now) AwakeAndEnable(l_C);
					else
					{
						Disable(l_C);
						if (l_C is MonoBehaviour l_Mb) StopCoroutines(l_Mb, c => true);
					}
				}
			}
		}

		internal static void RefreshEnabled(Behaviour i_B)
		{
			if (i_B.m_GameObject == null || !i_B.m_GameObject.m_Live) return;
			if (i_B.m_CoreEnabled) AwakeAndEnable(i_B);
			else Disable(i_B);
		}

		static IEnumerable<Component> LiveComponents()
		{
			foreach (GameObject l_Go in s_Objects.ToArray())
				if (l_Go.m_Live) foreach (Component l_C in l_Go.m_Components.ToArray())
					if (l_Go.m_Live && Object.IsAlive(l_C) && l_C.m_CoreOnEnabled) yield return l_C;
		}

		static void RunStarts()
		{
			foreach (Component l_C in LiveComponents())
				if (!l_C.m_CoreStarted && l_C.m_CoreOnEnabled) { l_C.m_CoreStarted = true; Call(l_C, "Start"); }
		}

		static void Broadcast(string i_Method)
		{
			foreach (Component l_C in LiveComponents())
				if (l_C.m_CoreStarted && l_C.m_CoreOnEnabled) Call(l_C, i_Method);
		}

		// ---- destroy ----

		internal static void ScheduleDestroy(Object i_Obj, float i_Delay) => s_Destroys.Add((i_Obj, Time.m_Time + i_Delay));

		/// <summary>Destroys now: OnDisable and OnDestroy, children with the parent; the objects then equal null.</summary>
		internal static void DestroyNow(Object i_Obj)
		{
			if (!Object.IsAlive(i_Obj)) return;
			if (i_Obj is GameObject l_Go)
			{
				GameObject[] l_All = l_Go.Descendants(true).ToArray();
				foreach (GameObject l_D in l_All) if (l_D.m_Live) { l_D.m_Live = false; foreach (Component l_C in l_D.m_Components.ToArray()) StopComponent(l_C); }
				foreach (GameObject l_D in l_All.Reverse()) foreach (Component l_C in l_D.m_Components.ToArray()) if (l_C.m_CoreAwoken) { l_C.m_CoreAwoken = false; Call(l_C, "OnDestroy"); }
				l_Go.transform.m_Parent?.m_Children.Remove(l_Go.transform);
				l_Go.transform.m_Parent = null;
				foreach (GameObject l_D in l_All)
				{
					l_D.m_CoreDestroyed = true;
					foreach (Component l_C in l_D.m_Components) l_C.m_CoreDestroyed = true;
					s_Objects.Remove(l_D);
				}
			}
			else if (i_Obj is Component l_C && !(i_Obj is Transform))
			{
				if (l_C.m_GameObject.m_Live) StopComponent(l_C);
				if (l_C.m_CoreAwoken) Call(l_C, "OnDestroy");
				l_C.m_CoreDestroyed = true;
				l_C.m_GameObject.m_Components.Remove(l_C);
			}
			else if (!(i_Obj is Transform)) i_Obj.m_CoreDestroyed = true;
		}

		static void StopComponent(Component i_C)
		{
			Disable(i_C);
			if (i_C is MonoBehaviour l_Mb) { StopCoroutines(l_Mb, c => true); s_Invokes.RemoveAll(i => i.m_Owner == l_Mb); }
		}

		// ---- Invoke ----

		internal static void AddInvoke(MonoBehaviour i_Owner, string i_Method, float i_Time, float i_Rate)
			=> s_Invokes.Add(new InvokeEntry { m_Owner = i_Owner, m_Method = i_Method, m_Time = Time.m_Time + i_Time, m_Rate = i_Rate });

		static void RunInvokes()
		{
			foreach (InvokeEntry l_I in s_Invokes.ToArray())
			{
				if (l_I.m_Time > Time.m_Time || !s_Invokes.Contains(l_I)) continue;
				if (l_I.m_Rate > 0f) l_I.m_Time += l_I.m_Rate; else s_Invokes.Remove(l_I);
				if (Object.IsAlive(l_I.m_Owner)) CallMethod(l_I.m_Owner, l_I.m_Method, null);
			}
		}

		// ---- coroutines ----

		/// <summary>Starts a coroutine and runs it to its first yield; refused when the object is inactive.</summary>
		internal static Coroutine StartCoroutine(MonoBehaviour i_Owner, IEnumerator i_Routine, string i_Method)
		{
			if (i_Routine == null) return null;
			if (i_Owner.m_GameObject == null || !i_Owner.m_GameObject.m_Live)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + i_Owner.name + "' is inactive!");
				return null;
			}
			Coroutine l_C = new Coroutine { m_Owner = i_Owner, m_Root = i_Routine, m_Method = i_Method };
			l_C.m_Stack.Push(i_Routine);
			s_Coroutines.Add(l_C);
			Run(l_C);
			return l_C;
		}

		internal static void StopCoroutines(MonoBehaviour i_Owner, Predicate<Coroutine> i_Match)
		{
			foreach (Coroutine l_C in s_Coroutines.ToArray())
				if (l_C.m_Owner == (object)i_Owner && i_Match(l_C)) { l_C.m_Done = true; s_Coroutines.Remove(l_C); }
		}

		/// <summary>Moves the coroutine on until it waits on something or ends.</summary>
		static void Run(Coroutine i_C)
		{
			while (!i_C.m_Done)
			{
				if (i_C.m_Stack.Count == 0)
				{
					i_C.m_Done = true;
					s_Coroutines.Remove(i_C);
					foreach (Coroutine l_Waiting in s_Coroutines.Where(c => c.m_Wait == i_C).ToArray()) Run(l_Waiting);
					return;
				}
				IEnumerator l_Top = i_C.m_Stack.Peek();
				bool l_More;
				try { l_More = l_Top.MoveNext(); }
				catch (Exception l_E) { Debug.LogException(l_E); i_C.m_Done = true; s_Coroutines.Remove(i_C); return; }
				if (i_C.m_Done) return;
				if (!l_More) { i_C.m_Stack.Pop(); continue; }
				object l_Yield = l_Top.Current;
				if (l_Yield is IEnumerator l_Nested && !(l_Yield is CustomYieldInstruction)) { i_C.m_Stack.Push(l_Nested); continue; }
				i_C.m_Wait = l_Yield;
				i_C.m_WaitFrame = Time.frameCount;
				i_C.m_WaitFixed = s_FixedCount;
				if (l_Yield is WaitForSeconds l_W) i_C.m_WaitUntil = Time.time + l_W.m_Seconds;
				return;
			}
		}

		static bool Ready(Coroutine i_C, Phase i_Phase)
		{
			switch (i_C.m_Wait)
			{
				case WaitForFixedUpdate _: return i_Phase == Phase.Fixed && s_FixedCount > i_C.m_WaitFixed;
				case WaitForEndOfFrame _: return i_Phase == Phase.EndOfFrame;
			}
			if (i_Phase != Phase.Update) return false;
			switch (i_C.m_Wait)
			{
				case WaitForSeconds _: return Time.time >= i_C.m_WaitUntil && Time.frameCount > i_C.m_WaitFrame;
				case Coroutine l_Other: return l_Other.m_Done;
				case AsyncOperation l_Op: return l_Op.isDone;
				case CustomYieldInstruction l_Custom: return !l_Custom.keepWaiting;
				default: return Time.frameCount > i_C.m_WaitFrame;
			}
		}

		static void Resume(Phase i_Phase)
		{
			foreach (Coroutine l_C in s_Coroutines.ToArray())
			{
				if (l_C.m_Done) continue;
				if (!Object.IsAlive(l_C.m_Owner) || !l_C.m_Owner.m_GameObject.m_Live) { l_C.m_Done = true; s_Coroutines.Remove(l_C); continue; }
				if (Ready(l_C, i_Phase)) Run(l_C);
			}
		}
	}
}
