/*
 * Holds a serialized min and max pair; subclasses define value, which yields a new random draw
 * each time it is read.
 */
using UnityEngine;
public abstract class RandomGeneric<T>
{
    [SerializeField]
    protected T m_MinValue, m_MaxValue;
    public abstract T value { get; }

    public RandomGeneric(T i_Min, T i_Max)
    {
        m_MinValue = i_Min;
        m_MaxValue = i_Max;
    }
    public T min { get { return m_MinValue; } }
    public T max { get { return m_MaxValue; } }
}
