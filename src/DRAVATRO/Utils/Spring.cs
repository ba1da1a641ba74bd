using UnityEngine;

namespace DRAVATRO.Utils
{
	/// <summary>
	/// A damped spring in 3D: an offset pulled back to its target, pushed by impulses. The damping
	/// is a ratio of the critical one (1 settles without overshoot; lower wobbles more).
	/// </summary>
	public class Spring
	{
		private float	m_Damping;
		private float	m_AttractionForce;
		private float	m_MaxVelocity;

		private Vector3	m_Position;
		private Vector3	m_Target;
		private Vector3	m_Velocity;

		public Vector3 Velocity { get { return m_Velocity; } }

		public Spring(float i_Damping, float i_AttractionForce, float i_MaxVelocity)
		{
			m_Damping			= i_Damping;
			m_AttractionForce	= i_AttractionForce;
			m_MaxVelocity		= i_MaxVelocity;
		}

		/// <summary>The pull back to the target: attraction times the distance from it.</summary>
		public Vector3 GetForce()
		{
			return (m_Target - m_Position) * m_AttractionForce;
		}

		/// <summary>An impulse: adds i_Force to the velocity.</summary>
		public void ApplyForce(Vector3 i_Force)
		{
			m_Velocity = Clamp(m_Velocity + i_Force);
		}

		/// <summary>Puts the spring at rest on i_Target.</summary>
		public void ForceTarget(Vector3 i_Target)
		{
			m_Target	= i_Target;
			m_Position	= i_Target;
			m_Velocity	= Vector3.zero;
		}

		public void Update(float i_DeltaTime)
		{
			Vector3 lAcceleration = GetForce() - m_Velocity * (2f * m_Damping * Mathf.Sqrt(m_AttractionForce));
			m_Velocity = Clamp(m_Velocity + lAcceleration * i_DeltaTime);
			m_Position += m_Velocity * i_DeltaTime;
		}

		private Vector3 Clamp(Vector3 i_Velocity)
		{
			return i_Velocity.sqrMagnitude > m_MaxVelocity * m_MaxVelocity ? i_Velocity.normalized * m_MaxVelocity : i_Velocity;
		}
	}
}
