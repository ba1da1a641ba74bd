/// <summary>
/// Window layer values beside DRAVATRO.Window.Layer's groups (Background 5, Menu 35, Popup 65, Loading 95).
/// </summary>
public static class LayersID
{
	public static class ZOrder
	{
		/// <summary>Above every popup and below loading: a closing window there covers the ones opening under it.</summary>
		public const int UIBlocker = 80;
	}
}
