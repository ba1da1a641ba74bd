/*
 * Asset listing circuit pieces, with linear lookups by unique ID, piece type, unlock state or
 * unlock code. Single lookups return the first match in list order, or null; filters return a new
 * list, which is empty when nothing matches.
 */
using UnityEngine;
using System.Collections.Generic;

[CreateAssetMenu(fileName = "CircuitPieceData", menuName= "Data/Create Circuit Piece Data")]
public class CircuitPieceData : ScriptableObject
{
	public List<CircuitPieceItem> m_CircuitPieceDatas = new List<CircuitPieceItem>();

	public CircuitPieceItem GetCircuitPiece(string i_UniqueID)
	{
		foreach (CircuitPieceItem _Item in m_CircuitPieceDatas)
			if (_Item.m_UniqueID == i_UniqueID)
				return _Item;
		return null;
	}

	public List<CircuitPieceItem> GetCircuitPieceByType(PieceType i_PieceType)
	{
		List <CircuitPieceItem> _List = new List<CircuitPieceItem>();
		foreach (CircuitPieceItem _Item in m_CircuitPieceDatas)
			if(_Item.m_PieceType == i_PieceType)
				_List.Add(_Item);
		return _List;
	}

	public List<CircuitPieceItem> GetCircuitPieceByUnlock(UnlockState i_UnlockState)
	{
		List<CircuitPieceItem> _List = new List<CircuitPieceItem>();
		foreach (CircuitPieceItem _Item in m_CircuitPieceDatas)
			if(_Item.m_UnlockState == i_UnlockState)
				_List.Add(_Item);
		return _List;
	}

	public CircuitPieceItem GetCircuitPieceByCode(string i_Code)
	{
		// Only ByCode items are compared, ignoring case, so 'ABC' matches a stored 'abc'.
		foreach (CircuitPieceItem _Item in m_CircuitPieceDatas)
			if (_Item.m_UnlockState == UnlockState.ByCode && _Item.m_Code.ToLower() == i_Code.ToLower())
				return _Item;
		return null;
	}
}
