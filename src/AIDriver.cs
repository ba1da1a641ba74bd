/*
 * Drives a kart without player input. The coroutines started in Enable sample the track and set
 * shared flags, and Update turns those flags into speed and dash commands on the Kart each frame.
 * UpdateTier picks an adaptive tier from the completion gap to the player. DodgeObstacles either
 * forces a speed or requests a dash, based on what lies ahead. The two raycast coroutines request
 * dashes when a kart is alongside or a power-up sits in the other lane. When the circuit finishes,
 * tier updates stop and the result tier is used.
 */
using UnityEngine;
using System;
using System.Collections;

[RequireComponent(typeof(Kart))]
public class AIDriver : Driver
{
	[Header("Data")]
	public AIData m_Data;

	[Header("Settings")]
	public float m_DodgeDistance = 15f;
	public float m_RaycastRadius = 1.5f;
	public float m_RaycastHeight = 1.5f;
	[Range(0, 1)]
	public float m_PoliceCarSpeed = 0.2f;
	[Range(0, 1)]
	public float m_MagnetSpeed = 1f;
	[Range(0, 1)]
	public float m_JumpSpeed = 1f;
	public float m_TimeBetweenDashes = 0.5f;
	/// <summary>
	/// Speed chosen by DodgeObstacles, where 1 means no override; Update applies it only when it
	/// differs from 1, no dash is pending and the kart isn't dashing.
	/// </summary>
	private float m_ForcedSpeed = 1f;

	public LayerMask m_DodgeLayers;
	public LayerMask m_KartLayer;
	public LayerMask m_PowerupLayer;

	private bool m_InCurve;
	private bool m_InLoop;

	private bool m_PerformDash;
	private bool m_PlayerBeside;
	private float m_CurrentSpeed;
	/// <summary>
	/// With m_TimeBetweenDashes, this keeps dashes apart; a request stays pending in m_PerformDash
	/// until the gap has passed.
	/// </summary>
	private float m_LastDash;

	private float m_StrengthSetting;
	private Driver m_OtherDriver;
	private Collider m_PreviousCastResult;

	private AIData.AdaptiveTier m_CurrentTier;

	private Circuit.PositionInfo m_BesideKart;
	private Circuit.PositionInfo m_DiagonalToKart;
	private Circuit.PositionInfo m_InFrontOfKart;

	/// <summary>
	/// Only a PlayerDriver on the given kart is kept; if there is none, m_OtherDriver is null and
	/// UpdateTier treats the completion gap as zero.
	/// </summary>
	public void SetOtherKart(Kart i_Vehicle)
	{
		m_OtherDriver = i_Vehicle.GetComponent<PlayerDriver>();
	}

	public override void Enable(bool i_Enabled)
	{
		base.Enable(i_Enabled);
		if (i_Enabled)
		{
			// Strength is read on enable, so tier choice, combativeness and boost efficiency all
			// scale with the current progression setting.
			m_StrengthSetting = DRAVATRO.ProgressionManager.Instance.GetCurrentAISetting();
			CircuitManager.Instance.m_CallbackCircuitFinished += CircuitFinished;

			// Started by name so the StopCoroutine calls by the same names below can stop them.
			StartCoroutine("UpdateTier");
			StartCoroutine("DodgeObstacles");
			StartCoroutine("RaycastPlayer");
			StartCoroutine("RaycastPowerup");
		}
		else
		{
			CircuitManager.Instance.m_CallbackCircuitFinished -= CircuitFinished;
			m_Kart.RemoveFuturActor();

			StopCoroutine("UpdateTier");
			StopCoroutine("DodgeObstacles");
			StopCoroutine("RaycastPlayer");
			StopCoroutine("RaycastPowerup");
		}
	}

	public void UseResultSettings()
	{
		// Stopping UpdateTier first keeps its next 0.1 s tick from overwriting the result tier.
		StopCoroutine("UpdateTier");
		m_CurrentTier = m_Data.m_ResultTier;
		m_CurrentSpeed = m_CurrentTier.m_MaxSpeedModifier;

		m_StrengthSetting = DRAVATRO.ProgressionManager.Instance.GetCurrentAISetting();
	}

	private void CircuitFinished()
	{
		UseResultSettings();
	}

	IEnumerator UpdateTier()
	{
		while (true)
		{
			if (m_Data != null)
			{
				float completionDifference = 0f;

				if (m_OtherDriver != null)
				{
					completionDifference = GetCircuitCompletion() - m_OtherDriver.GetCircuitCompletion();
				}

				// Example: this kart at 0.6 completion and the player at 0.5 gives a difference of
				// 0.1, a positive gap for a kart that is ahead.
				m_CurrentTier = m_Data.GetTier(completionDifference, m_StrengthSetting);
				// m_CurrentSpeed starts at 0, so this seeds it from the first tier; later changes
				// come from Update on curve and loop transitions.
				if (m_CurrentSpeed == 0f)
				{
					m_CurrentSpeed = m_CurrentTier.m_MaxSpeedModifier;
				}
			}

			yield return new WaitForSeconds(0.1F);
		}
	}

