// Stand-in for Unity's KeyCode (UnityEngine): the keys the game and the host use, with Unity's values.
namespace UnityEngine
{
	public enum KeyCode
	{
		None = 0, Escape = 27, W = 119
	}
}
