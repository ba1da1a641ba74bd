/*
 * check is true when a draw between 0 and 1 exceeds m_Odds, so 0.3 gives true about 70% of the
 * time.
 */
using UnityEngine;

[System.Serializable]
public struct RandomOdds
{
    [SerializeField, Range(0, 1)]
    float m_Odds;

    public bool check
    {
        get
        {
            return UnityEngine.Random.Range(0f, 1f) > m_Odds;
        }
    }
}
