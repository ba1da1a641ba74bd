/*
 * Asset holding the title and message templates for help screens, plus one entry per help text
 * that pairs a sprite with the release it belongs to.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "HelpData", menuName= "Data/Create Help Data")]
public class HelpData : ScriptableObject
{
	[System.Serializable]
	public class Info
	{
		public Sprite m_Sprite;
		public UnlockableItem.Release m_Release;
	}

	public string m_TitleTemplate;
	public string m_MessageTemplate;

	[Tooltip("Follow order of help texts in Localization.xlxs")]
	public Info[] m_Helps;

}
