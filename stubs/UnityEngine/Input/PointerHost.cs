// Stand-in host side of Unity's pointer input module (no Unity counterpart): press, move, release, click and drag on an object or at a screen point.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.StandIn
{
	/// <summary>Does the input module's work for one pointer per id: down, potential drag, begin drag past 10 px, drag, up, click, end drag. Each pointer is also a touch of the same finger id.</summary>
	public static class PointerHost
	{
		const float c_DragThreshold = 10f;

		static readonly Dictionary<int, PointerEventData> m_Pointers = new Dictionary<int, PointerEventData>();
		static readonly HashSet<int> m_OnObject = new HashSet<int>();

		/// <summary>Presses on an object, as if the raycast had hit it at i_Position.</summary>
		public static PointerEventData Press(GameObject i_Target, Vector2 i_Position = default(Vector2), int i_PointerId = 0)
		{
			return Press(new RaycastResult { gameObject = i_Target, screenPosition = i_Position }, i_Position, i_PointerId, true);
		}

		/// <summary>Presses at a screen point, on what the physics raycasters hit there (nothing if none).</summary>
		public static PointerEventData Press(Vector2 i_Position, int i_PointerId = 0)
		{
			return Press(Raycast(i_Position), i_Position, i_PointerId, false);
		}

		static PointerEventData Press(RaycastResult i_Hit, Vector2 i_Position, int i_PointerId, bool i_OnObject)
		{
			Release(i_PointerId);
			PointerEventData data = new PointerEventData(EventSystem.current)
			{
				pointerId = i_PointerId, position = i_Position, pressPosition = i_Position, eligibleForClick = true,
				pointerCurrentRaycast = i_Hit, pointerPressRaycast = i_Hit
			};
			m_Pointers[i_PointerId] = data;
			if (i_OnObject)
				m_OnObject.Add(i_PointerId);
			InputHost.TouchDown(i_PointerId, i_Position);
			GameObject target = i_Hit.gameObject;
			if (target != null)
			{
				GameObject press = ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.pointerDownHandler);
				data.pointerPress = press != null ? press : ExecuteEvents.GetEventHandler<IPointerClickHandler>(target);
				data.pointerDrag = ExecuteEvents.GetEventHandler<IDragHandler>(target);
				if (data.pointerDrag != null)
					ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.initializePotentialDrag);
			}
			return data;
		}

		/// <summary>Moves a pressed pointer within this frame: begins the drag past the threshold, then drags.</summary>
		public static void Move(Vector2 i_Position, int i_PointerId = 0)
		{
			if (!m_Pointers.TryGetValue(i_PointerId, out PointerEventData data))
				return;
			data.delta = i_Position - data.position;
			data.position = i_Position;
			if (!m_OnObject.Contains(i_PointerId) || !Inside(data.pointerPressRaycast.gameObject, i_Position))
				data.pointerCurrentRaycast = Raycast(i_Position);
			InputHost.TouchMove(i_PointerId, i_Position);
			if (data.pointerDrag == null || data.delta == Vector2.zero)
				return;
			if (!data.dragging && (data.pressPosition - data.position).sqrMagnitude >= c_DragThreshold * c_DragThreshold)
			{
				ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.beginDragHandler);
				data.dragging = true;
			}
			if (!data.dragging)
				return;
			// A drag taken by another object cancels the press.
			if (data.pointerPress != data.pointerDrag)
			{
				ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerUpHandler);
				data.eligibleForClick = false;
				data.pointerPress = null;
			}
			ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.dragHandler);
		}

		/// <summary>Releases a pointer: up on the pressed object, click if still over it, end of drag.</summary>
		public static void Release(int i_PointerId = 0)
		{
			if (!m_Pointers.TryGetValue(i_PointerId, out PointerEventData data))
				return;
			m_Pointers.Remove(i_PointerId);
			m_OnObject.Remove(i_PointerId);
			InputHost.TouchUp(i_PointerId);
			ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerUpHandler);
			GameObject clickHandler = ExecuteEvents.GetEventHandler<IPointerClickHandler>(data.pointerCurrentRaycast.gameObject);
			if (data.pointerPress != null && data.pointerPress == clickHandler && data.eligibleForClick)
				ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerClickHandler);
			data.eligibleForClick = false;
			data.pointerPress = null;
			if (data.pointerDrag != null && data.dragging)
				ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.endDragHandler);
			data.dragging = false;
			data.pointerDrag = null;
		}

		/// <summary>Press and release in the same frame.</summary>
		public static void Click(GameObject i_Target, int i_PointerId = 0)
		{
			Press(i_Target, default(Vector2), i_PointerId);
			Release(i_PointerId);
		}

		/// <summary>Press on an object at i_From, move to i_To over i_Frames engine frames, release.</summary>
		public static void Drag(GameObject i_Target, Vector2 i_From, Vector2 i_To, int i_Frames = 5, int i_PointerId = 0)
		{
			Press(i_Target, i_From, i_PointerId);
			MoveOverFrames(i_From, i_To, i_Frames, i_PointerId);
		}

		/// <summary>Press at i_From, move to i_To over i_Frames engine frames, release.</summary>
		public static void Drag(Vector2 i_From, Vector2 i_To, int i_Frames = 5, int i_PointerId = 0)
		{
			Press(i_From, i_PointerId);
			MoveOverFrames(i_From, i_To, i_Frames, i_PointerId);
		}

		static void MoveOverFrames(Vector2 i_From, Vector2 i_To, int i_Frames, int i_PointerId)
		{
			Engine.Step();
			for (int frame = 1; frame <= i_Frames; frame++)
			{
				Move(Vector2.Lerp(i_From, i_To, (float)frame / i_Frames), i_PointerId);
				Engine.Step();
			}
			Release(i_PointerId);
		}

		/// <summary>Whether a screen point is over a UI object's rectangle (an object without one counts as under the pointer everywhere).</summary>
		static bool Inside(GameObject i_Target, Vector2 i_Position)
		{
			if (i_Target == null || !(i_Target.transform is RectTransform rect))
				return true;
			RectTransformUtility.ScreenPointToLocalPointInRectangle(rect, i_Position, null, out Vector2 local);
			Rect area = rect.rect;
			return local.x >= area.xMin && local.x <= area.xMin + area.width && local.y >= area.yMin && local.y <= area.yMin + area.height;
		}

		/// <summary>The nearest hit of the active physics raycasters, or an empty result.</summary>
		static RaycastResult Raycast(Vector2 i_Position)
		{
			PointerEventData probe = new PointerEventData(EventSystem.current) { position = i_Position };
			List<RaycastResult> results = new List<RaycastResult>();
			foreach (PhysicsRaycaster raycaster in Object.FindObjectsOfType<PhysicsRaycaster>())
				if (raycaster.isActiveAndEnabled)
					raycaster.Raycast(probe, results);
			RaycastResult best = new RaycastResult { screenPosition = i_Position };
			foreach (RaycastResult result in results)
				if (best.gameObject == null || result.distance < best.distance)
					best = result;
			return best;
		}

		internal static void Clear()
		{
			m_Pointers.Clear();
			m_OnObject.Clear();
		}
	}
}
