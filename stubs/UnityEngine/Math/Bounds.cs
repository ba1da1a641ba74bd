// Stand-in for Unity's Bounds (UnityEngine): an axis-aligned box from center and size.
using System;

namespace UnityEngine
{
	[Serializable]
	public struct Bounds
	{
		Vector3 m_Center;
		Vector3 m_Extents;

		public Bounds(Vector3 i_Center, Vector3 i_Size) { m_Center = i_Center; m_Extents = i_Size * 0.5f; }

		public Vector3 center { get { return m_Center; } set { m_Center = value; } }
		public Vector3 size { get { return m_Extents * 2f; } set { m_Extents = value * 0.5f; } }
		public Vector3 min => m_Center - m_Extents;
		public Vector3 max => m_Center + m_Extents;

		/// <summary>True when the point is inside or on the box.</summary>
		public bool Contains(Vector3 i_Point)
		{
			Vector3 l_Min = min, l_Max = max;
			return i_Point.x >= l_Min.x && i_Point.x <= l_Max.x && i_Point.y >= l_Min.y && i_Point.y <= l_Max.y && i_Point.z >= l_Min.z && i_Point.z <= l_Max.z;
		}

		/// <summary>The point of the box nearest to i_Point (i_Point itself when inside).</summary>
		public Vector3 ClosestPoint(Vector3 i_Point) => Vector3.Min(Vector3.Max(i_Point, min), max);

		/// <summary>True when the boxes overlap or touch.</summary>
		public bool Intersects(Bounds i_Other)
		{
			Vector3 l_Min = min, l_Max = max, l_OMin = i_Other.min, l_OMax = i_Other.max;
			return l_Min.x <= l_OMax.x && l_Max.x >= l_OMin.x && l_Min.y <= l_OMax.y && l_Max.y >= l_OMin.y && l_Min.z <= l_OMax.z && l_Max.z >= l_OMin.z;
		}

		public override string ToString() => "Center: " + m_Center + ", Extents: " + m_Extents;
	}
}
