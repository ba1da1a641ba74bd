/*
 * Maps a ratio to a float between m_Min and m_Max; Mathf.Lerp clamps ratios outside 0 to 1.
 */
using UnityEngine;

[System.Serializable]
public class RangeFloat : RangeGeneric<float>
{
    public override float GetValue(float i_Ratio) { return Mathf.Lerp(m_Min, m_Max, i_Ratio); }
}
