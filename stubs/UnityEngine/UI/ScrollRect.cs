// Stand-in for Unity's ScrollRect (UnityEngine.UI): drags its content, inertia and elastic spring-back, normalized positions from the content and view rects, onValueChanged.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	/// <summary>
	/// Moves a content rect inside a view rect by drag, fling and spring-back, all in the view's
	/// local units. GetBounds gives both boxes, CalculateOffset says how far the content must move
	/// to cover the view, and MoveContent moves it through its world position. The drag handlers
	/// place the content from the cursor. LateUpdate runs inertia or spring-back, tracks speed
	/// while dragging and raises onValueChanged. Unlike Unity's ScrollRect, this stub takes no
	/// scroll-wheel events and has no scrollbars.
	/// </summary>
	[RequireComponent(typeof(RectTransform))]
	public class ScrollRect : UIBehaviour, IInitializePotentialDragHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
	{
		/// <summary>
		/// Unity's enum also has Unrestricted, numbered first (Unrestricted 0, Elastic 1, Clamped
		/// 2). Here Elastic is 0 and Clamped is 1.
		/// </summary>
		public enum MovementType { Elastic, Clamped }

		[Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }

		[SerializeField] RectTransform m_Content;
		[SerializeField] bool m_Horizontal = true;
		[SerializeField] bool m_Vertical = true;
		[SerializeField] MovementType m_MovementType = MovementType.Elastic;
		[SerializeField] float m_Elasticity = 0.1f;
		[SerializeField] bool m_Inertia = true;
		[SerializeField] float m_DecelerationRate = 0.135f;
		[SerializeField] RectTransform m_Viewport;
		[SerializeField] ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();

		Vector2 m_Velocity;
		bool m_Dragging;
		Vector2 m_PointerStartCursor;
		Vector2 m_ContentStartMin;
		Box m_PrevContent;
		bool m_HasPrev;

		public RectTransform content { get { return m_Content; } set { m_Content = value; } }
		public bool horizontal { get { return m_Horizontal; } set { m_Horizontal = value; } }
		public bool vertical { get { return m_Vertical; } set { m_Vertical = value; } }
		public ScrollRectEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
		/// <summary>Content speed in view units per second.</summary>
		public Vector2 velocity { get { return m_Velocity; } set { m_Velocity = value; } }

		RectTransform ViewRect { get { return m_Viewport != null ? m_Viewport : (RectTransform)transform; } }

		public Vector2 normalizedPosition
		{
			get { return new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition); }
			set { SetNormalized(value.x, 0); SetNormalized(value.y, 1); }
		}
		public float horizontalNormalizedPosition { get { return GetNormalized(0); } set { SetNormalized(value, 0); } }
		public float verticalNormalizedPosition { get { return GetNormalized(1); } set { SetNormalized(value, 1); } }

		/// <summary>An axis-aligned box in the view's local units.</summary>
		struct Box
		{
			public Vector2 min;
			public Vector2 size;
			public Vector2 max { get { return min + size; } }
		}

		/// <summary>View and content boxes, both in the view's local units.</summary>
		void GetBounds(out Box o_View, out Box o_Content)
		{
			RectTransform view = ViewRect;
			Rect viewRect = view.rect;
			o_View = new Box { min = new Vector2(viewRect.xMin, viewRect.yMin), size = viewRect.size };
			o_Content = default(Box);
			if (m_Content == null)
				return;
			Vector2 viewScale = view.lossyScale;
			Vector2 scale = m_Content.lossyScale;
			Vector2 offset = m_Content.position - view.position;
			Rect rect = m_Content.rect;
			Vector2 ratio = new Vector2(scale.x / viewScale.x, scale.y / viewScale.y);
			o_Content = new Box
			{
				min = new Vector2(offset.x / viewScale.x, offset.y / viewScale.y) + new Vector2(rect.xMin, rect.yMin) * ratio,
				size = rect.size * ratio
			};
		}

		float GetNormalized(int i_Axis)
		{
			GetBounds(out Box view, out Box content);
			float hidden = content.size[i_Axis] - view.size[i_Axis];
			if (hidden <= 0.001f)
				return view.min[i_Axis] > content.min[i_Axis] ? 1f : 0f;
			return (view.min[i_Axis] - content.min[i_Axis]) / hidden;
		}

		void SetNormalized(float i_Value, int i_Axis)
		{
			if (m_Content == null)
				return;
			GetBounds(out Box view, out Box content);
			float hidden = content.size[i_Axis] - view.size[i_Axis];
			Vector2 move = Vector2.zero;
			move[i_Axis] = view.min[i_Axis] - i_Value * hidden - content.min[i_Axis];
			if (Mathf.Abs(move[i_Axis]) <= 0.01f)
				return;
			MoveContent(move);
			Vector2 velocity = m_Velocity;
			velocity[i_Axis] = 0f;
			m_Velocity = velocity;
		}

		/// <summary>Moves the content by a distance in view units.</summary>
		void MoveContent(Vector2 i_Move)
		{
			if (!m_Horizontal)
				i_Move.x = 0f;
			if (!m_Vertical)
				i_Move.y = 0f;
			Vector3 scale = ViewRect.lossyScale;
			m_Content.position += new Vector3(i_Move.x * scale.x, i_Move.y * scale.y, 0f);
		}

		/// <summary>How far the content must move to cover the view on the scrolling axes (0 where it is smaller).</summary>
		Vector2 CalculateOffset(Box i_View, Box i_Content)
		{
			Vector2 offset = Vector2.zero;
			for (int axis = 0; axis < 2; axis++)
			{
				if ((axis == 0 ? !m_Horizontal : !m_Vertical) || i_Content.size[axis] <= i_View.size[axis])
					continue;
				if (i_Content.min[axis] > i_View.min[axis])
					offset[axis] = i_View.min[axis] - i_Content.min[axis];
				else if (i_Content.max[axis] < i_View.max[axis])
					offset[axis] = i_View.max[axis] - i_Content.max[axis];
			}
			return offset;
		}

		bool GetCursor(PointerEventData i_EventData, out Vector2 o_Cursor)
		{
			Canvas canvas = GetComponentInParent<Canvas>();
			return RectTransformUtility.ScreenPointToLocalPointInRectangle(ViewRect, i_EventData.position, canvas != null ? canvas.worldCamera : null, out o_Cursor);
		}

		public virtual void OnInitializePotentialDrag(PointerEventData i_EventData)
		{
			m_Velocity = Vector2.zero;
		}

		public virtual void OnBeginDrag(PointerEventData i_EventData)
		{
			// Unity starts a drag only for the left mouse button, but this stub checks no button,
			// so any pointer starts one.
			if (!IsActive() || m_Content == null || !GetCursor(i_EventData, out m_PointerStartCursor))
				return;
			GetBounds(out Box view, out Box content);
			m_ContentStartMin = content.min;
			m_Dragging = true;
		}

		public virtual void OnDrag(PointerEventData i_EventData)
		{
			if (!m_Dragging || !IsActive() || !GetCursor(i_EventData, out Vector2 cursor))
				return;
			GetBounds(out Box view, out Box content);
			Vector2 target = m_ContentStartMin + cursor - m_PointerStartCursor;
			Box moved = new Box { min = target, size = content.size };
			Vector2 offset = CalculateOffset(view, moved);
			if (m_MovementType == MovementType.Clamped)
				target += offset;
			else if (m_MovementType == MovementType.Elastic)
				for (int axis = 0; axis < 2; axis++)
					if (offset[axis] != 0f)
						target[axis] -= RubberDelta(offset[axis], view.size[axis]);
			MoveContent(target - content.min);
		}

		public virtual void OnEndDrag(PointerEventData i_EventData)
		{
			m_Dragging = false;
		}

		static float RubberDelta(float i_OverStretching, float i_ViewSize)
		{
			return (1f - 1f / (Mathf.Abs(i_OverStretching) * 0.55f / i_ViewSize + 1f)) * i_ViewSize * Mathf.Sign(i_OverStretching);
		}

		/// <summary>Inertia and spring-back after a drag, speed while dragging, then onValueChanged when the content moved.</summary>
		void LateUpdate()
		{
			if (m_Content == null)
				return;
			float dt = Time.unscaledDeltaTime;
			GetBounds(out Box view, out Box content);
			Vector2 offset = CalculateOffset(view, content);
			if (!m_Dragging && dt > 0f && (offset != Vector2.zero || m_Velocity != Vector2.zero))
			{
				Vector2 move = Vector2.zero;
				Vector2 velocity = m_Velocity;
				for (int axis = 0; axis < 2; axis++)
				{
					if (m_MovementType == MovementType.Elastic && offset[axis] != 0f)
					{
						// Unity's SmoothDamp towards the covering position, smooth time = elasticity.
						float omega = 2f / m_Elasticity, x = omega * dt;
						float exp = 1f / (1f + x + 0.48f * x * x + 0.235f * x * x * x);
						float temp = (velocity[axis] - omega * offset[axis]) * dt;
						velocity[axis] = (velocity[axis] - omega * temp) * exp;
						move[axis] = offset[axis] + (-offset[axis] + temp) * exp;
						if (Mathf.Abs(velocity[axis]) < 1f)
							velocity[axis] = 0f;
					}
					else if (m_Inertia)
					{
						velocity[axis] *= Mathf.Pow(m_DecelerationRate, dt);
						if (Mathf.Abs(velocity[axis]) < 1f)
							velocity[axis] = 0f;
						move[axis] = velocity[axis] * dt;
					}
					else
						velocity[axis] = 0f;
				}
				if (m_MovementType == MovementType.Clamped)
					move += CalculateOffset(view, new Box { min = content.min + move, size = content.size });
				m_Velocity = velocity;
				MoveContent(move);
				GetBounds(out view, out content);
			}
			if (m_Dragging && m_Inertia && dt > 0f && m_HasPrev)
				m_Velocity = Vector2.Lerp(m_Velocity, (content.min - m_PrevContent.min) / dt, dt * 10f);
			if (!m_HasPrev || content.min != m_PrevContent.min || content.size != m_PrevContent.size)
			{
				m_OnValueChanged.Invoke(normalizedPosition);
				GetBounds(out view, out content);
			}
			m_PrevContent = content;
			m_HasPrev = true;
		}
	}
}
