/*
 * Unlockable decor piece tagged with the theme that GetDecorPieceByTheme filters on.
 */
using UnityEngine;
using DRAVATRO;

[System.Serializable]
public class DecorPieceItem : UnlockableItem
{
	public ThemeType m_Theme;
}
