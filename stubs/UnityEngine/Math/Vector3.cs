// Stand-in for Unity's Vector3 (UnityEngine): a 3D vector with Unity's operators, equality and helpers.
using System;
using System.Globalization;

namespace UnityEngine
{
	[Serializable]
	public struct Vector3 : IEquatable<Vector3>
	{
		/// <summary>
		/// Unlike Unity's Vector3, this stub has no indexer, so v[0] does not compile.
		/// </summary>
		public float x;
		public float y;
		public float z;

		public Vector3(float i_X, float i_Y, float i_Z) { x = i_X; y = i_Y; z = i_Z; }
		public Vector3(float i_X, float i_Y) { x = i_X; y = i_Y; z = 0f; }

		/// <summary>
		/// Unity also defines left and back, which this stub lacks.
		/// </summary>
		public static Vector3 zero => new Vector3(0f, 0f, 0f);
		public static Vector3 one => new Vector3(1f, 1f, 1f);
		public static Vector3 up => new Vector3(0f, 1f, 0f);
		public static Vector3 down => new Vector3(0f, -1f, 0f);
		public static Vector3 right => new Vector3(1f, 0f, 0f);
		public static Vector3 forward => new Vector3(0f, 0f, 1f);

		public float magnitude => (float)Math.Sqrt(x * x + y * y + z * z);
		public float sqrMagnitude => x * x + y * y + z * z;
		/// <summary>Unit vector, or zero when the length is under 1e-5.</summary>
		public Vector3 normalized
		{
			get { float l_Mag = magnitude; return l_Mag > 1e-5f ? this / l_Mag : zero; }
		}

		public void Scale(Vector3 i_Scale) { x *= i_Scale.x; y *= i_Scale.y; z *= i_Scale.z; }

		public static float Magnitude(Vector3 i_V) => i_V.magnitude;
		public static float SqrMagnitude(Vector3 i_V) => i_V.sqrMagnitude;
		public static float Dot(Vector3 i_A, Vector3 i_B) => i_A.x * i_B.x + i_A.y * i_B.y + i_A.z * i_B.z;
		public static Vector3 Cross(Vector3 i_A, Vector3 i_B) =>
			new Vector3(i_A.y * i_B.z - i_A.z * i_B.y, i_A.z * i_B.x - i_A.x * i_B.z, i_A.x * i_B.y - i_A.y * i_B.x);
		public static float Distance(Vector3 i_A, Vector3 i_B) => (i_A - i_B).magnitude;
		public static Vector3 Scale(Vector3 i_A, Vector3 i_B) => new Vector3(i_A.x * i_B.x, i_A.y * i_B.y, i_A.z * i_B.z);
		public static Vector3 Min(Vector3 i_A, Vector3 i_B) => new Vector3(Math.Min(i_A.x, i_B.x), Math.Min(i_A.y, i_B.y), Math.Min(i_A.z, i_B.z));
		public static Vector3 Max(Vector3 i_A, Vector3 i_B) => new Vector3(Math.Max(i_A.x, i_B.x), Math.Max(i_A.y, i_B.y), Math.Max(i_A.z, i_B.z));

		/// <summary>Lerp with t clamped to [0, 1].</summary>
		public static Vector3 Lerp(Vector3 i_A, Vector3 i_B, float i_T)
		{
			i_T = Mathf.Clamp01(i_T);
			return new Vector3(i_A.x + (i_B.x - i_A.x) * i_T, i_A.y + (i_B.y - i_A.y) * i_T, i_A.z + (i_B.z - i_A.z) * i_T);
		}

		public static Vector3 MoveTowards(Vector3 i_Current, Vector3 i_Target, float i_MaxDelta)
		{
			Vector3 l_Delta = i_Target - i_Current;
			float l_SqrDist = l_Delta.sqrMagnitude;
			if (l_SqrDist == 0f || (i_MaxDelta >= 0f && l_SqrDist <= i_MaxDelta * i_MaxDelta))
				return i_Target;
			return i_Current + l_Delta / (float)Math.Sqrt(l_SqrDist) * i_MaxDelta;
		}

		public static Vector3 ClampMagnitude(Vector3 i_V, float i_MaxLength)
		{
			float l_Sqr = i_V.sqrMagnitude;
			return l_Sqr > i_MaxLength * i_MaxLength ? i_V / (float)Math.Sqrt(l_Sqr) * i_MaxLength : i_V;
		}

		public static Vector3 operator +(Vector3 i_A, Vector3 i_B) => new Vector3(i_A.x + i_B.x, i_A.y + i_B.y, i_A.z + i_B.z);
		public static Vector3 operator -(Vector3 i_A, Vector3 i_B) => new Vector3(i_A.x - i_B.x, i_A.y - i_B.y, i_A.z - i_B.z);
		public static Vector3 operator -(Vector3 i_A) => new Vector3(-i_A.x, -i_A.y, -i_A.z);
		public static Vector3 operator *(Vector3 i_A, float i_D) => new Vector3(i_A.x * i_D, i_A.y * i_D, i_A.z * i_D);
		public static Vector3 operator *(float i_D, Vector3 i_A) => new Vector3(i_A.x * i_D, i_A.y * i_D, i_A.z * i_D);
		public static Vector3 operator /(Vector3 i_A, float i_D) => new Vector3(i_A.x / i_D, i_A.y / i_D, i_A.z / i_D);
		/// <summary>Equal when closer than 1e-5.</summary>
		public static bool operator ==(Vector3 i_A, Vector3 i_B) => (i_A - i_B).sqrMagnitude < 9.99999944E-11f;
		public static bool operator !=(Vector3 i_A, Vector3 i_B) => !(i_A == i_B);

		public bool Equals(Vector3 i_Other) => x.Equals(i_Other.x) && y.Equals(i_Other.y) && z.Equals(i_Other.z);
		public override bool Equals(object i_Other) => i_Other is Vector3 l_V && Equals(l_V);
		/// <summary>
		/// HashCode.Combine is seeded per process, so these hashes change from run to run, unlike
		/// Unity's, which mixes the components' own hashes with shifts and XOR and stays the same
		/// across runs.
		/// </summary>
		public override int GetHashCode() => HashCode.Combine(x, y, z);
		public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2}, {2:F2})", x, y, z);
	}
}
