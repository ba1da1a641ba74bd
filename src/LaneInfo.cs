/*
 * Pairs a spline with an effect curve; by default the curve is flat at 1.
 */
using Dreamteck.Splines;
using UnityEngine;

[System.Serializable]
public class LaneInfo
{
    public SplineComputer m_Spline;
    public AnimationCurve m_EffectCurve = new AnimationCurve(new Keyframe(0, 1), new Keyframe(1, 1));

}
