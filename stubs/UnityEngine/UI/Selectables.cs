// Stand-in for Unity's selectable controls (UnityEngine.UI: Selectable, Button, Slider, Scrollbar): state and change events.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	/// <summary>Base of the interactive controls; interactable unless it or a parent CanvasGroup says no.</summary>
	public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler
	{
		[SerializeField] bool m_Interactable = true;


		/// <summary>Own flag, then the CanvasGroups up to the first that ignores its parents.</summary>
		public virtual bool IsInteractable()
		{
			if (!m_Interactable)
				return false;
			for (Transform t = transform; t != null; t = t.parent)
			{
				CanvasGroup group = t.GetComponent<CanvasGroup>();
				if (group == null || !group.enabled)
					continue;
				if (!group.interactable)
					return false;
				if (group.ignoreParentGroups)
					break;
			}
			return true;
		}


		/// <summary>A press on a control stops here, as in Unity, whatever the control does with it.</summary>
		public virtual void OnPointerDown(PointerEventData i_EventData) { }
		public virtual void OnPointerUp(PointerEventData i_EventData) { }
	}

	/// <summary>Raises onClick on a click while active and interactable.</summary>
	public class Button : Selectable, IPointerClickHandler
	{
		[Serializable] public class ButtonClickedEvent : UnityEvent { }

		[SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();


		public virtual void OnPointerClick(PointerEventData i_EventData)
		{
			if (isActiveAndEnabled && IsInteractable())
				m_OnClick.Invoke();
		}
	}

	/// <summary>A value between minValue and maxValue; a change raises onValueChanged.</summary>
	public class Slider : Selectable
	{
		[Serializable] public class SliderEvent : UnityEvent<float> { }

		[SerializeField] float m_MinValue;
		[SerializeField] float m_MaxValue = 1f;
		[SerializeField] bool m_WholeNumbers;
		[SerializeField] float m_Value;
		[SerializeField] SliderEvent m_OnValueChanged = new SliderEvent();


		public float value
		{
			get { return m_WholeNumbers ? Mathf.Round(m_Value) : m_Value; }
			set { Set(value); }
		}

		void Set(float i_Value)
		{
			float v = Mathf.Clamp(i_Value, Mathf.Min(m_MinValue, m_MaxValue), Mathf.Max(m_MinValue, m_MaxValue));
			if (m_WholeNumbers)
				v = Mathf.Round(v);
			if (m_Value == v)
				return;
			m_Value = v;
			m_OnValueChanged.Invoke(v);
		}
	}

	/// <summary>A scroll bar (the game only holds references to it).</summary>
	public class Scrollbar : Selectable { }
}
