// Stand-in for Unity's layout components (UnityEngine.UI: LayoutElement, HorizontalLayoutGroup): a row of children, placed at each frame end.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public class LayoutElement : UIBehaviour
	{
		[SerializeField] bool m_IgnoreLayout;

		public bool ignoreLayout { get { return m_IgnoreLayout; } set { m_IgnoreLayout = value; } }
	}

	[RequireComponent(typeof(RectTransform))]
	public class HorizontalLayoutGroup : UIBehaviour
	{
		[SerializeField] float m_Spacing;

		public float spacing { get { return m_Spacing; } set { m_Spacing = value; } }

		/// <summary>Lines the active children up from the left edge, spacing apart (Unity rebuilds layouts before drawing).</summary>
		void LateUpdate()
		{
			RectTransform rect = transform as RectTransform;
			float x = rect.rect.xMin;
			for (int i = 0; i < rect.childCount; i++)
			{
				RectTransform child = rect.GetChild(i) as RectTransform;
				LayoutElement element = child != null ? child.GetComponent<LayoutElement>() : null;
				if (child == null || !child.gameObject.activeSelf || (element != null && element.ignoreLayout))
					continue;
				Rect childRect = child.rect;
				Vector3 position = child.localPosition;
				child.localPosition = new Vector3(x - childRect.xMin, position.y, position.z);
				x += childRect.width + m_Spacing;
			}
		}
	}
}
