/*
 * Serializable window layer that turns a preset group, or a custom number, into a sort value.
 */
using System;

namespace DRAVATRO.Window  
{
	[Serializable]
	public class Layer
	{
		public enum Group
		{
		    Background,
		    Menu,
		    Popup,
		    Loading,
		    Custom,
		}

		public static readonly int[] m_BaseGroupValues 	= { 5, 35, 65, 95 };
		public int m_Value;
		public Group m_Group = Group.Menu;

		public int Value
		{
			// Popup is index 2, giving 65; Custom never indexes the four-entry table.
			get { return m_Group == Group.Custom ? m_Value : m_BaseGroupValues[(int) m_Group]; }
		}
	}
}
