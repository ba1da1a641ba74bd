/*
 * Serializable base entry pairing a unique ID with a loadable prefab and an editor order value,
 * inherited by the unlockable item types.
 */
using UnityEngine;

[System.Serializable]
public class PrefabItem
{
	public enum Result
	{
		Draw,
		Hide,
		MoveUp,
		MoveDown,
		Remove
	}

	public string m_UniqueID;
	public ResourcesAsset m_Prefab = new ResourcesAsset();
	public int m_EditorOrder = 0;
}
