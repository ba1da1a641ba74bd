/*
 * Runs the in-game pause menu. Start freezes time, marks the circuit as paused, applies a pause
 * audio snapshot and silences the magnet grip loop; the WindowClosed override undoes the time,
 * audio and grip-loop changes. Start also chooses the title text and whether to show challenges
 * from Gameflow.PreviousState. The quit and restart buttons open a ConfirmationPopup whose accept
 * callbacks close the HUD and countdown windows and choose the next scene from that same previous
 * state. Resume clears the paused flag and starts a countdown popup unless one is already open.
 */
using DRAVATRO;
using DRAVATRO.UI;
using DRAVATRO.Audio;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PausePopup : BaseWindow
{
    #region Attributes

    [Header("Pause Popup")]
    public Image                    m_IcoSound              = null;
    public Sprite                   m_IcoSound_Active       = null;
    public Sprite                   m_IcoSound_Inactive     = null;
    public TextMeshProUGUI          m_TitleLabel            = null;
    /// <summary>
    /// Switched on in Start when the HUD is already inverted, so the toggle matches the saved side.
    /// </summary>
    public EventToggle              m_ChangeSide            = null;

    [Header("Challenge")]
    public Transform                m_ChallengePosition     = null;
    /// <summary>
    /// Hidden in editor, custom and gallery modes. In the editor branch this field being null also
    /// skips hiding the title and logging the screen.
    /// </summary>
    public GameObject               m_ChallengePanel        = null;

    #endregion
    #region Start / Update

    private void Start()
    {
        // If Gameflow or the title label is missing, the whole title and challenge setup is
        // skipped, but the rest of Start still runs.
        if (Singleton<Gameflow>.Exists() && m_TitleLabel != null)
        {
            if (Singleton<Gameflow>.Instance.PreviousState == Gameflow.GameState.CircuitEditor
            || Singleton<Gameflow>.Instance.PreviousState == Gameflow.GameState.GameStart
            || Singleton<Gameflow>.Instance.PreviousState == Gameflow.GameState.CustomCircuit)
            {
                if (m_ChallengePanel != null)
                {
                    m_TitleLabel.gameObject.SetActive(false);
                    m_ChallengePanel.SetActive(false);

                    Singleton<GAManager>.Instance.LogScreen("Gameplay - Pause", false);
                }
            }
            else if (Singleton<Gameflow>.Instance.PreviousState == Gameflow.GameState.LevelSelector
                  || Singleton<Gameflow>.Instance.PreviousState == Gameflow.GameState.CircuitPlay
                  || Singleton<Gameflow>.Instance.PreviousState == Gameflow.GameState.Restart)
            {
                // Level modes: the title is the localized world name followed by the level number
                // as shown to the player. For example, m_SelectedLevel 0 is shown as "1" inside
                // the localized number format. The screen is logged even when these managers are
                // missing.
                if (Singleton<LocalizationManager>.Exists()
                && Singleton<ProgressionManager>.Exists() && Singleton<ProgressionManager>.Instance.m_ProgressionData != null
                && Singleton<ChallengesManager>.Exists())
                {
                    string sWorldName = Singleton<LocalizationManager>.Instance.GetString(Singleton<ProgressionManager>.Instance.m_ProgressionData.GetWorldName(ProgressionManager.m_SelectedWorld));
                    string sLevelNumber = (ProgressionManager.m_SelectedLevel + 1).ToString();

                    m_TitleLabel.text = sWorldName + string.Format(Singleton<LocalizationManager>.Instance.GetString(LocID.id_WorldName_Number), sLevelNumber);

                    // Built from ChallengesManager's prefab, not from the m_ChallengePanel field.
                    // A new copy is made each time Start runs.
                    GameObject challenge = Instantiate(Singleton<ChallengesManager>.Instance.m_ChallengePanel);
                    if (challenge != null)
                    {
                        ChallengePanel cp = challenge.GetComponent<ChallengePanel>();
                        if (cp != null)
                        {
                            cp.InitPanels(false);
                            // SetParent keeps the world transform by default, which changes the
                            // local scale. Setting the scale back to one makes the panel follow
                            // the anchor's scale.
                            challenge.transform.SetParent(m_ChallengePosition);
                            challenge.transform.localScale = Vector3.one;
                        }
                    }
                }
                Singleton<GAManager>.Instance.LogScreen("Gameplay - Pause", true);
            }
            else
            {
                // Any other previous state is treated as a gallery circuit, and the title shows
                // its circuit ID. If there is no current gallery circuit, the title is left
                // unchanged.
                GalleryWindow.CircuitInfo circuit = CircuitManager.m_CurrentGalleryCircuit;

                if (circuit != null
                && m_ChallengePanel != null)
                {
                    m_TitleLabel.text = string.Format(Singleton<LocalizationManager>.Instance.GetString(LocID.id_OnlinePopups_Title), circuit.m_CircuitID);

                    m_ChallengePanel.SetActive(false);
                }
                
                Singleton<GAManager>.Instance.LogScreen("Gameplay - Pause", false);
            }
        }

        if (Singleton<OptionsManager>.Exists() && Singleton<OptionsManager>.Instance.InvertedHud
        && m_ChangeSide != null)
        {
            m_ChangeSide.toggled = true;
        }

        // Set before SetupPopup and before the possible early Close below.
        m_IsPopup = true;

        // This flag is cleared only in OnClick_Resume, not in WindowClosed, so closing through
        // quit or restart leaves it set.
        if (Singleton<CircuitManager>.Exists())
            Singleton<CircuitManager>.Instance.isGamePaused = true;

        SetupPopup();

        // Uses snapshot slot 0, which WindowClosed removes with RemoveSnapshot(0).
        if (Singleton<AudioManager>.Exists())
            Singleton<AudioManager>.Instance.SetSnapshot(Singleton<AudioManager>.Instance.m_ResultPauseScreen, 0);

        // Set before the early Close() below may run, so WindowClosed sets the scale back to 1
        // after it; otherwise the game stays frozen until WindowClosed.
        Time.timeScale = 0;

        // If the kart, its power-up or its audio is missing, the popup closes itself at once.
        // Otherwise the grip loop is stopped only while a magnet is held.
        if (Singleton<CircuitManager>.Exists() && Singleton<CircuitManager>.Instance.PlayerKart != null
        && Singleton<CircuitManager>.Instance.PlayerKart.PowerUp != null
        && Singleton<CircuitManager>.Instance.PlayerKart.m_KartAudio != null)
        {
            if (Singleton<CircuitManager>.Instance.PlayerKart.PowerUp.HasPowerUp(PowerUpType.Magnet))
            {
                Singleton<CircuitManager>.Instance.PlayerKart.m_KartAudio.StopSound(AudioID_Global.veh_grip_loop);
            }
        }
        else
        {
            Close();
        }
    }

    #endregion
    #region Functions

    private void SetupPopup()
    {
        // Does not check that OptionsManager exists, and m_IcoSound must be assigned.
        if (Singleton<OptionsManager>.Instance.AudioActive)
        {
            m_IcoSound.sprite = m_IcoSound_Active;
        }
        else
        {
            m_IcoSound.sprite = m_IcoSound_Inactive;
        }
    }

    #endregion
    #region OnClick

    public void OnClick_Sound()
    {
        // Toggles first, so the log value and the icon both show the new state.
        Singleton<OptionsManager>.Instance.AudioActive = !Singleton<OptionsManager>.Instance.AudioActive;

        Singleton<GAManager>.Instance.LogClickEvent("In-Game", "Volume", Singleton<OptionsManager>.Instance.AudioActive ? "On" : "Off");

        SetupPopup();
    }

    public void OnClick_Quit()
    {
        // The confirmation loads through a callback, so the click is logged before the popup is
        // set up.
        BasePopup<ConfirmationPopup>.LoadPopup(QuitMessagePopupLoaded);
    
        Singleton<GAManager>.Instance.LogClickEvent("In-Game", "Quit");
    }

    protected void QuitMessagePopupLoaded(ConfirmationPopup ao_Popup)
    {
        ao_Popup.SetInfoPopup(Singleton<LocalizationManager>.Instance.GetString(LocID.id_Confirmations_Quit_Title), Singleton<LocalizationManager>.Instance.GetString(LocID.id_Confirmations_Quit_Message));

        ao_Popup.SendQuitMessageAnalytics();

        // The cancel callback only logs. The pause popup stays open, so the game stays paused.
        ao_Popup.m_Callback_Accept = OnAcceptQuit;
        ao_Popup.m_Callback_Cancel = OnCancelQuit;
    }

    public void OnCancelQuit()
    {
        Singleton<GAManager>.Instance.LogClickEvent("In-Game", "Quit", "No");
    }

    /// <summary>
    /// Closes the pause popup first, which restores normal time, then resets the booster, closes
    /// the HUD and countdown, and collects completed challenges before leaving. A previous state
    /// that matches no branch below does no navigation and only logs "Yes".
    /// </summary>
    public void OnAcceptQuit()
    {
        Close();

        Singleton<BoosterManager>.Instance.ResetBooster();

        CloseAddedWindow();

        Singleton<ChallengesManager>.Instance.CollectedCompleteChallenge();

        Singleton<WindowManager>.Instance.RemoveWindow(WindowID.ID.HUDWindow);

        if (Singleton<Gameflow>.Instance.PreviousState == Gameflow.GameState.CircuitEditor
        || Singleton<Gameflow>.Instance.PreviousState == Gameflow.GameState.GameStart)
        {
            // Editor and game-start sessions reload the current circuit data straight into the
            // editor scene, without the loading window.
            CircuitManager.LoadCircuit(Singleton<CircuitLoader>.Instance.m_CurrentCircuitData, null, Gameflow.GameState.CircuitEditor, SceneID.ID.CircuitEditor);
        }
        else if (Singleton<Gameflow>.Instance.PreviousState == Gameflow.GameState.CustomCircuit)
        {
            // LoadingWindow reads these static fields, so they must be set before AddWindow.
            LoadingWindow.m_NextScene = SceneID.ID.Navigation;
            LoadingWindow.m_NextState = Gameflow.GameState.CustomCircuit;
            LoadingWindow.m_NextWindow = WindowID.ID.CircuitCustomWindow;
            Singleton<WindowManager>.Instance.AddWindow(WindowID.ID.LoadingWindow);
        }
        else if (Singleton<Gameflow>.Instance.PreviousState == Gameflow.GameState.LevelSelector
                || Singleton<Gameflow>.Instance.PreviousState == Gameflow.GameState.CircuitPlay
                || Singleton<Gameflow>.Instance.PreviousState == Gameflow.GameState.Restart)
        {
            // Level modes, including Restart, go back to the level selector in the LevelSelector
            // state.
            LoadingWindow.m_NextScene = SceneID.ID.Navigation;
            LoadingWindow.m_NextWindow = WindowID.ID.LevelSelectorWindow;
            LoadingWindow.m_NextState = Gameflow.GameState.LevelSelector;
            Singleton<WindowManager>.Instance.AddWindow(WindowID.ID.LoadingWindow);
        }
        else if (Singleton<Gameflow>.Instance.PreviousState == Gameflow.GameState.CommunityCircuit)
        {
            LoadingWindow.m_NextScene = SceneID.ID.Navigation;
            LoadingWindow.m_NextState = Gameflow.GameState.CommunityCircuit;
            LoadingWindow.m_NextWindow = WindowID.ID.GalleryWindow;
            Singleton<WindowManager>.Instance.AddWindow(WindowID.ID.LoadingWindow);
        }

        Singleton<GAManager>.Instance.LogClickEvent("In-Game", "Quit", "Yes");
    }

    public void OnClick_Help()
    {
        Singleton<WindowManager>.Instance.AddWindow(WindowID.ID.HelpPopup);

        Singleton<GAManager>.Instance.LogClickEvent("In-Game", "Tutorial");
    }

    public void OnClick_Restart()
    {
        BasePopup<ConfirmationPopup>.LoadPopup(RestartMessagePopupLoaded);

        Singleton<GAManager>.Instance.LogClickEvent("In-Game", "Restart");
    }

    protected void RestartMessagePopupLoaded(ConfirmationPopup ao_Popup)
    {
        ao_Popup.SetInfoPopup(Singleton<LocalizationManager>.Instance.GetString(LocID.id_Confirmations_Restart_Title), Singleton<LocalizationManager>.Instance.GetString(LocID.id_Confirmations_Restart_Message));

        // No cancel callback is set, so declining only closes the confirmation and the game stays
        // paused.
        ao_Popup.m_Callback_Accept = OnAcceptRestart;
    }
    
    public void OnAcceptRestart()
    {
        Close();

        CloseAddedWindow();

        // Level modes restart through the loading window in the Restart state. Every other mode
        // restores the previous Gameflow state, then reloads the current circuit data in the play
        // state.
        if (Singleton<Gameflow>.Instance.PreviousState == Gameflow.GameState.LevelSelector
        || Singleton<Gameflow>.Instance.PreviousState == Gameflow.GameState.CircuitPlay
        || Singleton<Gameflow>.Instance.PreviousState == Gameflow.GameState.Restart)
        {
            LoadingWindow.m_NextScene = SceneID.ID.Navigation;
            LoadingWindow.m_NextState = Gameflow.GameState.Restart;
            LoadingWindow.m_NextWindow = WindowID.ID.LevelSelectorWindow;
            Singleton<WindowManager>.Instance.AddWindow(WindowID.ID.LoadingWindow);
        }
        else
        {
            Singleton<Gameflow>.Instance.SetState(Singleton<Gameflow>.Instance.PreviousState);
            CircuitManager.LoadCircuit(Singleton<CircuitLoader>.Instance.m_CurrentCircuitData, null, Gameflow.GameState.CircuitPlay);
        }
    }

    /// <summary>
    /// Looks up the HUD and countdown windows by ID and closes each one with Close(true). A window
    /// that is not open is skipped.
    /// </summary>
    private void CloseAddedWindow()
    {
        HUDWindow HUD = Singleton<WindowManager>.Instance.GetWindow(WindowID.ID.HUDWindow) as HUDWindow;

        if (HUD != null)
        {
            HUD.Close(true);
        }

        CountdownPopup countdown = Singleton<WindowManager>.Instance.GetWindow(WindowID.ID.CountdownPopup) as CountdownPopup;

        if (countdown != null)
        {
            countdown.Close(true);
        }
    }

    public override bool OnBackButton()
    {
        // Pressing the back button does the same as the resume button.
        OnClick_Resume();
        return true;
    }

    public void OnClick_Resume()
    {
        // After closing, the paused flag is cleared here. A countdown with StartUnpause is loaded
        // only when none is open, so repeated resumes do not stack countdowns.
        Close();
        
        Singleton<GAManager>.Instance.LogClickEvent("In-Game", "Play");

        Singleton<CircuitManager>.Instance.isGamePaused = false;

        CountdownPopup countdown = Singleton<WindowManager>.Instance.GetWindow(WindowID.ID.CountdownPopup) as CountdownPopup;

        if (countdown == null)
        {
            BasePopup<CountdownPopup>.LoadPopup(delegate (CountdownPopup popup) { popup.StartUnpause(); });
        }
    }

    public void OnClick_InvertedHud()
    {
        // Toggles the option, then repositions the live HUD if it is open. The log records "Left"
        // when the HUD is inverted.
        Singleton<OptionsManager>.Instance.InvertedHud = !Singleton<OptionsManager>.Instance.InvertedHud;

        HUDWindow HUD = Singleton<WindowManager>.Instance.GetWindow(WindowID.ID.HUDWindow) as HUDWindow;

        if (HUD != null)
        {
            HUD.SetHudPosition(true);
        }

        Singleton<GAManager>.Instance.LogClickEvent("In-Game", "Left/Right", Singleton<OptionsManager>.Instance.InvertedHud ? "Left" : "Right");
    }

    #endregion
    #region Virtual

    /// <summary>
    /// Undoes Start: time runs again, the pause snapshot is removed, and the grip loop restarts
    /// only if the magnet is held and the kart's current speed is not zero.
    /// </summary>
    protected override void WindowClosed()
    {
        base.WindowClosed();

        Time.timeScale = 1;

        if (Singleton<AudioManager>.Exists())
            Singleton<AudioManager>.Instance.RemoveSnapshot(0);

        if (Singleton<CircuitManager>.Exists() && Singleton<CircuitManager>.Instance.PlayerKart != null
        && Singleton<CircuitManager>.Instance.PlayerKart.PowerUp != null
        && Singleton<CircuitManager>.Instance.PlayerKart.m_KartAudio != null)
        {
            if (Singleton<CircuitManager>.Instance.PlayerKart.PowerUp.HasPowerUp(PowerUpType.Magnet) && Singleton<CircuitManager>.Instance.PlayerKart.m_CurrentSpeed != 0)
            {
                Singleton<CircuitManager>.Instance.PlayerKart.m_KartAudio.PlaySound(AudioID_Global.veh_grip_loop);
            }
        }
    }

    #endregion
}
