/*
 * Tracks the time left for each power-up type in a three-slot array indexed by the PowerUpType
 * value, where -1 means inactive. AddPowerUp starts or restarts a slot. OnUpdate counts active
 * slots down each frame and fires the finished callback with true when one expires, while Clear
 * ends every slot with false. The speed modifier sits beside the SpeedModifier slot and drops to
 * zero when that slot expires or is cleared.
 */
using System;
using UnityEngine;

public class PowerUpController
{
	public Action<PowerUpType> m_PowerUpStarted;
	public Action<PowerUpType, bool> m_PowerUpFinished;
	float m_SpeedModifier = 0f;
	float[] m_PowerUps = null;

	public PowerUpController(Action<PowerUpType> i_PowerUpStarted, Action<PowerUpType, bool> i_PowerUpFinished)
	{
		m_PowerUps = new float[3];
		for (int i = 0; i < m_PowerUps.Length; ++i)
			m_PowerUps[i] = -1f;

		m_PowerUpStarted = i_PowerUpStarted;
		m_PowerUpFinished = i_PowerUpFinished;
	}

	public void OnUpdate()
	{ 
		for (int i = 0; i < m_PowerUps.Length; ++i)
		{
            if (m_PowerUps[i] > -1f)
            {
                m_PowerUps[i] -= Time.deltaTime;

                if (m_PowerUps[i] <= 0f)
                {
                    if (m_PowerUpFinished != null)
                        m_PowerUpFinished((PowerUpType)i, true);

                    m_PowerUps[i] = -1f;

                    if ((PowerUpType)i == PowerUpType.SpeedModifier)
                        m_SpeedModifier = 0f;
                }
            }
		}
	}

	public void Clear()
	{
		for (int i = 0; i < m_PowerUps.Length; ++i)
		{
			// Fired for every slot, active or not, with false to mark the end as cut short rather
			// than expired.
			if (m_PowerUpFinished != null)
				m_PowerUpFinished((PowerUpType)i, false);

			m_PowerUps[i] = -1f;
			m_SpeedModifier = 0;
		}
	}

	public void AddSpeedModifier(float i_Modifier, float i_Time)
	{
		AddPowerUp(PowerUpType.SpeedModifier, i_Time);
		m_SpeedModifier = i_Modifier;
	}

	public void AddPowerUp(PowerUpType i_Type, float i_Time)
	{
		// Restarting an active type first reports the old run as finished with false, then
		// overwrites the time, so timers are replaced, not added; e.g. 2s left plus a new 5s
		// pickup leaves 5s.
		if (m_PowerUps[(int)i_Type] != -1f)
        {
            if(m_PowerUpFinished != null)
			    m_PowerUpFinished(i_Type, false);
        }

		m_PowerUps[(int)i_Type] = i_Time;

		if (m_PowerUpStarted != null)
			m_PowerUpStarted(i_Type);
	}

	public bool HasPowerUp(PowerUpType i_Type)
	{
		return m_PowerUps[(int)i_Type] != -1f;
	}

	public float GetSpeedModifier()
	{
		return m_SpeedModifier;
	}
}
