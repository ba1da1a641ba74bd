// Stand-in for Unity's Input, Touch and TouchPhase (UnityEngine): touches and keys as the host sets them (the mouse is never pressed); key-down flags last one frame.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public TouchPhase phase { get; set; }
		public int tapCount { get; set; }
	}

	public static class Input
	{
		internal static readonly List<Touch> m_Touches = new List<Touch>();
		internal static readonly HashSet<KeyCode> m_KeysHeld = new HashSet<KeyCode>();
		internal static readonly HashSet<KeyCode> m_KeysDown = new HashSet<KeyCode>();
		internal static readonly bool[] m_MouseHeld = new bool[3];

		public static int touchCount { get { return m_Touches.Count; } }
		public static Touch GetTouch(int i_Index) { return m_Touches[i_Index]; }

		public static bool GetMouseButton(int i_Button) { return m_MouseHeld[i_Button]; }

		public static bool GetKeyDown(KeyCode i_Key) { return m_KeysDown.Contains(i_Key); }

		/// <summary>Called by the engine at each frame end: clears key-down flags, drops ended touches, the rest become Stationary.</summary>
		internal static void EndFrame()
		{
			m_KeysDown.Clear();
			m_Touches.RemoveAll(t => t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled);
			for (int i = 0; i < m_Touches.Count; i++)
			{
				Touch touch = m_Touches[i];
				touch.phase = TouchPhase.Stationary;
				touch.deltaPosition = Vector2.zero;
				m_Touches[i] = touch;
			}
		}
	}
}
