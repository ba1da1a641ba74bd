/*
 * Serialized per-milestone power drift setting: an animator controller parameter id paired with a
 * milestone float value.
 */
using System;
using UnityEngine;
using DRAVATRO.Attribute;

[Serializable]
public class KartPowerDriftMilestone
{
	private const string POWERDRIFT_CONTROLLER_PATH = "Assets/Art/FX/Animation/fxPlayer_PowerDrift.controller";
	
	[ControllerParameter(POWERDRIFT_CONTROLLER_PATH)]
	public int m_PowerDriftIntensity;
	public float m_PowerDriftStateMileStone;
}
