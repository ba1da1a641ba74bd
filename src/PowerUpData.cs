/*
 * Asset mapping power-up IDs to prefabs, and instance names back to IDs.
 */
using UnityEngine;
using System.Collections.Generic;

[CreateAssetMenu(fileName = "PowerUpData", menuName= "Data/Create PowerUp Data")]
public class PowerUpData : ScriptableObject
{
	public List<PrefabItem> m_PowerUpDatas = new List<PrefabItem>();

	public ResourcesAsset GetPowerUpPrefab(string i_UniqueID)
	{
		foreach (PrefabItem _Item in m_PowerUpDatas)
			if (_Item.m_UniqueID == i_UniqueID)
				return _Item.m_Prefab;
		return null;
	}

	public string GetPowerUpUniqueID(string i_Name)
	{
		// Matches when the prefab name is contained in i_Name; the first entry in list order wins.
		foreach (PrefabItem _Item in m_PowerUpDatas)
			if(i_Name.Contains(_Item.m_Prefab.GetName()))
				return _Item.m_UniqueID;
		return null;
	}
}
