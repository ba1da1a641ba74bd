// Stand-in for Unity's event system data (UnityEngine.EventSystems: UIBehaviour, EventSystem, BaseEventData, PointerEventData, RaycastResult, handler interfaces).
namespace UnityEngine.EventSystems
{
	/// <summary>Base of the UI components.</summary>
	public abstract class UIBehaviour : MonoBehaviour
	{
		public virtual bool IsActive() { return isActiveAndEnabled; }
	}

	/// <summary>The scene's event system; the pointer host does the input module's work.</summary>
	public class EventSystem : UIBehaviour
	{
		/// <summary>The first active event system, or null.</summary>
		public static EventSystem current
		{
			get
			{
				foreach (EventSystem system in FindObjectsOfType<EventSystem>())
					if (system.isActiveAndEnabled)
						return system;
				return null;
			}
		}
	}

	public class BaseEventData
	{
		public BaseEventData(EventSystem i_EventSystem) { }
	}

	/// <summary>One pointer (finger) from press to release, as the input module fills it.</summary>
	public class PointerEventData : BaseEventData
	{
		public PointerEventData(EventSystem i_EventSystem) : base(i_EventSystem) { }

		public int pointerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 delta { get; set; }
		public Vector2 pressPosition { get; set; }
		public bool dragging { get; set; }
		public bool eligibleForClick { get; set; }
		public RaycastResult pointerCurrentRaycast { get; set; }
		public RaycastResult pointerPressRaycast { get; set; }
		/// <summary>The object that took the press (pointer down or click handler).</summary>
		public GameObject pointerPress { get; set; }
		/// <summary>The object that takes the drag.</summary>
		public GameObject pointerDrag { get; set; }
	}

	/// <summary>One hit of a raycaster.</summary>
	public struct RaycastResult
	{
		public GameObject gameObject;
		public BaseRaycaster module;
		public float distance;
		public Vector3 worldPosition;
		public Vector3 worldNormal;
		public Vector2 screenPosition;
	}

	public interface IEventSystemHandler { }
	public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData i_EventData); }
	public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData i_EventData); }
	public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData i_EventData); }
	public interface IInitializePotentialDragHandler : IEventSystemHandler { void OnInitializePotentialDrag(PointerEventData i_EventData); }
	public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData i_EventData); }
	public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData i_EventData); }
	public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData i_EventData); }
}
