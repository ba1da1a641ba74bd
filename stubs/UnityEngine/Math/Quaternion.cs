// Stand-in for Unity's Quaternion (UnityEngine): rotations with Unity's Euler order (Z, then X, then Y) and helpers.
using System;
using System.Globalization;

namespace UnityEngine
{
	[Serializable]
	public struct Quaternion : IEquatable<Quaternion>
	{
		public float x;
		public float y;
		public float z;
		public float w;

		public Quaternion(float i_X, float i_Y, float i_Z, float i_W) { x = i_X; y = i_Y; z = i_Z; w = i_W; }

		public static Quaternion identity => new Quaternion(0f, 0f, 0f, 1f);

		/// <summary>Euler angles in degrees, each in [0, 360).</summary>
		public Vector3 eulerAngles
		{
			get
			{
				float l_SinX = 2f * (w * x - y * z);
				float l_X, l_Y, l_Z;
				if (Math.Abs(l_SinX) < 0.99999f)
				{
					l_X = (float)Math.Asin(l_SinX);
					l_Y = (float)Math.Atan2(2f * (x * z + w * y), 1f - 2f * (x * x + y * y));
					l_Z = (float)Math.Atan2(2f * (x * y + w * z), 1f - 2f * (x * x + z * z));
				}
				else
				{
					// Gimbal lock: all the turn about the vertical goes to y.
					l_X = (float)(Math.PI / 2 * Math.Sign(l_SinX));
					l_Y = (float)Math.Atan2(-2f * (x * z - w * y), 1f - 2f * (y * y + z * z));
					l_Z = 0f;
				}
				return new Vector3(Wrap360(l_X * Mathf.Rad2Deg), Wrap360(l_Y * Mathf.Rad2Deg), Wrap360(l_Z * Mathf.Rad2Deg));
			}
			set { this = Euler(value); }
		}

		static float Wrap360(float i_Angle)
		{
			i_Angle %= 360f;
			if (i_Angle < 0f)
				i_Angle += 360f;
			return i_Angle >= 360f ? 0f : i_Angle;
		}

		public Quaternion normalized
		{
			get
			{
				float l_Mag = (float)Math.Sqrt(Dot(this, this));
				return l_Mag < Mathf.Epsilon ? identity : new Quaternion(x / l_Mag, y / l_Mag, z / l_Mag, w / l_Mag);
			}
		}

		public static float Dot(Quaternion i_A, Quaternion i_B) => i_A.x * i_B.x + i_A.y * i_B.y + i_A.z * i_B.z + i_A.w * i_B.w;

		public static Quaternion AngleAxis(float i_Angle, Vector3 i_Axis)
		{
			Vector3 l_Axis = i_Axis.normalized;
			double l_Half = i_Angle * Mathf.Deg2Rad * 0.5;
			float l_Sin = (float)Math.Sin(l_Half);
			return new Quaternion(l_Axis.x * l_Sin, l_Axis.y * l_Sin, l_Axis.z * l_Sin, (float)Math.Cos(l_Half));
		}

		/// <summary>Rotation by z degrees about Z, then x about X, then y about Y.</summary>
		public static Quaternion Euler(float i_X, float i_Y, float i_Z) =>
			AngleAxis(i_Y, Vector3.up) * AngleAxis(i_X, Vector3.right) * AngleAxis(i_Z, Vector3.forward);
		public static Quaternion Euler(Vector3 i_Euler) => Euler(i_Euler.x, i_Euler.y, i_Euler.z);

		/// <summary>Rotation whose forward is i_Forward and whose up leans to i_Up; identity for a zero forward.</summary>
		public static Quaternion LookRotation(Vector3 i_Forward, Vector3 i_Up)
		{
			Vector3 l_F = i_Forward.normalized;
			// A zero forward returns identity without any message here, while Unity also logs that
			// the look rotation viewing vector is zero.
			if (l_F == Vector3.zero)
				return identity;
			Vector3 l_R = Vector3.Cross(i_Up, l_F).normalized;
			if (l_R == Vector3.zero)
				return FromToRotation(Vector3.forward, l_F);
			Vector3 l_U = Vector3.Cross(l_F, l_R);
			return FromAxes(l_R, l_U, l_F);
		}
		public static Quaternion LookRotation(Vector3 i_Forward) => LookRotation(i_Forward, Vector3.up);

