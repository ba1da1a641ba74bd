// Stand-in for Unity's EventTrigger (UnityEngine.EventSystems): a view-wired list of pointer and drag events, each calling a method by name on a target object's component.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.EventSystems
{
	public enum EventTriggerType { PointerDown, PointerUp, PointerClick, BeginDrag, Drag, EndDrag }

	/// <summary>Takes the pointer and drag events of its object and calls the entries wired to them.</summary>
	public class EventTrigger : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
	{
		/// <summary>One wiring: on eventID, calls m_Method (with the event data if it takes one argument) on the first component of m_Target that has it.</summary>
		[Serializable]
		public class Entry
		{
			public EventTriggerType eventID;
			public GameObject m_Target;
			public string m_Method = "";
		}

		public List<Entry> triggers = new List<Entry>();

		void Execute(EventTriggerType i_Id, BaseEventData i_Data)
		{
			foreach (Entry l_Entry in triggers)
			{
				if (l_Entry.eventID != i_Id)
					continue;
				foreach (Component l_Component in l_Entry.m_Target.GetComponents<Component>())
				{
					MethodInfo l_Method = l_Component.GetType().GetMethod(l_Entry.m_Method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
					if (l_Method == null)
						continue;
					l_Method.Invoke(l_Component, l_Method.GetParameters().Length == 1 ? new object[] { i_Data } : null);
					break;
				}
			}
		}

		public void OnPointerDown(PointerEventData i_EventData) { Execute(EventTriggerType.PointerDown, i_EventData); }
		public void OnPointerUp(PointerEventData i_EventData) { Execute(EventTriggerType.PointerUp, i_EventData); }
		public void OnPointerClick(PointerEventData i_EventData) { Execute(EventTriggerType.PointerClick, i_EventData); }
		public void OnBeginDrag(PointerEventData i_EventData) { Execute(EventTriggerType.BeginDrag, i_EventData); }
		public void OnDrag(PointerEventData i_EventData) { Execute(EventTriggerType.Drag, i_EventData); }
		public void OnEndDrag(PointerEventData i_EventData) { Execute(EventTriggerType.EndDrag, i_EventData); }
	}
}