	IEnumerator DodgeObstacles()
	{
		// The differing start delays (0.22, 10.55 and 0.31 s) offset the coroutines' first checks
		// from one another.
		yield return new WaitForSeconds(0.22f);

		while (true)
		{
			if (CircuitManager.Instance.InCircuit())
			{
				float? dodgeResult = ManageDodge();

				// Null means the thing ahead is a kart or a hazard to dash past, so a dash is
				// requested and the forced speed is cleared to 1.
				if (dodgeResult == null)
				{
					m_PerformDash = true;
					m_ForcedSpeed = 1f;
				}
				else
				{
					m_ForcedSpeed = dodgeResult.Value;
				}
			}

			yield return new WaitForSeconds(0.22f);
		}
	}

	IEnumerator RaycastPlayer()
	{
		yield return new WaitForSeconds(10.55f);

		while (true)
		{
			if (CircuitManager.Instance.InCircuit())
			{
				// Samples the other lane 0.1 units ahead, the point beside the kart; a linecast to
				// it on the kart layer tests for a kart alongside.
				m_BesideKart = Circuit.PosAfterActor(m_Kart.Actor, 0.1f, true);
				RaycastHit hitInfo;

				if (Physics.Linecast(transform.position, m_BesideKart.m_Position, out hitInfo, m_KartLayer))
				{
					// m_PlayerBeside limits the combativeness roll to once per encounter; it
					// resets only after a miss.
					if (!m_PlayerBeside)
					{
						m_PlayerBeside = true;

						float combativeness = m_Data.m_Combativeness.GetValue(m_StrengthSetting);
						float random = UnityEngine.Random.Range(0f, 1f);

						// Example: a combativeness of 0.3 gives a dash on about 30% of encounters.
						if (random < combativeness)
						{
							m_PerformDash = true;
						}
					}
				}
				else
				{
					m_PlayerBeside = false;

					//This is to ease the work on the frame rate
					yield return new WaitForSeconds(2f);
				}
			}

			yield return new WaitForSeconds(0.25f);
		}
	}

	IEnumerator RaycastPowerup()
	{
		yield return new WaitForSeconds(0.31f);

		while (true)
		{
			if (CircuitManager.Instance.InCircuit())
			{
				m_BesideKart = Circuit.PosAfterActor(m_Kart.Actor, 0.1f, true);
				m_DiagonalToKart = Circuit.PosAfterActor(m_Kart.Actor, 20f, true);
				RaycastHit hitInfo;

				// The linecast from beside the kart to 20 units ahead in the other lane looks for
				// a power-up in that lane.
				if (Physics.Linecast(m_BesideKart.m_Position, m_DiagonalToKart.m_Position, out hitInfo, m_PowerupLayer))
				{
					if (m_CurrentTier.m_PowerUpCollection.check)
					{
						m_InFrontOfKart = Circuit.PosAfterActor(m_Kart.Actor, 20f);

						// A dash is requested only if the current lane has no power-up within 20
						// units ahead; every other outcome waits an extra 2 s.
						if (!Physics.Linecast(transform.position, m_InFrontOfKart.m_Position, out hitInfo, m_PowerupLayer))
						{
							m_PerformDash = true;
						}
						else
						{
							//This is to ease the work on the frame rate
							yield return new WaitForSeconds(2f);
						}
					}
					else
					{
						//This is to ease the work on the frame rate
						yield return new WaitForSeconds(2f);
					}
				}
			}

			yield return new WaitForSeconds(0.25f);
		}
	}

	public AIData.AdaptiveTier GetCurrentTier()
	{
		return m_CurrentTier;
	}

	/// <summary>
	/// Returns 1, a neutral multiplier, while this driver is disabled.
	/// </summary>
	public float GetCurveBoostMultiplier()
	{
		if (enabled)
		{
			return m_Data.m_BoostEfficiency.GetValue(m_StrengthSetting);
		}

		return 1f;
	}