		/// <summary>The rotation whose matrix has the columns i_R, i_U, i_F (orthonormal).</summary>
		static Quaternion FromAxes(Vector3 i_R, Vector3 i_U, Vector3 i_F)
		{
			float l_Trace = i_R.x + i_U.y + i_F.z;
			Quaternion l_Q;
			if (l_Trace > 0f)
			{
				float l_S = (float)Math.Sqrt(l_Trace + 1f) * 2f;
				l_Q = new Quaternion((i_U.z - i_F.y) / l_S, (i_F.x - i_R.z) / l_S, (i_R.y - i_U.x) / l_S, 0.25f * l_S);
			}
			else if (i_R.x > i_U.y && i_R.x > i_F.z)
			{
				float l_S = (float)Math.Sqrt(1f + i_R.x - i_U.y - i_F.z) * 2f;
				l_Q = new Quaternion(0.25f * l_S, (i_U.x + i_R.y) / l_S, (i_F.x + i_R.z) / l_S, (i_U.z - i_F.y) / l_S);
			}
			else if (i_U.y > i_F.z)
			{
				float l_S = (float)Math.Sqrt(1f + i_U.y - i_R.x - i_F.z) * 2f;
				l_Q = new Quaternion((i_U.x + i_R.y) / l_S, 0.25f * l_S, (i_F.y + i_U.z) / l_S, (i_F.x - i_R.z) / l_S);
			}
			else
			{
				float l_S = (float)Math.Sqrt(1f + i_F.z - i_R.x - i_U.y) * 2f;
				l_Q = new Quaternion((i_F.x + i_R.z) / l_S, (i_F.y + i_U.z) / l_S, 0.25f * l_S, (i_R.y - i_U.x) / l_S);
			}
			return l_Q.normalized;
		}

		/// <summary>
		/// Private in this stub, while Unity exposes Quaternion.FromToRotation as a public method,
		/// so calls to it from outside do not compile here.
		/// </summary>
		static Quaternion FromToRotation(Vector3 i_From, Vector3 i_To)
		{
			Vector3 l_A = i_From.normalized, l_B = i_To.normalized;
			float l_Dot = Vector3.Dot(l_A, l_B);
			if (l_Dot < -0.999999f)
			{
				Vector3 l_Axis = Vector3.Cross(Vector3.right, l_A);
				if (l_Axis.sqrMagnitude < 1e-6f)
					l_Axis = Vector3.Cross(Vector3.up, l_A);
				return AngleAxis(180f, l_Axis);
			}
			Vector3 l_C = Vector3.Cross(l_A, l_B);
			return new Quaternion(l_C.x, l_C.y, l_C.z, 1f + l_Dot).normalized;
		}

		public static Quaternion Inverse(Quaternion i_Q)
		{
			float l_Sqr = Dot(i_Q, i_Q);
			return new Quaternion(-i_Q.x / l_Sqr, -i_Q.y / l_Sqr, -i_Q.z / l_Sqr, i_Q.w / l_Sqr);
		}

		/// <summary>Normalized lerp along the shorter arc, t clamped to [0, 1].</summary>
		public static Quaternion Lerp(Quaternion i_A, Quaternion i_B, float i_T)
		{
			i_T = Mathf.Clamp01(i_T);
			float l_Sign = Dot(i_A, i_B) < 0f ? -1f : 1f;
			return new Quaternion(i_A.x + (l_Sign * i_B.x - i_A.x) * i_T, i_A.y + (l_Sign * i_B.y - i_A.y) * i_T,
				i_A.z + (l_Sign * i_B.z - i_A.z) * i_T, i_A.w + (l_Sign * i_B.w - i_A.w) * i_T).normalized;
		}

		public static Quaternion operator *(Quaternion i_A, Quaternion i_B) => new Quaternion(
			i_A.w * i_B.x + i_A.x * i_B.w + i_A.y * i_B.z - i_A.z * i_B.y,
			i_A.w * i_B.y + i_A.y * i_B.w + i_A.z * i_B.x - i_A.x * i_B.z,
			i_A.w * i_B.z + i_A.z * i_B.w + i_A.x * i_B.y - i_A.y * i_B.x,
			i_A.w * i_B.w - i_A.x * i_B.x - i_A.y * i_B.y - i_A.z * i_B.z);

		/// <summary>Rotates a vector.</summary>
		public static Vector3 operator *(Quaternion i_Q, Vector3 i_V)
		{
			// v + 2w(q x v) + 2 q x (q x v)
			Vector3 l_Q = new Vector3(i_Q.x, i_Q.y, i_Q.z);
			Vector3 l_T = 2f * Vector3.Cross(l_Q, i_V);
			return i_V + i_Q.w * l_T + Vector3.Cross(l_Q, l_T);
		}

		/// <summary>Equal when the rotations (nearly) match.</summary>
		public static bool operator ==(Quaternion i_A, Quaternion i_B) => Dot(i_A, i_B) > 0.999999f;
		public static bool operator !=(Quaternion i_A, Quaternion i_B) => !(i_A == i_B);

		public bool Equals(Quaternion i_Other) => x.Equals(i_Other.x) && y.Equals(i_Other.y) && z.Equals(i_Other.z) && w.Equals(i_Other.w);
		public override bool Equals(object i_Other) => i_Other is Quaternion l_Q && Equals(l_Q);
		/// <summary>
		/// HashCode.Combine is seeded per process, so these hashes change from run to run, unlike
		/// Unity's, which mixes the components' own hashes with shifts and XOR.
		/// </summary>
		public override int GetHashCode() => HashCode.Combine(x, y, z, w);
		public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F5}, {1:F5}, {2:F5}, {3:F5})", x, y, z, w);
	}
}
