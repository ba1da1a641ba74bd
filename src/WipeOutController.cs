/*
 * Smooths a drift value toward a target each frame and exposes it, reading as zero while drift is
 * disabled.
 */
using System;
using UnityEngine;

[System.Serializable]
public class WipeOutController
{
	public  float 	m_TargetLerp 	= 5f;
	private bool 	m_Disabled;
	private float 	m_CurrentValue;
	private float 	m_Target;
	private float 	m_Direction;

	HUDWindow 		m_Window;

	///Methods
	public void OnUpdate()
	{
		// Closes a fraction of the gap equal to m_TargetLerp times deltaTime; for example, 5 at 60
		// fps closes about 8 percent per frame.
		m_CurrentValue = Mathf.Lerp(m_CurrentValue, m_Target, m_TargetLerp * Time.deltaTime);

		// The disable flag lasts only until the next OnUpdate, so SetValue must pass it again each
		// frame to keep drift disabled.
		m_Disabled = false;
	}

	public void Clear()
	{
		m_CurrentValue = 0;
		m_Target       = 0;
	}
		
	public void SetValue(float i_LaneValue, float i_SpeedRatio, float i_Direction, bool i_DisableDrift, bool i_HasMagnet)
	{
		m_Target 	 = i_LaneValue * i_SpeedRatio;

		// With a magnet the target is capped at 0.95; for example, lane 1 at full speed gives 1,
		// which is lowered to 0.95.
		if(i_HasMagnet && m_Target >= 0.95f)
			m_Target 	 = 0.95f;
		
		m_Direction  = i_Direction;
		m_Disabled   = i_DisableDrift;
	}

	public float GetValue()
	{
		return (m_Disabled) ? 0f : m_CurrentValue;
	}

	public float GetSignedValue()
	{
		// Ignores the disable flag, unlike GetValue.
		return m_CurrentValue * m_Direction;
	}
		
	public float GetTargetValue()
	{
		return (m_Disabled) ? 0f : m_Target;
	}
}
