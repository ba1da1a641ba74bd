/*
 * Shows the splash screen and counts its time in WindowIdle, then closes it and opens the loading
 * window with the main menu queued as the next window and state.
 */
using UnityEngine;
using DRAVATRO;

public class SplashWindow : BaseWindow
{
    [Header("Splash Window")]
    public float m_DisplayTime = 5f;
    public float m_SkipTime = 1.0f;
    private float m_Timer = 0;

    void Start()
    {
        m_Timer = 0;
    }

    protected override void WindowIdle()
    {   
        m_Timer += Time.deltaTime;

        // With the defaults it lasts at most five seconds, and a touch skips it only after two.
        if(m_Timer > m_DisplayTime || (Input.touchCount > 0 && m_Timer > 2f))
        {
            Close();
            LoadingWindow.m_NextWindow = WindowID.ID.MainMenuWindow;
            LoadingWindow.m_NextState  = Gameflow.GameState.MainMenu;
            Singleton<WindowManager>.Instance.AddWindow(WindowID.ID.LoadingWindow);
        }              
     }
}
