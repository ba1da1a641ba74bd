// Stand-in for Unity's AnimationCurve and Keyframe (UnityEngine): keys evaluated with cubic Hermite segments from their tangents.
using System;

namespace UnityEngine
{
	[Serializable]
	public struct Keyframe
	{
		public float m_Time;
		public float m_Value;
		public float m_InTangent;
		public float m_OutTangent;

		public Keyframe(float i_Time, float i_Value) : this(i_Time, i_Value, 0f, 0f) { }
		public Keyframe(float i_Time, float i_Value, float i_InTangent, float i_OutTangent)
		{
			m_Time = i_Time; m_Value = i_Value; m_InTangent = i_InTangent; m_OutTangent = i_OutTangent;
		}

		public float time { get { return m_Time; } set { m_Time = value; } }
	}

	/// <summary>In JSON: {"m_Keys":[{"m_Time":0,"m_Value":0,"m_InTangent":0,"m_OutTangent":0}, ...]}, keys sorted by time.</summary>
	[Serializable]
	public class AnimationCurve
	{
		public Keyframe[] m_Keys;

		public AnimationCurve() { m_Keys = new Keyframe[0]; }
		public AnimationCurve(params Keyframe[] i_Keys)
		{
			m_Keys = (Keyframe[])i_Keys.Clone();
			Array.Sort(m_Keys, (i_A, i_B) => i_A.m_Time.CompareTo(i_B.m_Time));
		}

		/// <summary>A copy of the keys.</summary>
		public Keyframe[] keys
		{
			get { return (Keyframe[])Keys.Clone(); }
			set { m_Keys = (Keyframe[])value.Clone(); Array.Sort(m_Keys, (i_A, i_B) => i_A.m_Time.CompareTo(i_B.m_Time)); }
		}
		public int length => Keys.Length;
		public Keyframe this[int i_Index] => Keys[i_Index];

		Keyframe[] Keys => m_Keys ?? (m_Keys = new Keyframe[0]);

		/// <summary>A straight line from (start, startValue) to (end, endValue).</summary>
		public static AnimationCurve Linear(float i_TimeStart, float i_ValueStart, float i_TimeEnd, float i_ValueEnd)
		{
			float l_Slope = i_TimeEnd != i_TimeStart ? (i_ValueEnd - i_ValueStart) / (i_TimeEnd - i_TimeStart) : 0f;
			return new AnimationCurve(new Keyframe(i_TimeStart, i_ValueStart, 0f, l_Slope), new Keyframe(i_TimeEnd, i_ValueEnd, l_Slope, 0f));
		}

		/// <summary>The curve's value at a time; clamped to the end keys outside them, 0 with no key.</summary>
		public float Evaluate(float i_Time)
		{
			Keyframe[] l_Keys = Keys;
			if (l_Keys.Length == 0)
				return 0f;
			if (i_Time <= l_Keys[0].m_Time)
				return l_Keys[0].m_Value;
			int l_Last = l_Keys.Length - 1;
			if (i_Time >= l_Keys[l_Last].m_Time)
				return l_Keys[l_Last].m_Value;
			int l_I = 0;
			while (i_Time >= l_Keys[l_I + 1].m_Time)
				l_I++;
			Keyframe l_A = l_Keys[l_I], l_B = l_Keys[l_I + 1];
			float l_Dt = l_B.m_Time - l_A.m_Time;
			// An infinite tangent makes a step segment.
			if (float.IsInfinity(l_A.m_OutTangent) || float.IsInfinity(l_B.m_InTangent))
				return l_A.m_Value;
			float l_S = (i_Time - l_A.m_Time) / l_Dt;
			float l_S2 = l_S * l_S, l_S3 = l_S2 * l_S;
			return (2f * l_S3 - 3f * l_S2 + 1f) * l_A.m_Value + (l_S3 - 2f * l_S2 + l_S) * l_A.m_OutTangent * l_Dt
				+ (-2f * l_S3 + 3f * l_S2) * l_B.m_Value + (l_S3 - l_S2) * l_B.m_InTangent * l_Dt;
		}
	}
}
