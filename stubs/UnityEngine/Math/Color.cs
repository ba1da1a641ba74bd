// Stand-in for Unity's Color (UnityEngine): an RGBA float colour with the named colours and Lerp the game uses.
using System;
using System.Globalization;

namespace UnityEngine
{
	[Serializable]
	public struct Color : IEquatable<Color>
	{
		public float r;
		public float g;
		public float b;
		public float a;

		public Color(float i_R, float i_G, float i_B, float i_A) { r = i_R; g = i_G; b = i_B; a = i_A; }
		public Color(float i_R, float i_G, float i_B) : this(i_R, i_G, i_B, 1f) { }

		public static Color white => new Color(1f, 1f, 1f, 1f);
		public static Color black => new Color(0f, 0f, 0f, 1f);
		public static Color red => new Color(1f, 0f, 0f, 1f);
		public static Color gray => new Color(0.5f, 0.5f, 0.5f, 1f);

		/// <summary>Lerp with t clamped to [0, 1].</summary>
		public static Color Lerp(Color i_A, Color i_B, float i_T)
		{
			i_T = Mathf.Clamp01(i_T);
			return new Color(i_A.r + (i_B.r - i_A.r) * i_T, i_A.g + (i_B.g - i_A.g) * i_T, i_A.b + (i_B.b - i_A.b) * i_T, i_A.a + (i_B.a - i_A.a) * i_T);
		}


		/// <summary>
		/// There is no == operator here, unlike Unity, whose == compares colours approximately
		/// through Vector4; Equals is exact in both.
		/// </summary>
		public bool Equals(Color i_Other) => r.Equals(i_Other.r) && g.Equals(i_Other.g) && b.Equals(i_Other.b) && a.Equals(i_Other.a);
		public override bool Equals(object i_Other) => i_Other is Color l_C && Equals(l_C);
		public override int GetHashCode() => HashCode.Combine(r, g, b, a);
		public override string ToString() => string.Format(CultureInfo.InvariantCulture, "RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a);
	}
}
