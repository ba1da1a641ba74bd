/*
 * Prefab entry extended with its unlock state, the code matched by the ByCode lookups, the release
 * it ships in and a cost that defaults to 100.
 */
using UnityEngine;

[System.Serializable]
public class UnlockableItem : PrefabItem
{
	public enum Release
	{
		Launch,
		Update1,
		Update2,
		Update3
	}	

	public UnlockState m_UnlockState;
	public string m_Code;
	public Release m_Release;
	public int m_Cost = 100;
}
