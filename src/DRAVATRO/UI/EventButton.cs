using UnityEngine;

namespace DRAVATRO.UI
{
	/// <summary>
	/// A button: clicks call its handlers unless it is disabled; a disabled button shows its
	/// disabled look.
	/// </summary>
	public class EventButton : EventSelectable
	{
		[SerializeField] private bool	m_Disabled;
		/// <summary>Shown while disabled, if set.</summary>
		public GameObject				m_DisabledGraphic;

		public bool disabled
		{
			get { return m_Disabled; }
			set
			{
				m_Disabled = value;
				if (m_DisabledGraphic != null)
					m_DisabledGraphic.SetActive(value);
			}
		}

		protected override bool IsUsable()
		{
			return base.IsUsable() && !m_Disabled;
		}
	}
}
