/*
 * Models the track as a looping list of pieces, each with one or more spline lanes, and moves
 * actors along them by world distance. A CircuitActor keeps its piece, lane, travel direction and
 * normalised lane position. Move walks the spline in small steps, NextPiece moves to the
 * neighbouring piece, picks the nearest lane and counts laps, and StartDash jumps to the other
 * lane further ahead. PosAfterActor predicts a point ahead of an actor without changing it. The
 * piece list is static and shared by every actor, so building a Circuit replaces it for all of
 * them.
 */
using UnityEngine;
using Dreamteck.Splines;
using System.Collections.Generic;

public class Circuit
{
	/// <summary>
	/// Static, so GetNext and GetPrevious use the list from the most recently built Circuit; its
	/// order is the track order and wraps at both ends.
	/// </summary>
	private static List<CircuitPiece> m_Pieces = new List<CircuitPiece>();
	/// <summary>
	/// Receives the discarded piece from the PosAfterActor overload that doesn't return one.
	/// </summary>
	private static CircuitPiece m_UnusedCircuitPiece = null;

	public struct PositionInfo
	{
		/// <summary>
		/// Set by NextPiece and cleared at the start of each Move, so callers can tell whether the
		/// last move crossed a piece boundary.
		/// </summary>
		public bool m_ChangedPiece;
		/// <summary>
		/// True from StartDash until Move brings the position within 0.1 units of the dash target.
		/// </summary>
		public bool m_InDash;

		public Vector3 m_Position;
		public Vector3 m_Direction;
		public Vector3 m_Normal;

		public PositionInfo(PositionInfo i_Info)
		{
			m_ChangedPiece = i_Info.m_ChangedPiece;
			m_InDash = i_Info.m_InDash;
			m_Position = i_Info.m_Position;
			m_Direction = i_Info.m_Direction;
			m_Normal = i_Info.m_Normal;
		}

		/// <summary>
		/// Forward is the travel direction, which is the spline direction flipped when the lane is
		/// travelled backwards.
		/// </summary>
		public Quaternion GetRotation()
		{
			return Quaternion.LookRotation(m_Direction, m_Normal);
		}
	}

	public class CircuitActor
	{
		/// <summary>
		/// Highest lap reported so far; the lap callback fires only when m_CurrentLap exceeds it,
		/// so backing over the start line and crossing again doesn't report the lap twice.
		/// </summary>
		private int m_PreviousLap = 1;

		public int m_CurrentLap;
		public int m_PieceCount;
		/// <summary>
		/// True when the lane is travelled in spline order; when false, lane position p maps to
		/// spline percent 1 - p.
		/// </summary>
		public bool m_LaneDirection;

		/// <summary>
		/// Summed length of the pieces already left; GetCurrentDistance adds progress through the
		/// current one.
		/// </summary>
		public float m_CurrentDistance;

		public double m_LanePosition;
		/// <summary>
		/// Step size as a fraction of the lane, computed as the quality precision divided by lane
		/// length; for example, 0.5 over a 50-unit lane gives 0.01 per step.
		/// </summary>
		public double m_LanePrecision;

		public SplineResult m_CurrentTarget;

		public CircuitPiece m_CurrentPiece;
		public SplineComputer m_CurrentLane;

		public PositionInfo m_PosInfo = new PositionInfo();

		public System.Action<CircuitPiece> m_ChangePiece;
		public System.Func<int, bool> m_LapCallback;

		public PositionInfo Setup(CircuitPiece i_Piece, SplineComputer i_Lane)
		{
			m_CurrentPiece = i_Piece;
			m_CurrentLane = i_Lane;
			m_CurrentTarget = Evaluate(0.99);
			m_LanePrecision = QualityManager.Instance.GetLanePrecision() / m_CurrentPiece.GetSplineLength(m_CurrentLane);
			m_LaneDirection = true;
			m_LanePosition = 0.01;

			m_PosInfo.m_Position = m_CurrentTarget.position;
			m_PosInfo.m_Direction = m_CurrentTarget.direction * (m_LaneDirection ? 1f : -1f);
			m_PosInfo.m_Normal = m_CurrentTarget.normal;

			return m_PosInfo;
		}

		/// <summary>
		/// The lap callback replaces any earlier one, while piece-change handlers are added to
		/// those already registered.
		/// </summary>
		public void RegisterCallbacks(System.Func<int, bool> i_LapIncrement, params System.Action<CircuitPiece>[] i_ChangePiece)
		{
			m_LapCallback = i_LapIncrement;
			for (int i = 0; i < i_ChangePiece.Length; i++)
			{
				m_ChangePiece += i_ChangePiece[i];
			}
		}

