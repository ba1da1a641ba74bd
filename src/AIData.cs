/*
 * Holds AI tuning for each difficulty tier and picks the tier for a kart from its distance to the
 * player. OnEnable finds the tier flagged m_Center. GetTier scans the tiers below it from the
 * lowest up and those above it from the highest down, and falls back to the center tier.
 * m_ResultTier is kept separately for the result phase.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "AIData", menuName= "Data/Create AI Data")]
public class AIData : ScriptableObject
{
	[System.Serializable]
	public class AdaptiveTier
	{
		[HideInInspector]
		public string m_Name;

		public RangeFloat m_DistanceFromPlayer;

		[Range(0.0f, 2.0f)]
		public float m_MaxSpeedModifier;

		public RandomOdds m_EjectionProbability;

		public RandomFloat m_DriftHandling;

		public RandomOdds m_PerilFailure;

		public RandomOdds m_PowerUpCollection;

		public bool m_Center = false;
	}

	[Header("In Game")]
	public AdaptiveTier[] m_Tiers;
	public RangeFloat m_BoostEfficiency;
	public RangeFloat m_Combativeness;

	[Header("In Result")]
	public AdaptiveTier m_ResultTier;
	private int m_CenterTier = 0;

	void OnEnable()
	{
		// The last flagged tier wins; if no tier is flagged, index 0 is the center.
		for(int i = 0; i < m_Tiers.Length; i++)
			if(m_Tiers[i].m_Center)
				m_CenterTier = i;
	}

	/// <summary>
	/// Thresholds come from each tier's m_DistanceFromPlayer for i_AIStrength. Take five tiers with
	/// center 2 and thresholds -20, -5, (center), 5, 20: a distance of 8 fails 8 &lt; -20 and 8
	/// &lt; -5, then fails 8 &gt; 20 and passes 8 &gt; 5, so tier 3 is returned.
	/// </summary>
	public AdaptiveTier GetTier(float i_Distance, float i_AIStrength)
	{
		// Search for a lower tier AI

		for (int i = 0; i < m_CenterTier; i++)
		{
			float i_MaxDistanceFromPlayer = m_Tiers[i].m_DistanceFromPlayer.GetValue(i_AIStrength);
			if (i_Distance < i_MaxDistanceFromPlayer)
				return m_Tiers[i];
		}

		// Search for a higher tier AI

		for (int i = m_Tiers.Length - 1; i > m_CenterTier; i--)
		{
			float i_MaxDistanceFromPlayer = m_Tiers[i].m_DistanceFromPlayer.GetValue(i_AIStrength);
			if (i_Distance > i_MaxDistanceFromPlayer)
				return m_Tiers[i];
		}

		return m_Tiers[m_CenterTier];
	}
}
