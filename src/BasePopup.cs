/*
 * Popup base that can give itself its own Canvas to draw on top of other UI. Its static helpers
 * ask the WindowManager singleton to add a window by ID and pass the created window to a callback
 * once it has been added.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;

using DRAVATRO;

public abstract class BasePopup<T> : BaseWindow where T : BaseWindow
{
	[Header("Popup")]
	public bool m_AddCanvas;

	protected BasePopup() 
	{}

	protected override void Awake()
	{
		base.Awake();

		if (m_AddCanvas)
		{
			// The Canvas is added in a coroutine so the sorting settings can be applied after the
			// end of the frame in which it was added.
			StartCoroutine(AddCanvas());
		}
	}
	
	private IEnumerator AddCanvas()
	{
		Canvas oCanvas 		= gameObject.AddComponent<Canvas>();
		gameObject.AddComponent<GraphicRaycaster>();

		yield return new WaitForEndOfFrame();

		oCanvas.overrideSorting = true;
		// The override makes this Canvas sort by its own order of 2, not by its parent's order.
		oCanvas.sortingOrder = 2;
	}

	public static void LoadPopup(Action<T> i_Callback)
	{
		// With no WindowManager nothing is loaded and the callback never runs.
		if (Singleton<WindowManager>.Exists())
		{
			// typeof(T).ToString() gives the full type name, including any namespace, so it must
			// match a WindowID.ID member exactly or Enum.Parse throws.
			WindowID.ID id = (WindowID.ID) System.Enum.Parse(typeof(WindowID.ID), typeof(T).ToString());
					
			Singleton<WindowManager>.Instance.AddWindow(id,
						() => 
						{
							T oWindow = (T) Singleton<WindowManager>.Instance.GetWindow(id);

							if (i_Callback != null)
							{
								i_Callback(oWindow);
							}
						});
		}
	}

	public static void LoadPopup(WindowID.ID i_PopupID, Action<BaseWindow> i_Callback)
	{
		if (Singleton<WindowManager>.Exists())
		{
			// Same flow as the generic overload, but the caller passes the ID and gets the window
			// as an untyped BaseWindow.
			Singleton<WindowManager>.Instance.AddWindow(i_PopupID,
						() => 
						{
							BaseWindow oWindow = Singleton<WindowManager>.Instance.GetWindow(i_PopupID);

							if (i_Callback != null)
							{
								i_Callback(oWindow);
							}
						});
		}
	}
}
