/*
 * Maps world and level pairs to lists of reward item IDs that are set in the inspector. Awake
 * copies the list into a dictionary keyed by Level for lookups. GetLevelReward turns the IDs into
 * circuit piece items through the data manager. GetPieceLevelUnlock searches the raw list in the
 * other direction, from an item to its level.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class LevelRewardManager : DRAVATRO.Singleton<LevelRewardManager>
{
	[Serializable]
	public class Level
	{
		public int m_World;
		public int m_Level;

		public override int GetHashCode()
		{
			// World 2, level 5 hashes to 205; world 1, level 100 and world 2, level 0 both hash to
			// 200, but Equals still tells them apart.
			return m_World * 100 + m_Level;
		}

		public override bool Equals(System.Object obj)
		{
			return Equals(obj as Level);
		}
		public bool Equals(Level obj) 
		{
			// Value equality lets a freshly built Level find a key stored in the dictionary.
			return obj != null && obj.m_World == m_World && obj.m_Level == m_Level;
		}
	}

	[Serializable]
	public class LevelReward
	{
		public Level m_LevelObj;
		public List<string> m_ListRewardUniqueID;
	}

	public List<LevelReward> m_LevelRewardsList;

	Dictionary<Level, List<string>> m_LevelRewardsDico = new Dictionary<Level, List<string>>();

	public override void Awake() 
	{
		DRAVATRO.Singleton<LevelRewardManager>.m_DontDestroyOnLoad = true;
		base.Awake();
		FillLevelRewardDico();
	}

	void FillLevelRewardDico()
	{
		for(int i = 0; i < m_LevelRewardsList.Count; i++)
		{
			LevelReward tempLevelReward = m_LevelRewardsList[i];
			// Dictionary.Add throws on a duplicate world and level pair, and on a null level
			// object.
			m_LevelRewardsDico.Add(tempLevelReward.m_LevelObj, tempLevelReward.m_ListRewardUniqueID);
		}
	}

	public bool IsLevelHasReward(int i_World, int i_Level)
	{
		Level keyObj = new Level();
		keyObj.m_World = i_World;
		keyObj.m_Level = i_Level;
		return m_LevelRewardsDico.ContainsKey(keyObj);
	}

	public List<CircuitPieceItem> GetLevelReward(int i_World, int i_Level)
	{
		if(IsLevelHasReward(i_World, i_Level))
		{
			Level keyObj = new Level();
			keyObj.m_World = i_World;
			keyObj.m_Level = i_Level;

			List<string> itemIDs;
			if(m_LevelRewardsDico.TryGetValue(keyObj, out itemIDs))
			{
				// Returns null, never an empty list, both when the ID list is empty and when no ID
				// resolves to a piece.
				if(itemIDs.Count == 0)
					return null;
				List<CircuitPieceItem> listPieces = new List<CircuitPieceItem>();
				for(int i = 0; i < itemIDs.Count; i++)
				{
					CircuitPieceItem tempPieceItem = DataManager.Instance.m_CircuitPieceData.GetCircuitPiece(itemIDs[i]);
					if(tempPieceItem != null)
						listPieces.Add(tempPieceItem);
				}
				if(listPieces.Count != 0)
					return listPieces;
			}
		}
		return null;
	}

	public Level GetPieceLevelUnlock(UnlockableItem i_Item)
	{
		string itemID = i_Item.m_UniqueID;
		// Scans in list order and returns the first level whose reward list holds the item's ID,
		// or null if none does.
		for(int i = 0; i < m_LevelRewardsList.Count; ++i)
		{
			for(int j = 0; j < m_LevelRewardsList[i].m_ListRewardUniqueID.Count; j++)
			{
				if(m_LevelRewardsList[i].m_ListRewardUniqueID[j] == itemID)
				{
					return m_LevelRewardsList[i].m_LevelObj;
				}
			}
		}
		return null;
	}
}
