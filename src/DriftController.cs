/*
 * Eases a value toward a target: each OnUpdate adds the PID output for the current gap to the
 * current value. Clear resets the target and the PID but leaves the current value to settle toward
 * zero.
 */
using System;
using UnityEngine;

[Serializable]
public class DriftController
{
	float m_CurrentValue;
	float m_TargetValue;

	public float m_LerpSpeed = 5.0f;
	public float m_UsePIDMinimum = 0.1f;
	public PID m_PID = new PID(0.05f, 0.5f, 0.0f);
	
	public void OnUpdate()
	{
		m_CurrentValue += m_PID.Update(m_TargetValue, m_CurrentValue, Time.deltaTime);
	}

	public void Clear()
	{
		m_TargetValue = 0.0f;
		m_PID.Clear();
	}

	public void SetValue(float i_Value)
	{
		m_TargetValue = i_Value;
	}

	public float GetValue()
	{
		return m_CurrentValue;
	}

}
