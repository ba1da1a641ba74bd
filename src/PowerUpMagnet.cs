/*
 * Magnet pickup: registers a Magnet power-up and its vehicle effect. The player kart under the
 * Energize booster gets double duration, e.g. 5s becomes 10s.
 */
using UnityEngine;

using DRAVATRO.Audio;

public class PowerUpMagnet : PowerUp
{
	public override void Activate(Kart i_Kart)
	{
		float t_Duration = m_Duration;

		if( BoosterManager.Instance.HasBoosterActivate(BoosterType.Energize) && i_Kart.IsPlayer)
			t_Duration *= 2f;
							
		i_Kart.PowerUp.AddPowerUp(PowerUpType.Magnet, t_Duration);
		i_Kart.m_FxController.AddVehicleFx(KartFxType.CollectMagnet, t_Duration);

		if ( i_Kart.IsPlayer )
			CircuitManager.Instance.CircuitWindow.BoosterDoubleFx( PowerUpType.Magnet );
    }
}
