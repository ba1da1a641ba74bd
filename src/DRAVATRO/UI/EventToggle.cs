using UnityEngine;

namespace DRAVATRO.UI
{
	/// <summary>
	/// A toggle: a click flips its state, then calls its handlers, which read the new state.
	/// Setting toggled from code calls no handler.
	/// </summary>
	public class EventToggle : EventSelectable
	{
		[SerializeField] private bool	m_Toggled;
		/// <summary>Shown while toggled, if set.</summary>
		public GameObject				m_ToggledGraphic;

		public bool toggled
		{
			get { return m_Toggled; }
			set
			{
				m_Toggled = value;
				if (m_ToggledGraphic != null)
					m_ToggledGraphic.SetActive(value);
			}
		}

		protected override void Click()
		{
			toggled = !m_Toggled;
			base.Click();
		}
	}
}
