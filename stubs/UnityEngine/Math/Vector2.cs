// Stand-in for Unity's Vector2 (UnityEngine): a 2D vector with Unity's operators and the conversions to and from Vector3.
using System;
using System.Globalization;

namespace UnityEngine
{
	[Serializable]
	public struct Vector2 : IEquatable<Vector2>
	{
		public float x;
		public float y;

		public Vector2(float i_X, float i_Y) { x = i_X; y = i_Y; }

		/// <summary>
		/// Only zero and one are defined here; Unity also has up, down, left, right and the
		/// infinity constants.
		/// </summary>
		public static Vector2 zero => new Vector2(0f, 0f);
		public static Vector2 one => new Vector2(1f, 1f);

		public float this[int i_Index]
		{
			get { return i_Index == 0 ? x : i_Index == 1 ? y : throw new IndexOutOfRangeException("Invalid Vector2 index!"); }
			set { if (i_Index == 0) x = value; else if (i_Index == 1) y = value; else throw new IndexOutOfRangeException("Invalid Vector2 index!"); }
		}

		public float magnitude => (float)Math.Sqrt(x * x + y * y);
		public float sqrMagnitude => x * x + y * y;

		public static float SqrMagnitude(Vector2 i_V) => i_V.sqrMagnitude;
		public static float Distance(Vector2 i_A, Vector2 i_B) => (i_A - i_B).magnitude;
		/// <summary>Lerp with t clamped to [0, 1].</summary>
		public static Vector2 Lerp(Vector2 i_A, Vector2 i_B, float i_T)
		{
			i_T = Mathf.Clamp01(i_T);
			return new Vector2(i_A.x + (i_B.x - i_A.x) * i_T, i_A.y + (i_B.y - i_A.y) * i_T);
		}
		public static Vector2 MoveTowards(Vector2 i_Current, Vector2 i_Target, float i_MaxDelta)
		{
			Vector2 l_Delta = i_Target - i_Current;
			float l_SqrDist = l_Delta.sqrMagnitude;
			if (l_SqrDist == 0f || (i_MaxDelta >= 0f && l_SqrDist <= i_MaxDelta * i_MaxDelta))
				return i_Target;
			return i_Current + l_Delta / (float)Math.Sqrt(l_SqrDist) * i_MaxDelta;
		}

		public static Vector2 operator +(Vector2 i_A, Vector2 i_B) => new Vector2(i_A.x + i_B.x, i_A.y + i_B.y);
		public static Vector2 operator -(Vector2 i_A, Vector2 i_B) => new Vector2(i_A.x - i_B.x, i_A.y - i_B.y);
		/// <summary>
		/// Only vector times float here; Unity also defines float times vector and unary minus,
		/// which do not compile against this stub.
		/// </summary>
		public static Vector2 operator *(Vector2 i_A, float i_D) => new Vector2(i_A.x * i_D, i_A.y * i_D);
		public static Vector2 operator *(Vector2 i_A, Vector2 i_B) => new Vector2(i_A.x * i_B.x, i_A.y * i_B.y);
		public static Vector2 operator /(Vector2 i_A, float i_D) => new Vector2(i_A.x / i_D, i_A.y / i_D);
		/// <summary>Equal when closer than 1e-5.</summary>
		public static bool operator ==(Vector2 i_A, Vector2 i_B) => (i_A - i_B).sqrMagnitude < 9.99999944E-11f;
		public static bool operator !=(Vector2 i_A, Vector2 i_B) => !(i_A == i_B);
		public static implicit operator Vector2(Vector3 i_V) => new Vector2(i_V.x, i_V.y);
		public static implicit operator Vector3(Vector2 i_V) => new Vector3(i_V.x, i_V.y, 0f);

		public bool Equals(Vector2 i_Other) => x.Equals(i_Other.x) && y.Equals(i_Other.y);
		public override bool Equals(object i_Other) => i_Other is Vector2 l_V && Equals(l_V);
		public override int GetHashCode() => HashCode.Combine(x, y);
		public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2})", x, y);
	}
}
