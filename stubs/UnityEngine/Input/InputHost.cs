// Stand-in host side of Unity's Input (no Unity counterpart): the host sets touches, keys and mouse here.
namespace UnityEngine.StandIn
{
	public static class InputHost
	{
		/// <summary>A finger touches the screen (phase Began this frame).</summary>
		public static void TouchDown(int i_FingerId, Vector2 i_Position)
		{
			int index = Find(i_FingerId);
			Touch touch = new Touch { fingerId = i_FingerId, position = i_Position, phase = TouchPhase.Began, tapCount = 1 };
			if (index < 0)
				Input.m_Touches.Add(touch);
			else
				Input.m_Touches[index] = touch;
		}

		/// <summary>A finger moves (phase Moved, or still Began in its first frame).</summary>
		public static void TouchMove(int i_FingerId, Vector2 i_Position)
		{
			int index = Find(i_FingerId);
			if (index < 0)
				return;
			Touch touch = Input.m_Touches[index];
			touch.deltaPosition += i_Position - touch.position;
			touch.position = i_Position;
			if (touch.phase != TouchPhase.Began)
				touch.phase = TouchPhase.Moved;
			Input.m_Touches[index] = touch;
		}

		/// <summary>A finger leaves (phase Ended this frame, removed at frame end).</summary>
		public static void TouchUp(int i_FingerId)
		{
			int index = Find(i_FingerId);
			if (index < 0)
				return;
			Touch touch = Input.m_Touches[index];
			touch.phase = TouchPhase.Ended;
			Input.m_Touches[index] = touch;
		}

		public static void PressKey(KeyCode i_Key)
		{
			if (Input.m_KeysHeld.Add(i_Key))
				Input.m_KeysDown.Add(i_Key);
		}

		public static void ReleaseKey(KeyCode i_Key)
		{
			Input.m_KeysHeld.Remove(i_Key);
		}

		/// <summary>Forgets all input and pointers (for a fresh engine).</summary>
		public static void Reset()
		{
			Input.m_Touches.Clear();
			Input.m_KeysHeld.Clear();
			Input.m_KeysDown.Clear();
			PointerHost.Clear();
		}

		static int Find(int i_FingerId)
		{
			return Input.m_Touches.FindIndex(t => t.fingerId == i_FingerId);
		}
	}
}
