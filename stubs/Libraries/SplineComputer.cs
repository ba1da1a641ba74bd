// Stand-in for Dreamteck Splines' SplineComputer and SplineResult (Dreamteck.Splines): a Catmull-Rom spline through its points, evaluated for real.
using System;
using UnityEngine;

namespace Dreamteck.Splines
{
	/// <summary>A point on a spline: world position, unit direction, normal (up), and the percent it was evaluated at.</summary>
	public class SplineResult
	{
		public Vector3 position;
		public Vector3 direction;
		public Vector3 normal;
		public double percent;
	}

	/// <summary>A Catmull-Rom curve through m_Points, given in this transform's local space (a view writes
	/// "m_Points":[[x,y,z],...]; optional "m_Normals", one per point, else up). Percent 0..1 runs along it by arc length.</summary>
	public class SplineComputer : MonoBehaviour
	{
		const int SAMPLES = 16;

		public Vector3[] m_Points = new Vector3[0];
		public Vector3[] m_Normals = new Vector3[0];

		Vector3[] m_BuiltFrom;
		Vector3[] m_Samples;
		double[] m_Distances;

		/// <summary>The computer's world position.</summary>
		public Vector3 position => transform.position;

		public Vector3 EvaluatePosition(double i_Percent) => Evaluate(i_Percent).position;

		public SplineResult Evaluate(double i_Percent)
		{
			Build();
			double percent = Math.Clamp(i_Percent, 0.0, 1.0), distance = percent * m_Distances[m_Distances.Length - 1];
			int k = Array.BinarySearch(m_Distances, distance);
			k = Math.Clamp(k >= 0 ? k : ~k - 1, 0, Math.Max(m_Distances.Length - 2, 0));
			double span = k + 1 < m_Distances.Length ? m_Distances[k + 1] - m_Distances[k] : 0.0;
			double u = (k + (span > 0 ? (distance - m_Distances[k]) / span : 0.0)) / SAMPLES;
			int segment = Math.Clamp((int)u, 0, Math.Max(m_Points.Length - 2, 0));
			float t = (float)(u - segment);

			Vector3 local = CatmullRom(segment, t, out Vector3 tangent);
			Vector3 normal = m_Normals.Length == m_Points.Length && m_Points.Length > 1 ? Vector3.Lerp(m_Normals[segment], m_Normals[segment + 1], t) : Vector3.up;
			Vector3 world = transform.TransformPoint(local);
			return new SplineResult
			{
				position = world,
				direction = (transform.TransformPoint(local + tangent.normalized) - world).normalized,
				normal = transform.TransformDirection(normal.normalized),
				percent = percent,
			};
		}

		/// <summary>World length between two percents.</summary>
		public float CalculateLength(double i_From = 0.0, double i_To = 1.0)
		{
			Build();
			double total = m_Distances[m_Distances.Length - 1], from = Math.Clamp(i_From, 0.0, 1.0) * total, to = Math.Clamp(i_To, 0.0, 1.0) * total;
			Vector3 last = EvaluatePosition(i_From);
			float length = 0f;
			for (int k = 0; k < m_Samples.Length; k++)
				if (m_Distances[k] > from && m_Distances[k] < to)
				{
					Vector3 point = transform.TransformPoint(m_Samples[k]);
					length += (point - last).magnitude;
					last = point;
				}
			return length + (EvaluatePosition(i_To) - last).magnitude;
		}

		/// <summary>Samples the curve (local space) with cumulative distances, when the points changed.</summary>
		void Build()
		{
			if (m_BuiltFrom == m_Points && m_Samples != null)
				return;
			m_BuiltFrom = m_Points;
			int segments = Math.Max(m_Points.Length - 1, 0);
			m_Samples = new Vector3[segments * SAMPLES + 1];
			m_Distances = new double[m_Samples.Length];
			for (int k = 0; k < m_Samples.Length; k++)
			{
				int segment = Math.Clamp(k / SAMPLES, 0, Math.Max(segments - 1, 0));
				m_Samples[k] = CatmullRom(segment, k / (float)SAMPLES - segment, out _);
				if (k > 0)
					m_Distances[k] = m_Distances[k - 1] + (m_Samples[k] - m_Samples[k - 1]).magnitude;
			}
		}

		/// <summary>Position and derivative on segment i_Segment (from point i to i+1) at i_T; end points are repeated.</summary>
		Vector3 CatmullRom(int i_Segment, float i_T, out Vector3 o_Tangent)
		{
			int last = m_Points.Length - 1;
			if (last <= 0)
			{
				o_Tangent = Vector3.forward;
				return last == 0 ? m_Points[0] : Vector3.zero;
			}
			Vector3 p0 = m_Points[Math.Max(i_Segment - 1, 0)], p1 = m_Points[i_Segment], p2 = m_Points[i_Segment + 1], p3 = m_Points[Math.Min(i_Segment + 2, last)];
			Vector3 a = 2f * p1, b = p2 - p0, c = 2f * p0 - 5f * p1 + 4f * p2 - p3, d = -p0 + 3f * p1 - 3f * p2 + p3;
			o_Tangent = 0.5f * (b + 2f * c * i_T + 3f * d * i_T * i_T);
			return 0.5f * (a + b * i_T + c * i_T * i_T + d * i_T * i_T * i_T);
		}
	}
}
