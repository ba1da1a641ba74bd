using UnityEngine;

/// <summary>
/// This class can be use to make a particle effect flow in a target direction. <BR />
/// It keeps the ratio of the original force. <BR />
/// It is work in Run Mode and Edit Mode.
/// </summary>
[ExecuteInEditMode]
[RequireComponent(typeof(ParticleSystem))]
public class FXDirectionControl : MonoBehaviour
{
    public Vector3 m_OriginalDirection;
    public Transform m_Target;

    private Vector3 m_OriginalMultiplier;
    private ParticleSystem m_System;
    private ParticleSystem.VelocityOverLifetimeModule m_Velocity;

    /// <summary>
    /// The original multipliers are read once here, so later changes to the module don't move this
    /// baseline.
    /// </summary>
    private void Awake()
    {
        // Get the needed components
        m_System = GetComponent<ParticleSystem>();
        m_Velocity = m_System.velocityOverLifetime;

        // Store the original multiplier
        m_OriginalMultiplier = new Vector3(m_Velocity.xMultiplier, m_Velocity.yMultiplier, m_Velocity.zMultiplier);
    }

    /// <summary>
    /// Recompute the direction in regards to the target
    /// </summary>
    public void ResetTarget()
    {
        SetTarget(m_Target);
    }

    /// <summary>
    /// Set a new target for the direction and Recompute
    /// </summary>
    public void SetTarget(Transform i_Target)
    {
        m_Target = i_Target;
        Vector3 dir = GetDirectionToTarget();
        // Each component of m_OriginalDirection must be non-zero. For example, multiplier 4 with
        // original x 2 and target offset x 3 gives 6. With no target, the direction is zero and
        // all multipliers become 0.
        m_Velocity.xMultiplier = (m_OriginalMultiplier.x / m_OriginalDirection.x) * dir.x;
        m_Velocity.yMultiplier = (m_OriginalMultiplier.y / m_OriginalDirection.y) * dir.y;
        m_Velocity.zMultiplier = (m_OriginalMultiplier.z / m_OriginalDirection.z) * dir.z;
    }

    /// <summary>
    /// Get The direction to a Target in world
    /// </summary>
    /// <returns></returns>
    public Vector3 GetDirectionToTarget()
    {
        if(m_Target != null)
        {
            // The offset is not normalized, so a farther target gives proportionally faster
            // particles.
            return (m_Target.position - transform.position);
        }
        return Vector3.zero;
    }

    public void SetNumberOfCoins(int coins)
    {
        // The system needs at least one burst. Only the first burst's cycle count is changed.
        var bursts = new ParticleSystem.Burst[m_System.emission.burstCount];
        m_System.emission.GetBursts(bursts);
        bursts[0].cycleCount = coins;
        m_System.emission.SetBursts(bursts);
    }
}
