/*
 * Turns a kart's drift into a curve boost. SetValue stores a signed drift, and OnUpdate compares
 * its size with the skid milestones. Entering the band between milestones BOOST_START and
 * BOOST_MAX starts build-up, and staying in boost past m_MinTimeForBoost marks it maxed. Releasing
 * or reversing the drift then fires m_ApplyBoost, with a strength built from the averaged drift
 * and the time held. Setup and SetupPowerDrift must both run before OnUpdate or Clear, which use
 * the kart, the driver and the FX controller.
 */
using UnityEngine.Assertions;
using System;
using System.Collections.Generic;
using UnityEngine;
using DRAVATRO.Audio;

[Serializable]
public class CurveBoostController
{
	/// <summary>
	/// Indices into the milestone list, so that list needs at least four entries.
	/// </summary>
	public const int BOOST_START = 2;
	public const int BOOST_MAX = 3;

	bool m_InBoost;
	bool m_ReachMaxBoost;
	float m_RawValue;
	float m_PreviousValue;
	float m_CurrentDrift;
	float m_BoostTimer;

	Action<float, float, float> m_ApplyBoost;
	List<KartSkidMilestone> m_Milestones;

	KartFxController m_KartFxController;
	Kart m_Kart;
	AIDriver m_AIDriver;

	public float m_SpeedBoostMultiplier = 2.0f;

	public float m_TimeBoostActive = 1.5f;

	public float m_MinTimeForBoost = 0.1f;

	public float m_MaxTimeForBoost = 0.75f;

	List<float> m_AccumulateDrift = new List<float>();

	public void Setup(Kart i_Kart, List<KartSkidMilestone> i_Milestones, Action<float, float, float> i_ApplyBoost)
	{
		m_Kart				= i_Kart;
		// The driver on the kart's own GameObject supplies the multiplier applied to the released
		// boost strength.
		m_AIDriver			= m_Kart.GetComponent<AIDriver>();
		m_Milestones		= i_Milestones;
		m_ApplyBoost		= i_ApplyBoost;
	}

	public void SetupPowerDrift(KartFxController i_KartFxController)
	{
		m_KartFxController  = i_KartFxController;
	}

	public void OnUpdate()
	{
		if (m_ApplyBoost != null && m_BoostTimer > m_MinTimeForBoost && m_InBoost && !m_ReachMaxBoost)
		{
			m_Kart.m_KartAudio.PlaySound(AudioID_Global.veh_curveboost_max);
			m_ReachMaxBoost = true;
		}
		// A release means last frame had a drift above 0.01 and this frame has none or a drift in
		// the other direction.
		bool isReleasing = (Mathf.Abs(m_PreviousValue) > 0.01f) && (m_CurrentDrift == 0.0f || Mathf.Sign(m_CurrentDrift) != Mathf.Sign(m_PreviousValue));
		// Checks if we are releasing the power drift
		if (isReleasing)
		{
			// We're not maxed, then just stop feedback and don't boost
			if (m_ReachMaxBoost)
			{
				// Release, calculates the average
				float average = 0.0f;
				foreach (float value in m_AccumulateDrift)
				{
					average += value;
				}
				average = average / m_AccumulateDrift.Count;

				// Normalizes between 0 and 1
				float normalizedTime = Mathf.Clamp01( (m_BoostTimer - m_MinTimeForBoost) / (m_MaxTimeForBoost - m_MinTimeForBoost));
				// With the defaults, a timer of 0.425 s gives (0.425 - 0.1) / (0.75 - 0.1) = 0.5,
				// and held times of 0.75 s or more clamp to 1.
				m_ApplyBoost(m_TimeBoostActive, m_SpeedBoostMultiplier, normalizedTime * average * m_AIDriver.GetCurveBoostMultiplier());

				// Sounds
				m_Kart.m_KartAudio.PlaySound(AudioID_Global.veh_curveboost_released);

			}
			m_Kart.m_KartAudio.StopSound(AudioID_Global.veh_curveboost_buildup);
			// Clear zeroes m_CurrentDrift, so m_PreviousValue becomes zero below and the same
			// release isn't detected again next frame.
			Clear();
		}

		// Checks if we're in the boosting mode or not
		float drift = Mathf.Abs(m_CurrentDrift);
		// Build-up only starts inside the band, so a drift already at or above the BOOST_MAX
		// milestone won't start it.
		if (m_InBoost == false && drift >= m_Milestones[BOOST_START].m_SkidStateMileStone && drift < m_Milestones[BOOST_MAX].m_SkidStateMileStone)
		{
			m_InBoost = true;
			m_Kart.m_KartAudio.PlaySound(AudioID_Global.veh_curveboost_buildup);
		}

		if (m_InBoost)
		{
			m_AccumulateDrift.Add(drift);
			if (drift < m_Milestones[BOOST_START].m_SkidStateMileStone)
			{
				m_Kart.m_KartAudio.PlaySound(AudioID_Global.veh_curveboost_cancelled);
				m_Kart.m_KartAudio.StopSound(AudioID_Global.veh_curveboost_buildup);
				Clear();
			}
			if (drift < m_Milestones[BOOST_MAX].m_SkidStateMileStone)
			{
				// The timer and the FX intensity only advance while the drift stays below the
				// BOOST_MAX milestone.
				m_BoostTimer += Time.deltaTime;
				float normalizedTime = Mathf.Clamp01( (m_BoostTimer - m_MinTimeForBoost) / (m_MaxTimeForBoost - m_MinTimeForBoost));
				m_KartFxController.PowerDriftIntensity(normalizedTime);
			}
		}

		m_PreviousValue = m_CurrentDrift;
	}

	public bool InBoost()
	{
		return m_InBoost;
	}

	public void Clear()
	{
		m_InBoost = false;
		m_ReachMaxBoost = false;
		m_BoostTimer = 0.0f;
		m_PreviousValue = 0.0f;
		m_CurrentDrift = 0.0f;
		m_AccumulateDrift.Clear();
		// Relies on the FX controller given to SetupPowerDrift.
		m_KartFxController.PowerDriftIntensity( 0.0f);
	}

	public void SetValue(float i_DriftValue, float i_Direction)
	{
		m_CurrentDrift = i_DriftValue * i_Direction;
		
		// A drift of 0.1 or less counts as none, so a weak drift reads as a release.
		if (i_DriftValue > 0.1f)
		{
			m_CurrentDrift = i_DriftValue * i_Direction;
		}
		else
		{
			m_CurrentDrift = 0.0f;
		}
	}
}
