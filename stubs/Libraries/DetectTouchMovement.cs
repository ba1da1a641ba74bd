// Stand-in for the DetectTouchMovement script (pinch and turn from two touches), written from its caller CircuitEditorCamera.
using System;
using UnityEngine;

/// <summary>Calculate() compares the first two touches with their positions at the last call.</summary>
public static class DetectTouchMovement
{
	/// <summary>Change of the angle between the two touches, in degrees (counter-clockwise positive).</summary>
	public static float turnAngleDelta;
	/// <summary>Change of the distance between the two touches, in pixels (spreading is positive).</summary>
	public static float pinchDistanceDelta;

	static Vector2 s_First, s_Second;
	static bool s_Tracking;

	public static void Calculate()
	{
		turnAngleDelta = pinchDistanceDelta = 0f;
		if (Input.touchCount < 2)
		{
			s_Tracking = false;
			return;
		}
		Touch first = Input.GetTouch(0), second = Input.GetTouch(1);
		if (s_Tracking && first.phase != TouchPhase.Began && second.phase != TouchPhase.Began)
		{
			turnAngleDelta = (float)((Angle(first.position, second.position) - Angle(s_First, s_Second) + 540.0) % 360.0 - 180.0);
			pinchDistanceDelta = Distance(first.position, second.position) - Distance(s_First, s_Second);
		}
		s_First = first.position;
		s_Second = second.position;
		s_Tracking = true;
	}

	static double Angle(Vector2 i_A, Vector2 i_B) => Math.Atan2(i_B.y - i_A.y, i_B.x - i_A.x) * 180.0 / Math.PI;

	static float Distance(Vector2 i_A, Vector2 i_B) => (float)Math.Sqrt((i_B.x - i_A.x) * (i_B.x - i_A.x) + (i_B.y - i_A.y) * (i_B.y - i_A.y));
}
