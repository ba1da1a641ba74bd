/*
 * Freeze pickup: registers a Freezer power-up and its vehicle effect and shows the freeze screen
 * effect for the player. The duration doubles for the player kart under the Energize booster.
 */
using UnityEngine;

using DRAVATRO.Audio;

public class PowerUpFreeze : PowerUp
{
	public override void Activate(Kart i_Kart)
	{
		float duration = m_Duration;

		if( BoosterManager.Instance.HasBoosterActivate(BoosterType.Energize) && i_Kart.IsPlayer)
			duration *= 2f;
							
		i_Kart.PowerUp.AddPowerUp(PowerUpType.Freezer, duration);
		i_Kart.m_FxController.AddVehicleFx(KartFxType.CollectFreeze, duration);
		if ( i_Kart.IsPlayer )
		{
			CircuitManager.Instance.CircuitWindow.ShowFreezeFx(duration);
			CircuitManager.Instance.CircuitWindow.BoosterDoubleFx(PowerUpType.Freezer);
		}
	}
}
