/*
 * Asset for one level: the saved circuit, its power-up placements and the intro camera pose, which
 * defaults to the origin with no rotation.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "LevelData", menuName= "Data/Create Level Data")]
public class LevelData : ScriptableObject
{
	public CircuitSave m_CircuitData = new CircuitSave();
	public System.Collections.Generic.List<PowerUpSave> m_PowerUpList = new System.Collections.Generic.List<PowerUpSave>();

	public Vector3 m_CameraIntroBPosition = Vector3.zero;
	public Quaternion m_CameraIntroBRotation = Quaternion.identity;
}
