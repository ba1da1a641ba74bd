/*
 * Serialized per-milestone skid setting: an animator controller parameter id, a milestone float
 * value and an output color.
 */
using System;
using UnityEngine;
using DRAVATRO.Attribute;

[Serializable]
public class KartSkidMilestone
{
	private const string SKID_CONTROLLER_PATH = "Assets/Art/FX/Animation/fxPlayer_Skidding.controller";
	
	[ControllerParameter(SKID_CONTROLLER_PATH)]
	public int m_SkidIntensity;
	public float m_SkidStateMileStone;
	public Color m_CheatOutputColor;
}