		/// <summary>
		/// Copies the other actor's lane state and then moves i_Distance from there;
		/// m_CurrentDistance and m_PieceCount are not copied.
		/// </summary>
		public void Reposition(CircuitActor i_Other, float i_Distance)
		{
			m_CurrentLap = i_Other.m_CurrentLap;
			m_LaneDirection = i_Other.m_LaneDirection;
			m_LanePosition = i_Other.m_LanePosition;
			m_LanePrecision = i_Other.m_LanePrecision;

			m_CurrentTarget = i_Other.m_CurrentTarget;

			m_CurrentPiece = i_Other.m_CurrentPiece;
			m_CurrentLane = i_Other.m_CurrentLane;

			m_PosInfo = new PositionInfo(i_Other.m_PosInfo);

			Move(i_Distance);
		}

		public float GetCurrentDistance()
		{
			// Example: 120 units of finished pieces plus 0.25 of a 40-unit piece gives 130.
			return m_CurrentDistance + (float)m_LanePosition * m_CurrentPiece.GetPieceLength();
		}

		public float GetLaneDriftValue()
		{
			float drift = (float)m_LanePosition;

			// Drift values are looked up in spline order, so backwards travel flips the position.
			if (!m_LaneDirection)
			{
				drift = 1f - drift;
			}

			return m_CurrentPiece.GetLaneDriftValue(m_CurrentLane, drift);
		}

		/// <summary>
		/// Returns whether the dash target lies to the right of the new heading; the offset is
		/// rotated into the heading's local frame and the sign of its x tested.
		/// </summary>
		public bool StartDash(float i_DashDistance)
		{
			Vector3 initialPosition = m_PosInfo.m_Position;
			m_PosInfo.m_InDash = true;
			SetDashPosition(this, i_DashDistance);

			m_PosInfo.m_Direction = m_CurrentTarget.direction * (m_LaneDirection ? 1f : -1f);
			m_PosInfo.m_Normal = m_CurrentTarget.normal;
			Vector3 targetPosition = m_CurrentTarget.position - initialPosition;

			targetPosition = Quaternion.Inverse(m_PosInfo.GetRotation()) * targetPosition;

			float dot = Vector3.Dot(targetPosition, Vector3.right);
			return dot > 0;
		}

		public PositionInfo Move(float i_Delta)
		{
			m_PosInfo.m_ChangedPiece = false;

			// Normal travel follows the spline, while a dash moves the position in a straight line
			// toward the target by i_Delta units per call.
			if (!m_PosInfo.m_InDash)
			{
				MoveThroughSpline(i_Delta, this);

				if (m_CurrentTarget != null)
				{
					m_PosInfo.m_Position = m_CurrentTarget.position;
					m_PosInfo.m_Direction = m_CurrentTarget.direction * (m_LaneDirection ? 1f : -1f);
					m_PosInfo.m_Normal = m_CurrentTarget.normal;
				}
			}
			else
			{
				m_PosInfo.m_Position = Vector3.MoveTowards(m_PosInfo.m_Position, m_CurrentTarget.position, i_Delta);

				// Within 0.1 units (squared 0.01) the dash ends, and the target's spline percent
				// is converted back to travel progress.
				if (Vector3.SqrMagnitude(m_PosInfo.m_Position - m_CurrentTarget.position) < 0.01f)
				{
					m_LanePosition = m_LaneDirection ? m_CurrentTarget.percent : 1f - m_CurrentTarget.percent;
					m_PosInfo.m_InDash = false;
				}
			}

			return m_PosInfo;
		}

		/// <summary>
		/// Moves to the next piece from the current point, restarts at its beginning, then moves a
		/// tiny step so the target and pose are refreshed.
		/// </summary>
		public PositionInfo CompleteWipeOut()
		{
			m_PosInfo.m_InDash = false;
			NextPiece(m_PosInfo.m_Position, true);
			m_LanePosition = 0;

			return Move(0.01f);
		}

		public SplineResult Evaluate(double i_Position)
		{
			return m_CurrentLane.Evaluate(m_LaneDirection ? i_Position : 1f - i_Position);
		}

		public Vector3 EvaluatePosition(double i_Position)
		{
			return m_CurrentLane.EvaluatePosition(m_LaneDirection ? i_Position : 1f - i_Position);
		}

