/// <summary>
/// Each read draws an int; Unity's integer Range excludes the max, so bounds of 1 and 4 yield 1, 2
/// or 3.
/// </summary>
[System.Serializable]
public class RandomInt : RandomGeneric<int>
{
    public RandomInt(int i_Min, int i_Max) : base(i_Min, i_Max) {}
    public override int value { get { return UnityEngine.Random.Range(m_MinValue, m_MaxValue); } }
}
