using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Settings of the native plugins by section and key, read once from the text asset
/// Resources/PluginPlatformData: "[Section]" lines open a section, "Key=Value" lines fill it,
/// lines starting with '#' are comments.
/// </summary>
public class PluginPlatformData
{
	public const string RESOURCE_PATH = "PluginPlatformData";

	private static PluginPlatformData	m_Instance;

	private Dictionary<string, Dictionary<string, string>>	m_Sections	= new Dictionary<string, Dictionary<string, string>>();

	public static PluginPlatformData Instance
	{
		get
		{
			if (m_Instance == null)
			{
				m_Instance = new PluginPlatformData(Resources.Load<TextAsset>(RESOURCE_PATH).text);
			}
			return m_Instance;
		}
	}

	private PluginPlatformData(string i_Text)
	{
		Dictionary<string, string> lSection = null;
		foreach (string lRawLine in i_Text.Split('\n'))
		{
			string lLine = lRawLine.Trim();
			int lSplit = lLine.IndexOf('=');
			if (lLine.StartsWith("[") && lLine.EndsWith("]"))
			{
				lSection = new Dictionary<string, string>();
				m_Sections[lLine.Substring(1, lLine.Length - 2)] = lSection;
			}
			else if (lSection != null && !lLine.StartsWith("#") && lSplit > 0)
			{
				lSection[lLine.Substring(0, lSplit).Trim()] = lLine.Substring(lSplit + 1).Trim();
			}
		}
	}

	/// <summary>The value of i_Key in i_Section; an empty string when either is missing.</summary>
	public string GetData(string i_Section, string i_Key)
	{
		Dictionary<string, string> lSection;
		string lValue;
		if (m_Sections.TryGetValue(i_Section, out lSection) && lSection.TryGetValue(i_Key, out lValue))
		{
			return lValue;
		}
		return string.Empty;
	}
}