		public void NextPiece(Vector3 i_CurrentPos, bool i_Forward)
		{
			m_PosInfo.m_ChangedPiece = true;

			// The length of the piece being left is added even when moving backwards.
			m_CurrentDistance += m_CurrentPiece.GetPieceLength();

			CircuitPiece prev = m_CurrentPiece;

			if (i_Forward)
			{
				m_CurrentPiece = GetNext(m_CurrentPiece);
			}
			else
			{
				m_CurrentPiece = GetPrevious(m_CurrentPiece);
			}
			// Picks the lane nearest the current point, with its direction taken from which half
			// of the lane that point lies in; going backwards, the direction is inverted.
			m_CurrentLane = ClosestSpline(m_CurrentPiece, i_CurrentPos, out m_LaneDirection);

			if (!i_Forward)
			{
				m_LaneDirection = !m_LaneDirection;
			}

			m_LanePrecision = QualityManager.Instance.GetLanePrecision() / m_CurrentPiece.GetSplineLength(m_CurrentLane);

			m_PieceCount++;

			// The lap count rises when leaving the start piece forwards and falls when entering it
			// backwards.
			if ((i_Forward && prev.m_IsStart) || (!i_Forward && m_CurrentPiece.m_IsStart))
			{
				m_CurrentLap += i_Forward ? 1 : -1;

				if (m_LapCallback != null && (m_CurrentLap > m_PreviousLap))
				{
					m_PreviousLap = m_CurrentLap;

					// A callback that returns true is cleared so it won't fire again.
					bool removeCallback = m_LapCallback.Invoke(m_CurrentLap);
					if (removeCallback)
					{
						m_LapCallback = null;
					}
				}
			}

			if (m_ChangePiece != null)
			{
				m_ChangePiece.Invoke(m_CurrentPiece);
			}
		}
	}

	public Circuit(List<CircuitPiece> i_Circuit)
	{
		m_Pieces = i_Circuit;
	}

	public CircuitActor CreateActor(CircuitPiece i_Piece, SplineComputer i_Lane)
	{
		CircuitActor ret = new CircuitActor();
		ret.Setup(i_Piece, i_Lane);
		return ret;
	}

	/// <summary>
	/// Advances i_Delta world units by stepping lane position by m_LanePrecision and summing chord
	/// lengths between evaluated points until they reach i_Delta. A negative delta walks backwards,
	/// and the overshoot is under one step.
	/// </summary>
	private static void MoveThroughSpline(float i_Delta, CircuitActor i_Info)
	{
		if (i_Delta == 0f)
			return;
		double step = Mathf.Sign(i_Delta);
		i_Delta = Mathf.Abs(i_Delta);
		double previousPosition = i_Info.m_LanePosition;
		double currentPosition = i_Info.m_LanePosition;
		Vector3 previousPoint = i_Info.EvaluatePosition(i_Info.m_LanePosition);
		float travelled = 0.0f;
		while (travelled < i_Delta)
		{
			previousPosition = currentPosition;
			currentPosition += i_Info.m_LanePrecision * step;
			// Crossing an end moves to the neighbouring piece and wraps the position by one, so
			// 1.004 becomes 0.004 on the new lane.
			if (currentPosition > 1.0 || currentPosition < 0.0)
			{
				i_Info.NextPiece(previousPoint, (step >= 0.0));
				previousPosition -= 1.0 * step;
				currentPosition -= 1.0 * step;
			}
			Vector3 currentPoint = i_Info.EvaluatePosition(currentPosition);
			travelled += Vector3.Magnitude(previousPoint - currentPoint);
			previousPoint = currentPoint;
		}
		i_Info.m_LanePosition = currentPosition;
		i_Info.m_CurrentTarget = i_Info.Evaluate(i_Info.m_LanePosition);
	}

	/// <summary>
	/// Moves the actor to the other lane at i_Distance from its current spot, counting the sideways
	/// gap between lanes as part of that distance.
	/// </summary>
	private static void SetDashPosition(CircuitActor i_Actor, float i_Distance)
	{
		// Switch lane
		i_Actor.m_CurrentLane = i_Actor.m_CurrentPiece.GetOtherLane(i_Actor.m_CurrentLane);

		double currentPosition = i_Actor.m_LanePosition;
		Vector3 computed_pos = i_Actor.EvaluatePosition(currentPosition);
		float magnitude = Vector3.Magnitude(i_Actor.m_PosInfo.m_Position - computed_pos);
		// Example: a 10-unit dash with 3 units between the lanes leaves 7 units along the new
		// lane.
		double remaining_distance = i_Distance - magnitude;
		float spline_length = i_Actor.m_CurrentPiece.GetSplineLength(i_Actor.m_CurrentLane);

		while (remaining_distance > 0.0)
		{
			// Distance becomes lane fraction through the lane length; any amount past 1 carries
			// into the next piece.
			currentPosition += remaining_distance / (double)spline_length;

			if (currentPosition > 1.0)
			{
				remaining_distance = (currentPosition - 1) * (double)spline_length;
				currentPosition = 0.0;
				i_Actor.NextPiece(i_Actor.EvaluatePosition(1f), true);
				spline_length = i_Actor.m_CurrentPiece.GetSplineLength(i_Actor.m_CurrentLane);
			}
			else
			{
				break;
			}
		}

		i_Actor.m_LanePosition = currentPosition;
		i_Actor.m_CurrentTarget = i_Actor.Evaluate(i_Actor.m_LanePosition);
	}

