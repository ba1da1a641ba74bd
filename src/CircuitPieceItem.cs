/*
 * Unlockable circuit piece tagged with a piece type and a theme, which defaults to ThemeType.ALL.
 */
using UnityEngine;
using DRAVATRO;


[System.Serializable]
public class CircuitPieceItem : UnlockableItem
{
	public PieceType m_PieceType;
	public ThemeType m_PieceTheme = ThemeType.ALL;
}
