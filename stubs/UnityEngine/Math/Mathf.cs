// Stand-in for Unity's Mathf (UnityEngine): float math with Unity's semantics (Sign(0) = 1, clamped Lerp, banker's rounding).
using System;

namespace UnityEngine
{
	public static class Mathf
	{
		public const float PI = (float)Math.PI;
		public const float Infinity = float.PositiveInfinity;
		public const float Deg2Rad = PI / 180f;
		public const float Rad2Deg = 180f / PI;
		/// <summary>
		/// This is always the smallest denormal float here, unlike Unity, which uses the smallest
		/// normal float on platforms that flush denormals to zero.
		/// </summary>
		public static readonly float Epsilon = float.Epsilon;

		public static float Abs(float i_F) => Math.Abs(i_F);
		public static int Abs(int i_V) => Math.Abs(i_V);
		public static float Min(float i_A, float i_B) => i_A < i_B ? i_A : i_B;
		public static int Min(int i_A, int i_B) => i_A < i_B ? i_A : i_B;
		/// <summary>The smallest value, 0 for none.</summary>
		public static float Min(params float[] i_Values)
		{
			if (i_Values.Length == 0)
				return 0f;
			float l_Min = i_Values[0];
			foreach (float l_V in i_Values)
				if (l_V < l_Min)
					l_Min = l_V;
			return l_Min;
		}
		public static float Max(float i_A, float i_B) => i_A > i_B ? i_A : i_B;
		public static float Sqrt(float i_F) => (float)Math.Sqrt(i_F);
		public static float Pow(float i_F, float i_P) => (float)Math.Pow(i_F, i_P);
		/// <summary>1 for zero and positive values, -1 for negative ones.</summary>
		public static float Sign(float i_F) => i_F >= 0f ? 1f : -1f;
		public static float Floor(float i_F) => (float)Math.Floor(i_F);
		public static int CeilToInt(float i_F) => (int)Math.Ceiling(i_F);
		/// <summary>Rounds half to even, as Unity does.</summary>
		public static float Round(float i_F) => (float)Math.Round(i_F);
		public static int RoundToInt(float i_F) => (int)Math.Round(i_F);

		public static float Clamp(float i_V, float i_Min, float i_Max) => i_V < i_Min ? i_Min : i_V > i_Max ? i_Max : i_V;
		public static int Clamp(int i_V, int i_Min, int i_Max) => i_V < i_Min ? i_Min : i_V > i_Max ? i_Max : i_V;
		public static float Clamp01(float i_V) => i_V < 0f ? 0f : i_V > 1f ? 1f : i_V;

		/// <summary>Lerp with t clamped to [0, 1].</summary>
		public static float Lerp(float i_A, float i_B, float i_T) => i_A + (i_B - i_A) * Clamp01(i_T);

		public static float SmoothDamp(float i_Current, float i_Target, ref float i_Velocity, float i_SmoothTime) =>
			SmoothDamp(i_Current, i_Target, ref i_Velocity, i_SmoothTime, Infinity, Time.deltaTime);

		/// <summary>Critically damped spring toward the target that never overshoots it.</summary>
		public static float SmoothDamp(float i_Current, float i_Target, ref float i_Velocity, float i_SmoothTime, float i_MaxSpeed, float i_DeltaTime)
		{
			i_SmoothTime = Math.Max(0.0001f, i_SmoothTime);
			float l_Omega = 2f / i_SmoothTime;
			float l_X = l_Omega * i_DeltaTime;
			float l_Exp = 1f / (1f + l_X + 0.48f * l_X * l_X + 0.235f * l_X * l_X * l_X);
			float l_MaxChange = i_MaxSpeed * i_SmoothTime;
			float l_Change = Clamp(i_Current - i_Target, -l_MaxChange, l_MaxChange);
			float l_Goal = i_Target;
			i_Target = i_Current - l_Change;
			float l_Temp = (i_Velocity + l_Omega * l_Change) * i_DeltaTime;
			i_Velocity = (i_Velocity - l_Omega * l_Temp) * l_Exp;
			float l_Out = i_Target + (l_Change + l_Temp) * l_Exp;
			if (l_Goal - i_Current > 0f == l_Out > l_Goal)
			{
				l_Out = l_Goal;
				// With a zero delta time this gives a velocity of 0, where Unity divides 0 by 0
				// and gets NaN; this case is reached when current already equals the goal.
				i_Velocity = i_DeltaTime > 0f ? (l_Out - l_Goal) / i_DeltaTime : 0f;
			}
			return l_Out;
		}
	}
}
