// Stand-in for Unity's ExecuteEvents (UnityEngine.EventSystems): sends an event to the handlers of an object or of its nearest handling parent.
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	public static class ExecuteEvents
	{
		public delegate void EventFunction<T1>(T1 i_Handler, BaseEventData i_EventData);

		public static EventFunction<IPointerDownHandler> pointerDownHandler { get; } = (h, d) => h.OnPointerDown((PointerEventData)d);
		public static EventFunction<IPointerUpHandler> pointerUpHandler { get; } = (h, d) => h.OnPointerUp((PointerEventData)d);
		public static EventFunction<IPointerClickHandler> pointerClickHandler { get; } = (h, d) => h.OnPointerClick((PointerEventData)d);
		public static EventFunction<IInitializePotentialDragHandler> initializePotentialDrag { get; } = (h, d) => h.OnInitializePotentialDrag((PointerEventData)d);
		public static EventFunction<IBeginDragHandler> beginDragHandler { get; } = (h, d) => h.OnBeginDrag((PointerEventData)d);
		public static EventFunction<IDragHandler> dragHandler { get; } = (h, d) => h.OnDrag((PointerEventData)d);
		public static EventFunction<IEndDragHandler> endDragHandler { get; } = (h, d) => h.OnEndDrag((PointerEventData)d);

		/// <summary>The components of an active object that take T (a Behaviour only while active and enabled).</summary>
		static List<T> Handlers<T>(GameObject i_Target) where T : class, IEventSystemHandler
		{
			List<T> handlers = new List<T>();
			if (i_Target == null || !i_Target.activeInHierarchy)
				return handlers;
			foreach (Component component in i_Target.GetComponents<Component>())
			{
				Behaviour behaviour = component as Behaviour;
				if (component is T handler && (behaviour == null || behaviour.isActiveAndEnabled))
					handlers.Add(handler);
			}
			return handlers;
		}

		/// <summary>Calls i_Functor on every handler of i_Target (a handler's exception is logged, as Unity does); true when there was one.</summary>
		public static bool Execute<T>(GameObject i_Target, BaseEventData i_EventData, EventFunction<T> i_Functor) where T : class, IEventSystemHandler
		{
			List<T> handlers = Handlers<T>(i_Target);
			foreach (T handler in handlers)
			{
				try { i_Functor(handler, i_EventData); }
				catch (Exception e) { Debug.LogException(e); }
			}
			return handlers.Count > 0;
		}

		/// <summary>Executes on i_Root or its nearest parent that handles T; returns that object.</summary>
		public static GameObject ExecuteHierarchy<T>(GameObject i_Root, BaseEventData i_EventData, EventFunction<T> i_Functor) where T : class, IEventSystemHandler
		{
			GameObject handler = GetEventHandler<T>(i_Root);
			if (handler != null)
				Execute(handler, i_EventData, i_Functor);
			return handler;
		}

		public static bool CanHandleEvent<T>(GameObject i_Target) where T : class, IEventSystemHandler
		{
			return Handlers<T>(i_Target).Count > 0;
		}

		/// <summary>i_Root or its nearest parent that handles T.</summary>
		public static GameObject GetEventHandler<T>(GameObject i_Root) where T : class, IEventSystemHandler
		{
			if (i_Root == null)
				return null;
			for (Transform t = i_Root.transform; t != null; t = t.parent)
				if (CanHandleEvent<T>(t.gameObject))
					return t.gameObject;
			return null;
		}
	}
}
