using UnityEngine;

// Add this script on each circuit prefab at the track side you'd like to change
// the camera properties.
public class CircuitPieceCameraData : MonoBehaviour {
    /// <summary>
    /// Only the fields are shown here; how each modifier is applied, and whether reverse driving
    /// reads them, is decided by the camera code that looks this component up.
    /// </summary>
    public float m_FOVModifier;
    public float m_WantedCamera_Y;
    public Vector3 m_OffsetModifier = Vector3.zero;
    public Quaternion m_RotationModifier = Quaternion.identity;
    public bool m_LookAtRotation;
    public float m_LerpSpeed = 0.05f;
    public bool m_SameSettingForReverse = true;
    public float m_LaneOffsetMultiplier = 1.0f;
}
