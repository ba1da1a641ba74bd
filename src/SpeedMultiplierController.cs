using UnityEngine;

[System.Serializable]
public class SpeedMultiplier
{
	public SpeedMultiplierType		m_Type;
	public float					m_Time = -1;
	public float					m_SpeedBoost = 1;
}

public class SpeedMultiplierController 
{
	SpeedMultiplier[]	m_SpeedMultipliers;
	Kart				m_Vehicle;
	float				m_BoosterMultiplier = 1;


	public SpeedMultiplierController(Kart i_Vehicle, float i_BoosterMultiplier)
	{
		m_Vehicle = i_Vehicle;
		m_SpeedMultipliers = new SpeedMultiplier[(int)SpeedMultiplierType.COUNT];
		for (int i = 0; i < m_SpeedMultipliers.Length; ++i)
		{
			m_SpeedMultipliers[i] = new SpeedMultiplier();
			m_SpeedMultipliers[i].m_Type = (SpeedMultiplierType)i;
			m_SpeedMultipliers[i].m_Time = -1f;
		}

		if ( BoosterManager.Instance.HasBoosterActivate(BoosterType.Energize) && i_Vehicle.IsPlayer )
		{
			m_BoosterMultiplier = i_BoosterMultiplier;
		}
		else
		{
			m_BoosterMultiplier = 1;
		}
	}

	public void OnUpdate()
	{
		if ( CircuitManager.Instance.InCircuit() )
		{
			for (int i = 0; i < m_SpeedMultipliers.Length; ++i)
			{
                #if ESSENCE_RACE_MINUSDEBUG == false
				    m_SpeedMultipliers[i].m_Time -= Time.deltaTime;
				    if (m_SpeedMultipliers[i].m_Time <= 0) m_SpeedMultipliers[i].m_Time = -1;
                #endif
            }
		}
	}

	public void Clear()
	{
		for (int i = 0; i < m_SpeedMultipliers.Length; ++i)
			m_SpeedMultipliers[i].m_Time = -1;
	}

	public void AddSpeedMultiplier(SpeedMultiplierType i_Type, float i_Modifier, float i_Time)
	{
		m_SpeedMultipliers[(int)i_Type].m_Time = i_Time;
		m_SpeedMultipliers[(int)i_Type].m_SpeedBoost = i_Modifier;
	}

	public bool HasSpeedMultiplier(SpeedMultiplierType i_Type)
	{
		return m_SpeedMultipliers[(int)i_Type].m_Time != -1;
	}

	public float GetSpeedModifier()
	{
		float r = 1f;
		if (m_Vehicle.PowerUp.GetSpeedModifier() > 0f)
			r *= m_Vehicle.PowerUp.GetSpeedModifier() * m_BoosterMultiplier;

		for (int i = 0; i < m_SpeedMultipliers.Length; ++i)
		{
			if (m_SpeedMultipliers[i].m_Time > 0)
				r *= m_SpeedMultipliers[i].m_SpeedBoost;
		}

		return r;
	}
}
