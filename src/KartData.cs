/*
 * Asset listing karts, with lookups by unique ID, unlock state and unlock code; single lookups
 * return the first match or null.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;


[CreateAssetMenu(fileName = "VehicleData", menuName= "Data/Create Vehicle Data")]
public class KartData : ScriptableObject
{
	public List<KartItem> m_KartList;

	public KartItem GetKart(string i_UniqueID)
	{
		for (int i = m_KartList.Count, j = 0; j < i; j++)
			if (m_KartList[j].m_UniqueID == i_UniqueID)
				return m_KartList[j];
		return null;
	}

	public List<KartItem> GetKartUnlockState(UnlockState i_UnlockState)
	{
		List<KartItem> _VehicleList = new List<KartItem>();
		for (int i = m_KartList.Count, j = 0; j < i; j++)
			if(m_KartList[j].m_UnlockState == i_UnlockState)
				_VehicleList.Add(m_KartList[j]);
		return _VehicleList;
	}

	public KartItem GetKartByCode(string i_Code)
	{
			// Ignores case, and only checks items whose unlock state is ByCode.
			foreach (KartItem _Item in m_KartList)
					if (_Item.m_UnlockState == UnlockState.ByCode && _Item.m_Code.ToLower() == i_Code.ToLower())
							return _Item;
			return null;
	}
}