	private static CircuitPiece GetNext(CircuitPiece i_Previous)
	{
		// A piece that isn't in the list gives index -1 and so yields the first piece.
		int index = m_Pieces.IndexOf(i_Previous);
		if (index == m_Pieces.Count - 1)
		{
			return m_Pieces[0];
		}
		else
		{
			return m_Pieces[index + 1];
		}
	}

	private static CircuitPiece GetPrevious(CircuitPiece i_Previous)
	{
		int index = m_Pieces.IndexOf(i_Previous);
		if (index == 0)
		{
			return m_Pieces[m_Pieces.Count - 1];
		}
		else
		{
			return m_Pieces[index - 1];
		}
	}

	/// <summary>
	/// For each lane, finds the sampled point nearest i_Position and returns the lane with the
	/// nearest one, with ties going to the lowest index. o_Direction is true when that point lies
	/// in the first half of the samples. With no lanes, it returns null and true.
	/// </summary>
	public static SplineComputer ClosestSpline(CircuitPiece i_Piece, Vector3 i_Position, out bool o_Direction)
	{
		int lanes = i_Piece.NumberOfLanes();
		int[] minIndex = new int[lanes];
		float[] minSqrMagnitude = new float[lanes];
		List<Vector3>[] evals = new List<Vector3>[lanes];

		for (int lane = 0; lane < lanes; ++lane)
		{
			evals[lane] = i_Piece.GetSplineEvaluation(lane);
			minSqrMagnitude[lane] = float.MaxValue;

			for (int i = 0; i < evals[lane].Count; i++)
			{
				float sqrMagnitude = Vector3.SqrMagnitude(evals[lane][i] - i_Position);
				if (sqrMagnitude < minSqrMagnitude[lane])
				{
					minIndex[lane] = i;
					minSqrMagnitude[lane] = sqrMagnitude;
				}
			}
		}

		float min = Mathf.Min(minSqrMagnitude);

		for (int lane = 0; lane < lanes; ++lane)
		{
			if (min == minSqrMagnitude[lane])
			{
				o_Direction = minIndex[lane] < evals[lane].Count / 2;
				return i_Piece.GetLane(lane);
			}
		}

		o_Direction = true;
		return null;
	}

	public static PositionInfo PosAfterActor(CircuitActor i_Actor, float i_Distance, bool i_ChangeLane = false)
	{
		return PosAfterActor(i_Actor, i_Distance, i_ChangeLane, out m_UnusedCircuitPiece);
	}

	public static PositionInfo PosAfterActor(CircuitActor i_Actor, float i_Distance, out CircuitPiece i_CurrentPiece)
	{
		return PosAfterActor(i_Actor, i_Distance, false, out i_CurrentPiece);
	}

	/// <summary>
	/// Predicts the pose i_Distance ahead on the actor's lane, or on the other lane when
	/// i_ChangeLane is set, without changing the actor. At piece ends the next lane is chosen from
	/// the actor's own current point. A zero or negative distance returns the current point.
	/// </summary>
	public static PositionInfo PosAfterActor(CircuitActor i_Actor, float i_Distance, bool i_ChangeLane, out CircuitPiece i_CurrentPiece)
	{
		PositionInfo ret = new PositionInfo();

		CircuitPiece currentPiece = i_Actor.m_CurrentPiece;
		SplineComputer currentLane = i_ChangeLane ? currentPiece.GetOtherLane(i_Actor.m_CurrentLane) : i_Actor.m_CurrentLane;
		bool direction = i_Actor.m_LaneDirection;

		double currentPosition = i_Actor.m_LanePosition;
		Vector3 computed_pos = currentLane.EvaluatePosition(direction ? currentPosition : 1d - currentPosition);
		double remaining_distance = i_Distance;
		float spline_length = currentPiece.GetSplineLength(currentLane);

		while (remaining_distance > 0.0)
		{
			currentPosition += remaining_distance / (double)spline_length;

			if (currentPosition > 1.0)
			{
				remaining_distance = (currentPosition - 1) * (double)spline_length;
				currentPosition = 0.0;

				currentPiece = GetNext(currentPiece);
				currentLane = ClosestSpline(currentPiece, computed_pos, out direction);
				spline_length = currentPiece.GetSplineLength(currentLane);
			}
			else
			{
				break;
			}
		}

		SplineResult result = currentLane.Evaluate(direction ? currentPosition : 1d - currentPosition);
		// If evaluation returns null, the pose keeps its default values.
		if (result != null)
		{
			ret.m_Position = result.position;
			ret.m_Direction = result.direction * (direction ? 1f : -1f);
			ret.m_Normal = result.normal;
		}

		i_CurrentPiece = currentPiece;
		return ret;
	}
}
