/*
 * Interpolates, then rounds: min 0, max 3 and ratio 0.5 give 1.5, which rounds to 2.
 */
using UnityEngine;

[System.Serializable]
public class RangeInt : RangeGeneric<int>
{
    public override int GetValue(float i_Ratio) { return Mathf.RoundToInt(Mathf.Lerp(m_Min, m_Max, i_Ratio)); }
}
