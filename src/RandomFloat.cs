/// <summary>
/// Each read of value draws a new float between m_MinValue and m_MaxValue, both ends included.
/// </summary>
[System.Serializable]
public class RandomFloat : RandomGeneric<float>
{
    public RandomFloat(float i_Min, float i_Max) : base(i_Min, i_Max) { }
    public override float value { get { return UnityEngine.Random.Range(m_MinValue, m_MaxValue); } }
}