	void Update()
	{
		// The state flags change speed only when entering or leaving a drift piece, not every
		// frame.
		if (!m_InCurve && m_Kart.Actor.m_CurrentPiece.m_HasDrift)
		{
			m_InCurve = true;

			// On entering a curve, a passed ejection check switches to the drift-handling speed;
			// otherwise the tier's max speed is used.
			if (m_CurrentTier.m_EjectionProbability.check)
			{
				m_CurrentSpeed = m_CurrentTier.m_DriftHandling.value;
			}
			else
			{
				m_CurrentSpeed = m_CurrentTier.m_MaxSpeedModifier;
			}
		}
		else if (m_InCurve && !m_Kart.Actor.m_CurrentPiece.m_HasDrift)
		{
			m_InCurve = false;
			m_CurrentSpeed = m_CurrentTier.m_MaxSpeedModifier;
		}

		if (!m_InLoop && m_Kart.Actor.m_CurrentPiece.m_IsSteep)
		{
			m_InLoop = true;

			// Steep pieces get at least full speed: a tier modifier of 0.8 becomes 1, while 1.2
			// stays 1.2.
			m_CurrentSpeed = Mathf.Max(1f, m_CurrentTier.m_MaxSpeedModifier);
		}
		else if (m_InLoop && !m_Kart.Actor.m_CurrentPiece.m_IsSteep)
		{
			m_InLoop = false;
			m_CurrentSpeed = m_CurrentTier.m_MaxSpeedModifier;
		}

		float speed = m_CurrentSpeed;
		float lerpSpeed = 1f;

		// While dashing, neither a new dash nor the forced speed applies, and the speed stays
		// m_CurrentSpeed.
		if (!m_Kart.InDash())
		{
			if (m_PerformDash)
			{
				if (Time.time - m_LastDash > m_TimeBetweenDashes)
				{
					m_Kart.StartDash();
					m_LastDash = Time.time;
					m_PerformDash = false;
				}
			}
			else if (m_ForcedSpeed != 1f)
			{
				speed = m_ForcedSpeed;
				// A forced speed is lerped in ten times faster than the normal rate.
				lerpSpeed = 10f;
			}
		}

		// Values above 1 raise the kart's max speed and then drive at full speed under that cap;
		// for example, 1.2 sets max speed 1.2 and speed 1. Otherwise the cap is reset to 1.
		if (speed > 1f)
		{
			m_Kart.SetMaxSpeed(speed);
			speed = 1f;
		}
		else
		{
			m_Kart.SetMaxSpeed(1f);
		}

		m_Kart.SetSpeed(speed, lerpSpeed);
	}

	private float? ManageDodge()
	{
		// 1 means no override, null means dash, and any other value is a forced speed fraction.
		float? speedForObsticle = 1;

		// The target point moves further ahead at higher speed and is raised along the track
		// normal by m_RaycastHeight, so the ray runs above the road surface.
		Circuit.PositionInfo positionAhead = Circuit.PosAfterActor(m_Kart.Actor, m_DodgeDistance * m_Kart.GetSpeedRatio(true));
		Ray ray = new Ray(transform.position, positionAhead.m_Position - transform.position + positionAhead.m_Normal * m_RaycastHeight);
		RaycastHit hit;

		// Trigger colliders are included in the cast.
		if (Physics.SphereCast(ray, m_RaycastRadius, out hit, m_DodgeDistance, m_DodgeLayers, QueryTriggerInteraction.Collide))
		{
			if (hit.rigidbody.GetComponent<Kart>() != null)
			{
				speedForObsticle = null;
			}
			else if (m_PreviousCastResult != hit.collider && m_CurrentTier.m_PerilFailure.check)
			{
				m_PreviousCastResult = hit.collider;
				PerilPiece perilPiece = hit.rigidbody.GetComponent<PerilPiece>();

				if (perilPiece != null)
				{
					if (perilPiece is PerilPendulum || perilPiece is PerilAirBlower)
					{
						// Pendulums and air blowers drop the target speed to 0.
						speedForObsticle = 0f;
					}
					else if (perilPiece is PerilMagnet)
					{
						speedForObsticle = m_MagnetSpeed;
					}
					else if (perilPiece is PerilPoliceCar)
					{
						speedForObsticle = m_PoliceCarSpeed;
					}
					else if (perilPiece is PerilSoap || perilPiece is PerilToy || perilPiece is PerilShocker)
					{
						// These hazards, like karts and dead ends, trigger a dash instead of a
						// slowdown.
						speedForObsticle = null;
					}
				}
				else if (hit.rigidbody.GetComponent<StuntJump>() != null)
				{
					speedForObsticle = m_JumpSpeed;
				}
				else if (hit.rigidbody.GetComponent<StuntDeadEnd>() != null)
				{
					speedForObsticle = null;
				}
			}
		}
		else
		{
			m_PreviousCastResult = null;
		}

		return speedForObsticle;
	}

	protected override void WipedOut(bool i_CauseWipeOut)
	{
		// Recovery is scheduled only when this driver is enabled and i_CauseWipeOut is true; the
		// kart then completes the wipe-out after m_WipeOutTime seconds.
		if (enabled && i_CauseWipeOut)
		{
			Invoke("WipeOutComplete", m_Kart.m_WipeOutTime);
		}
	}

	private void WipeOutComplete()
	{
		m_Kart.WipeOutComplete();
	}
}
