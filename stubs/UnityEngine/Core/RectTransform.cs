// Stand-in for Unity's RectTransform and RectTransformUtility (UnityEngine): UI rectangles from anchors, pivot, size and position.
namespace UnityEngine
{
	/// <summary>A Transform with a rectangle placed by anchors inside the parent's rectangle.</summary>
	public sealed class RectTransform : Transform
	{
		Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f), m_AnchorMax = new Vector2(0.5f, 0.5f), m_Pivot = new Vector2(0.5f, 0.5f), m_SizeDelta = new Vector2(100f, 100f);

		internal RectTransform() { }
		internal void CopyFrom(RectTransform i_Src) { m_AnchorMin = i_Src.m_AnchorMin; m_AnchorMax = i_Src.m_AnchorMax; m_Pivot = i_Src.m_Pivot; m_SizeDelta = i_Src.m_SizeDelta; }

		Rect ParentRect => m_Parent is RectTransform l_P ? l_P.rect : new Rect(0f, 0f, 0f, 0f);
		/// <summary>The point of the parent rectangle that anchoredPosition is measured from.</summary>
		Vector2 AnchorReference
		{
			get
			{
				Rect l_P = ParentRect;
				Vector2 l_A = m_AnchorMin + (m_AnchorMax - m_AnchorMin) * m_Pivot;
				return new Vector2(l_P.xMin + l_P.width * l_A.x, l_P.yMin + l_P.height * l_A.y);
			}
		}

		public Vector2 anchoredPosition
		{
			get { Vector2 l_R = AnchorReference; return new Vector2(m_LocalPosition.x - l_R.x, m_LocalPosition.y - l_R.y); }
			set { Vector2 l_R = AnchorReference; m_LocalPosition = new Vector3(l_R.x + value.x, l_R.y + value.y, m_LocalPosition.z); }
		}
		public Vector2 sizeDelta { get => m_SizeDelta; set => m_SizeDelta = value; }

		/// <summary>The rectangle in local space, around the pivot.</summary>
		public Rect rect
		{
			get
			{
				Rect l_P = ParentRect;
				Vector2 l_Size = m_SizeDelta + new Vector2(l_P.width * (m_AnchorMax.x - m_AnchorMin.x), l_P.height * (m_AnchorMax.y - m_AnchorMin.y));
				return new Rect(-m_Pivot.x * l_Size.x, -m_Pivot.y * l_Size.y, l_Size.x, l_Size.y);
			}
		}

		public Vector2 offsetMin
		{
			get => anchoredPosition - m_SizeDelta * m_Pivot;
			set
			{
				Vector2 l_Offset = value - offsetMin;
				m_SizeDelta -= l_Offset;
				anchoredPosition += l_Offset * (Vector2.one - m_Pivot);
			}
		}
		public Vector2 offsetMax
		{
			get => anchoredPosition + m_SizeDelta * (Vector2.one - m_Pivot);
			set
			{
				Vector2 l_Offset = value - offsetMax;
				m_SizeDelta += l_Offset;
				anchoredPosition += l_Offset * m_Pivot;
			}
		}
	}

	/// <summary>Screen-to-rectangle conversions for UI input.</summary>
	public static class RectTransformUtility
	{
		/// <summary>The screen point in the rectangle's local space (screen-space canvases: world units are pixels).</summary>
		public static bool ScreenPointToLocalPointInRectangle(RectTransform i_Rect, Vector2 i_ScreenPoint, Camera i_Camera, out Vector2 o_LocalPoint)
		{
			Vector3 l_Local = i_Rect.InverseTransformPoint(new Vector3(i_ScreenPoint.x, i_ScreenPoint.y, i_Rect.position.z));
			o_LocalPoint = new Vector2(l_Local.x, l_Local.y);
			return true;
		}
	}
}
