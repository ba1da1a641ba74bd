/*
 * Holds serialized min and max bounds; subclasses map a ratio to a value, and GetValue() with no
 * argument returns the value at ratio 0.
 */
using UnityEngine;

[System.Serializable]
public abstract class RangeGeneric<T>
{
    [SerializeField]
    protected T m_Min, m_Max;

    public abstract T GetValue(float i_Ratio);

    protected RangeGeneric(){}

    public T GetValue() { return GetValue(0); }
}
