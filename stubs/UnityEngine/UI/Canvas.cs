// Stand-in for Unity's Canvas and CanvasGroup (UnityEngine): hold sorting, camera and group state.
namespace UnityEngine
{
	/// <summary>A UI root or nested canvas; nothing is drawn, the settings are kept.</summary>
	[RequireComponent(typeof(RectTransform))]
	public class Canvas : Behaviour
	{
		[SerializeField] int m_SortingOrder;
		[SerializeField] bool m_OverrideSorting;
		[SerializeField] bool m_PixelPerfect;
		[SerializeField] bool m_OverridePixelPerfect;
		[SerializeField] Camera m_Camera;

		public int sortingOrder { get { return m_SortingOrder; } set { m_SortingOrder = value; } }
		public bool overrideSorting { get { return m_OverrideSorting; } set { m_OverrideSorting = value; } }
		public bool pixelPerfect { get { return m_PixelPerfect; } set { m_PixelPerfect = value; } }
		public bool overridePixelPerfect { get { return m_OverridePixelPerfect; } set { m_OverridePixelPerfect = value; } }
		public Camera worldCamera { get { return m_Camera; } set { m_Camera = value; } }
	}

	/// <summary>Alpha and interaction switches for a UI subtree; Selectable.IsInteractable reads interactable.</summary>
	public class CanvasGroup : Behaviour
	{
		[SerializeField] float m_Alpha = 1f;
		[SerializeField] bool m_Interactable = true;
		[SerializeField] bool m_IgnoreParentGroups;

		public float alpha { get { return m_Alpha; } set { m_Alpha = Mathf.Clamp01(value); } }
		public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
		public bool ignoreParentGroups { get { return m_IgnoreParentGroups; } set { m_IgnoreParentGroups = value; } }
	}
}
