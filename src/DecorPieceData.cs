/*
 * Asset listing decor pieces, with linear lookups by unlock state, theme, unlock code, unique ID
 * or instance name. Single lookups return the first match in list order, or null; filters return a
 * new list, which may be empty.
 */
using UnityEngine;
using System.Collections.Generic;

[CreateAssetMenu(fileName = "DecorPieceData", menuName= "Data/Create Decor Piece Data")]
public class DecorPieceData : ScriptableObject
{
	public List<DecorPieceItem> m_DecorPieceDatas = new List<DecorPieceItem>();

	public List<DecorPieceItem> GetDecorPieceByUnlock(UnlockState i_UnlockState)
	{
		List<DecorPieceItem> _List = new List<DecorPieceItem>();
		foreach (DecorPieceItem _Item in m_DecorPieceDatas)
			if (_Item.m_UnlockState == i_UnlockState)
				_List.Add(_Item);
		return _List;
	}

	public List<DecorPieceItem> GetDecorPieceByTheme(ThemeType i_ThemeType)
	{
		List<DecorPieceItem> _List = new List<DecorPieceItem>();
		foreach (DecorPieceItem _Item in m_DecorPieceDatas)
			if(_Item.m_Theme == i_ThemeType)
				_List.Add(_Item);
		return _List;
	}

	public DecorPieceItem GetDecorPieceByCode(string i_Code)
	{
		// Only ByCode items are compared, ignoring case.
		foreach (DecorPieceItem _Item in m_DecorPieceDatas)
			if (_Item.m_UnlockState == UnlockState.ByCode && _Item.m_Code.ToLower()== i_Code.ToLower())
				return _Item;
		return null;
	}

	public ResourcesAsset GetDecorPiecePrefab(string i_UniqueID)
	{
		// Iterates through the PrefabItem base, since only the ID and prefab are read.
		foreach (PrefabItem _Item in m_DecorPieceDatas)
			if (_Item.m_UniqueID == i_UniqueID)
				return _Item.m_Prefab;
		return null;
	}

	public string GetDecorPieceUniqueID(string i_Name)
	{
		foreach (PrefabItem _Item in m_DecorPieceDatas)
			if(i_Name.Contains(_Item.m_Prefab.GetName()))
				return _Item.m_UniqueID;
		return null;
	}

	public DecorPieceItem GetDecorPiece(string i_UniqueID)
	{
		foreach (DecorPieceItem _Item in m_DecorPieceDatas)
			if (_Item.m_UniqueID == i_UniqueID)
				return _Item;
		return null;
	}
}
