// Stand-in for Unity's Rect (UnityEngine): a 2D rectangle from x, y, width and height.
using System;

namespace UnityEngine
{
	[Serializable]
	public struct Rect
	{
		float m_XMin;
		float m_YMin;
		float m_Width;
		float m_Height;

		public Rect(float i_X, float i_Y, float i_Width, float i_Height) { m_XMin = i_X; m_YMin = i_Y; m_Width = i_Width; m_Height = i_Height; }

		public float x { get { return m_XMin; } set { m_XMin = value; } }
		public float y { get { return m_YMin; } set { m_YMin = value; } }
		public float width { get { return m_Width; } set { m_Width = value; } }
		public float height { get { return m_Height; } set { m_Height = value; } }
		public Vector2 size { get { return new Vector2(m_Width, m_Height); } set { m_Width = value.x; m_Height = value.y; } }
		public Vector2 center => new Vector2(m_XMin + m_Width / 2f, m_YMin + m_Height / 2f);
		/// <summary>
		/// Read-only here; Unity's xMin and yMin setters move that edge and keep the opposite edge
		/// fixed.
		/// </summary>
		public float xMin => Math.Min(m_XMin, m_XMin + m_Width);
		public float yMin => Math.Min(m_YMin, m_YMin + m_Height);

		public override string ToString() => string.Format(System.Globalization.CultureInfo.InvariantCulture, "(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", m_XMin, m_YMin, m_Width, m_Height);
	}
}
