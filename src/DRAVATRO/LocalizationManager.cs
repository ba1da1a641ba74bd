using System.Collections.Generic;
using UnityEngine;

namespace DRAVATRO
{
	/// <summary>
	/// Texts of the current language, read from the key=text table Resources/Languages/&lt;m_Language&gt;.
	/// A LocID's key is its enum name; a key missing from the table is returned as is, so it shows on screen.
	/// </summary>
	public class LocalizationManager : Singleton<LocalizationManager>
	{
		/// <summary>Resources folder of the language tables.</summary>
		public const string		LANGUAGES_PATH	= "Languages/";

		/// <summary>Name of the table to read, e.g. "en".</summary>
		public string			m_Language		= "en";

		private Dictionary<string, string>	m_Texts	= new Dictionary<string, string>();

		public override void Awake()
		{
			m_DontDestroyOnLoad = true;
			base.Awake();
			LoadTable(m_Language);
		}

		public string GetString(LocID i_ID)
		{
			return GetString(i_ID.ToString());
		}

		public string GetString(string i_Key)
		{
			string lText;
			return m_Texts.TryGetValue(i_Key, out lText) ? lText : i_Key;
		}

		/// <summary>
		/// One entry a line: the key, '=', then the text, where "\n" stands for a line break.
		/// Empty lines and lines starting with '#' are skipped.
		/// </summary>
		private void LoadTable(string i_Language)
		{
			m_Texts.Clear();
			TextAsset lTable = Resources.Load<TextAsset>(LANGUAGES_PATH + i_Language);
			if (lTable == null)
			{
				Debug.LogError("LocalizationManager: no language table " + LANGUAGES_PATH + i_Language);
				return;
			}

			foreach (string lRawLine in lTable.text.Split('\n'))
			{
				string lLine = lRawLine.TrimEnd('\r');
				int lSplit = lLine.IndexOf('=');
				if (lLine.StartsWith("#") || lSplit <= 0)
				{
					continue;
				}
				m_Texts[lLine.Substring(0, lSplit).Trim()] = lLine.Substring(lSplit + 1).Replace("\\n", "\n");
			}
		}
	}
}
