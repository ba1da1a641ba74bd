// Stand-in for Unity's Matrix4x4 (UnityEngine): a 4x4 transform matrix (TRS and product).
using System;

namespace UnityEngine
{
	/// <summary>
	/// The element fields are private here, unlike Unity's public m00 to m33 fields, so they can
	/// only be reached through the indexer.
	/// </summary>
	public struct Matrix4x4
	{
		// Row-major here; Unity's indexer [row, column] reads the same.
		float m00, m01, m02, m03, m10, m11, m12, m13, m20, m21, m22, m23, m30, m31, m32, m33;

		public static Matrix4x4 identity
		{
			get { Matrix4x4 l_M = default; l_M.m00 = l_M.m11 = l_M.m22 = l_M.m33 = 1f; return l_M; }
		}

		public float this[int i_Row, int i_Column]
		{
			get
			{
				// An out-of-range pair that still lands in 0 to 15 reads some other element here,
				// as [0, 4] gives m10, while Unity indexes row + column * 4, throws for [0, 4] and
				// reads m01 for [4, 0].
				switch (i_Row * 4 + i_Column)
				{
					case 0: return m00; case 1: return m01; case 2: return m02; case 3: return m03;
					case 4: return m10; case 5: return m11; case 6: return m12; case 7: return m13;
					case 8: return m20; case 9: return m21; case 10: return m22; case 11: return m23;
					case 12: return m30; case 13: return m31; case 14: return m32; case 15: return m33;
					default: throw new IndexOutOfRangeException("Invalid matrix index!");
				}
			}
			set
			{
				switch (i_Row * 4 + i_Column)
				{
					case 0: m00 = value; break; case 1: m01 = value; break; case 2: m02 = value; break; case 3: m03 = value; break;
					case 4: m10 = value; break; case 5: m11 = value; break; case 6: m12 = value; break; case 7: m13 = value; break;
					case 8: m20 = value; break; case 9: m21 = value; break; case 10: m22 = value; break; case 11: m23 = value; break;
					case 12: m30 = value; break; case 13: m31 = value; break; case 14: m32 = value; break; case 15: m33 = value; break;
					default: throw new IndexOutOfRangeException("Invalid matrix index!");
				}
			}
		}

		/// <summary>Translation * rotation * scale.</summary>
		public static Matrix4x4 TRS(Vector3 i_Pos, Quaternion i_Rot, Vector3 i_Scale)
		{
			Vector3 l_R = i_Rot * new Vector3(i_Scale.x, 0f, 0f);
			Vector3 l_U = i_Rot * new Vector3(0f, i_Scale.y, 0f);
			Vector3 l_F = i_Rot * new Vector3(0f, 0f, i_Scale.z);
			Matrix4x4 l_M = identity;
			l_M.m00 = l_R.x; l_M.m10 = l_R.y; l_M.m20 = l_R.z;
			l_M.m01 = l_U.x; l_M.m11 = l_U.y; l_M.m21 = l_U.z;
			l_M.m02 = l_F.x; l_M.m12 = l_F.y; l_M.m22 = l_F.z;
			l_M.m03 = i_Pos.x; l_M.m13 = i_Pos.y; l_M.m23 = i_Pos.z;
			return l_M;
		}

		public static Matrix4x4 operator *(Matrix4x4 i_A, Matrix4x4 i_B)
		{
			Matrix4x4 l_M = default;
			for (int l_R = 0; l_R < 4; l_R++)
				for (int l_C = 0; l_C < 4; l_C++)
					l_M[l_R, l_C] = i_A[l_R, 0] * i_B[0, l_C] + i_A[l_R, 1] * i_B[1, l_C] + i_A[l_R, 2] * i_B[2, l_C] + i_A[l_R, 3] * i_B[3, l_C];
			return l_M;
		}
	}
}
