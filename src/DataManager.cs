/*
 * Scene singleton holding the shared piece and power-up data, the road material with its emission
 * color, and a hit point count that defaults to 3.
 */
using UnityEngine;

public class DataManager : DRAVATRO.Singleton<DataManager>
{
	[Header("Data")]
	public CircuitPieceData m_CircuitPieceData;
	public DecorPieceData 	m_DecorPieceData;
	public PowerUpData 		m_PowerUpData;

	[Header("Circuit Piece Material")]
	public Material 		m_RoadMaterial;
	public Color 			m_RoadColorEmission = new Color(0.7f, 0.7f, 0.7f, 1);

	[Header("Game Values")]
	public int				m_HitPoint = 3;
}
