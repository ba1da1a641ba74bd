/// <summary>
/// Skid states as KartFxController.GetSkidState numbers its milestones: none, drift, edge, then
/// the last one, where the kart is in danger.
/// </summary>
public enum SkidState
{
	SkidState_None,
	SkidState_Drift,
	SkidState_Edge,
	SkidState_Activated,
}
