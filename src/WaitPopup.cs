/*
 * Static helpers that open and remove the wait popup through the window manager by its window ID.
 */
using UnityEngine;

using DRAVATRO;

public class WaitPopup : BasePopup<WaitPopup>
{
    public static void LoadPopup()
    {
        WindowManager.Instance.AddWindow(WindowID.ID.WaitPopup);
    }

    public static void RemovePopup()
    {
        WindowManager.Instance.RemoveWindow(WindowID.ID.WaitPopup);
    }
}
