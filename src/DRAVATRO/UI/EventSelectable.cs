using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace DRAVATRO.UI
{
	/// <summary>
	/// A pressable UI element that clicks on release. The pressed one is kept in m_CurrentSelectable
	/// until it clicks, so that a scroll view can still turn a drag that barely moved into its click.
	/// </summary>
	public class EventSelectable : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
	{
		/// <summary>The selectable pressed last and not yet clicked.</summary>
		public static EventSelectable	m_CurrentSelectable;

		/// <summary>Raised on each click, e.g. the window handler wired to the element.</summary>
		public UnityEvent				onClick	= new UnityEvent();

		public virtual void OnPointerDown(PointerEventData eventData)
		{
			if (IsUsable())
				m_CurrentSelectable = this;
		}

		/// <summary>
		/// A release while dragging (the drag went to a scroll view) keeps the press pending;
		/// otherwise the pressed selectable clicks.
		/// </summary>
		public virtual void OnPointerUp(PointerEventData eventData)
		{
			if (eventData.dragging || m_CurrentSelectable != this)
				return;

			m_CurrentSelectable = null;
			if (IsUsable())
				Click();
		}

		protected virtual void Click()
		{
			onClick.Invoke();
		}

		protected virtual bool IsUsable()
		{
			return isActiveAndEnabled;
		}

		protected virtual void OnDisable()
		{
			if (m_CurrentSelectable == this)
				m_CurrentSelectable = null;
		}
	}
}
