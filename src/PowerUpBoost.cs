/*
 * Boost pickup: passes its duration and boost modifier to the kart, and the player kart also gets
 * the speed booster effect on the circuit window.
 */
using UnityEngine;

using DRAVATRO.Audio;

public class PowerUpBoost : PowerUp
{
	[Header("Boost")]
	public float m_BoostModifier = 0.25f;

	public override void Activate(Kart i_Kart)
	{
		i_Kart.OnPowerUpBoostStart(m_Duration, m_BoostModifier, 1);
		if ( i_Kart.IsPlayer )
		{
			CircuitManager.Instance.CircuitWindow.BoosterDoubleFx( PowerUpType.SpeedModifier );
        }
    }
}
