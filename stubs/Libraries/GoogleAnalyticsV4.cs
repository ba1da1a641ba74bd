// Stand-in for the Google Analytics v4 Unity plugin (GoogleAnalyticsV4, HitBuilder<T>, EventHitBuilder, AppViewHitBuilder): records the hits it is given and writes them to analytics.txt.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

/// <summary>The tracker. Each hit is kept in m_Hits as Measurement Protocol parameters ("t" type, "ec", "ea", "el", "ev", "cd", "cd7"...) and appended to analytics.txt in the persistent data folder, one line a hit.</summary>
public class GoogleAnalyticsV4 : MonoBehaviour
{
	[System.NonSerialized] public readonly List<Dictionary<string, string>> m_Hits = new List<Dictionary<string, string>>();

	/// <summary>Sets the tracker up from its inspector settings; nothing to set here.</summary>
	public void InitializeTracker() { }

	public void StartSession() => Record(new Dictionary<string, string> { ["t"] = "event", ["sc"] = "start" });

	public void StopSession() => Record(new Dictionary<string, string> { ["t"] = "event", ["sc"] = "end" });

	public void LogEvent(string i_Category, string i_Action, string i_Label, long i_Value) =>
		LogEvent(new EventHitBuilder().SetEventCategory(i_Category).SetEventAction(i_Action).SetEventLabel(i_Label).SetEventValue(i_Value));

	public void LogEvent(EventHitBuilder i_Builder) => Record(new Dictionary<string, string>(i_Builder.m_Parameters) { ["t"] = "event" });

	public void LogScreen(AppViewHitBuilder i_Builder) => Record(new Dictionary<string, string>(i_Builder.m_Parameters) { ["t"] = "screenview" });

	/// <summary>Keeps the hit and writes it as a line of its parameters, tab-separated.</summary>
	void Record(Dictionary<string, string> i_Hit)
	{
		m_Hits.Add(i_Hit);
		File.AppendAllText(Path.Combine(Application.persistentDataPath, "analytics.txt"), string.Join("\t", i_Hit.Select(p => p.Key + "=" + p.Value)) + "\n");
	}
}

/// <summary>Collects a hit's parameters.</summary>
public abstract class HitBuilder<T>
{
	internal readonly Dictionary<string, string> m_Parameters = new Dictionary<string, string>();

	protected T Set(string i_Key, string i_Value)
	{
		m_Parameters[i_Key] = i_Value;
		return (T)(object)this;
	}

	public T SetCustomDimension(int i_Index, string i_Value) => Set("cd" + i_Index, i_Value);
}

public class EventHitBuilder : HitBuilder<EventHitBuilder>
{
	public EventHitBuilder SetEventCategory(string i_Category) => Set("ec", i_Category);
	public EventHitBuilder SetEventAction(string i_Action) => Set("ea", i_Action);
	public EventHitBuilder SetEventLabel(string i_Label) => Set("el", i_Label);
	public EventHitBuilder SetEventValue(long i_Value) => Set("ev", i_Value.ToString());
}

public class AppViewHitBuilder : HitBuilder<AppViewHitBuilder>
{
	public AppViewHitBuilder SetScreenName(string i_Name) => Set("cd", i_Name);
}
