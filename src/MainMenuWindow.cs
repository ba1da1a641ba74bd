/*
 * Runs the home screen and routes the player from it to other screens. On Start it may queue the
 * daily reward window, localizes the button labels, chooses the boot or loop menu music, and sets
 * the sound icon and HUD-side toggle from the options. Race, kart shop and track builder share one
 * pattern: close any open secondary window through CloseUnusedWindow, switch the Gameflow state,
 * add the target window, lower this window's layer, then close it. The help and unlock-code popups
 * open on top without closing the menu. The back button asks for quit confirmation in a popup that
 * is filled in once it has loaded.
 */
using DRAVATRO;
using UnityEngine;
using DRAVATRO.UI;
using DRAVATRO.Audio;
using TMPro;
using UnityEngine.UI;

public class MainMenuWindow : BaseWindow
{
   //---- OBJECTS ----
   [Header("Main Menu Window")]
   public GameObject m_MenuGO;
   public GameObject m_UnlockCodeGO;
   public Image m_IcoSound;
   public Sprite m_IcoSound_Active;
   public Sprite m_IcoSound_Inactive;
   
    //---- VARIABLES ----
   private static bool m_FirstBoot = true;

   //UI
   public TextMeshProUGUI m_RaceLabel;
   public TextMeshProUGUI m_KartShopLabel;
   public TextMeshProUGUI m_TrackBuilderLabel;
   public TextMeshProUGUI m_UnlockCodeLabel;
   public TextMeshProUGUI m_PrivacyLabel;
   public EventToggle m_ChangeSide;


   //---- CORE FUNCTIONS ----
   #region Core
   private void Start()
   {
      if(Singleton<DailyRewardManager>.Instance.DailyReady())
      {
         // The daily window opens unless this is both the first daily and the first boot of the
         // run; for example, first daily on first boot gives false || false, so no window opens.
         if (!Singleton<DailyRewardManager>.Instance.IsFirstDaily() || !m_FirstBoot)
         {
            Singleton<WindowManager>.Instance.AddWindow(WindowID.ID.DailyRewardWindow);
         }
      }

      UpdateWindow();
      Singleton<ChallengesManager>.Instance.CollectedCompleteChallenge();

      m_RaceLabel.text = Singleton<LocalizationManager>.Instance.GetString(LocID.id_MainMenuWindow_BtnRace);
      m_KartShopLabel.text = Singleton<LocalizationManager>.Instance.GetString(LocID.id_MainMenuWindow_BtnKartShop);
      m_TrackBuilderLabel.text = Singleton<LocalizationManager>.Instance.GetString(LocID.id_MainMenuWindow_BtnTrackBuilder);
      m_UnlockCodeLabel.text = Singleton<LocalizationManager>.Instance.GetString(LocID.id_MainMenuWindow_UnlockCode);
      m_PrivacyLabel.text = Singleton<LocalizationManager>.Instance.GetString(LocID.id_MainMenuWindow_PrivacyPolicy);
      
      // Start Audio
      if(m_FirstBoot)
      {
         Singleton<AudioManager>.Instance.m_MenuAudioHandler.PlayMusic(AudioID_Global.mus_title_menu_onboot);
         // This must stay after the daily-reward check above, which reads the flag; later visits
         // to the menu play the loop track instead.
         m_FirstBoot = false;
      }
      else
      {
         Singleton<AudioManager>.Instance.m_MenuAudioHandler.PlayMusic(AudioID_Global.mus_title_menu_loop);
      }
      Singleton<AudioManager>.Instance.m_GeneralAudioHandler.PlayAmbiance(AudioID_Global.amb_garage);

      if(Singleton<OptionsManager>.Instance.InvertedHud)
      {
         // This only turns the toggle on; when the option is off, the toggle keeps whatever state
         // it already had.
         m_ChangeSide.toggled = true;
      }
      
      // The settings menu starts hidden, and OnClick_Menu switches its visibility.
      m_MenuGO.SetActive(false);

      Singleton<GAManager>.Instance.LogScreen("Home");
      m_UnlockCodeGO.SetActive(false);
   }

   /// <summary>
   /// Shows the current AudioActive option on the sound icon; called at Start and after each change
   /// in OnClick_Sound.
   /// </summary>
   private void UpdateWindow()
   {
      if (Singleton<OptionsManager>.Instance.AudioActive)
      {
         m_IcoSound.sprite = m_IcoSound_Active;
      }
      else
      {
         m_IcoSound.sprite = m_IcoSound_Inactive;
      }
   }

   /// <summary>
   /// Returning true reports the back press as handled; the popup loads asynchronously and
   /// QuitMessagePopupLoaded fills it in.
   /// </summary>
   public override bool OnBackButton()
   {
      BasePopup<ConfirmationPopup>.LoadPopup(QuitMessagePopupLoaded);
      return true;
   }

   protected void QuitMessagePopupLoaded(ConfirmationPopup ao_Popup)
   {
      ao_Popup.SetInfoPopup(
         Singleton<LocalizationManager>.Instance.GetString(LocID.id_Confirmations_QuitApp_Title),
         Singleton<LocalizationManager>.Instance.GetString(LocID.id_Confirmations_QuitApp_Message));

      // Only the accept action is set here, so only accepting reaches Application.Quit.
      ao_Popup.m_Callback_Accept = new System.Action(OnAcceptQuit);
    }
   
    private void OnAcceptQuit()
    {
        Application.Quit();
    }
    #endregion
    
    //---- UI FUNCTIONS ---
    #region UI
    public void OnClick_Menu()
   {
      m_MenuGO.SetActive(!m_MenuGO.activeInHierarchy);
      Singleton<GAManager>.Instance.LogClickEvent("Home Navigation", "Settings");
   }

   public void OnClick_Race()
   {
      // Closes leftover secondary windows first, so the new destination is the only one added on
      // top.
      CloseUnusedWindow();
      Singleton<Gameflow>.Instance.SetState(Gameflow.GameState.LevelSelector);
      Singleton<WindowManager>.Instance.AddWindow(WindowID.ID.LevelSelectorWindow);
      Singleton<WindowManager>.Instance.SetLayer(this, 40);
      Singleton<GAManager>.Instance.LogClickEvent("Home Navigation", "Race");
      Close();
   }

   public void OnClick_KartShop()
   {
      CloseUnusedWindow();
      Singleton<Gameflow>.Instance.SetState(Gameflow.GameState.KartShop);
      Singleton<WindowManager>.Instance.AddWindow(WindowID.ID.KartShopWindow);
      Singleton<WindowManager>.Instance.SetLayer(this, 40);
      Singleton<GAManager>.Instance.LogClickEvent("Home Navigation", "Kart Shop");
      Close();
   }

   public void OnClick_TrackBuilder()
   {
      CloseUnusedWindow();
      Singleton<Gameflow>.Instance.SetState(Gameflow.GameState.CustomCircuit);
      Singleton<WindowManager>.Instance.AddWindow(WindowID.ID.CircuitCustomWindow);
      Singleton<WindowManager>.Instance.SetLayer(this, 40);
      Singleton<GAManager>.Instance.LogClickEvent("Home Navigation", "Track Builder");
      Close();
   }

   public void OnClick_UnlockCode()
   {
      // Unlike the navigation handlers, there is no state change and no Close here: the popup
      // opens over the menu, which stays open.
      CloseUnusedWindow();
      Singleton<WindowManager>.Instance.AddWindow(WindowID.ID.UnlockCodePopup);
   }

   public void OnClick_PrivacyPolicy()
   {
      Application.OpenURL("https://www.brandowner.example/privacy-policy/#children");
      Singleton<GAManager>.Instance.LogClickEvent("Home Navigation", "Privacy Policy");
   }

   public void OnClick_Help()
   {
      CloseUnusedWindow();
      Singleton<GAManager>.Instance.LogClickEvent("Home Navigation", "Tutorial");
      Singleton<WindowManager>.Instance.AddWindow(WindowID.ID.HelpPopup);
   }

   public void OnClick_Sound()
   {
      // The option is flipped before logging, so the analytics label reports the new value; for
      // example, turning sound off logs "Off".
      Singleton<OptionsManager>.Instance.AudioActive = !Singleton<OptionsManager>.Instance.AudioActive;
      Singleton<GAManager>.Instance.LogClickEvent("Home Navigation", "Volume", Singleton<OptionsManager>.Instance.AudioActive ? "On" : "Off");
      UpdateWindow();
   }

   public void OnClick_InvertedHUD()
   {
      Singleton<OptionsManager>.Instance.InvertedHud = !Singleton<OptionsManager>.Instance.InvertedHud;
      Singleton<GAManager>.Instance.LogClickEvent("Home Navigation", "Left/Right", Singleton<OptionsManager>.Instance.InvertedHud ? "Left" : "Right");
   }
   #endregion

   /// <summary>
   /// Looks up each secondary window the menu can open and closes any that exist. The casts use as,
   /// so a window that is missing or of another type gives null and is skipped.
   /// </summary>
   private void CloseUnusedWindow()
   {
       KartShopWindow kShopWindow = Singleton<WindowManager>.Instance.GetWindow(WindowID.ID.KartShopWindow) as KartShopWindow;
       CircuitCustomWindow circuitWindow = Singleton<WindowManager>.Instance.GetWindow(WindowID.ID.CircuitCustomWindow) as CircuitCustomWindow;
       LevelSelectorWindow levelWindow = Singleton<WindowManager>.Instance.GetWindow(WindowID.ID.LevelSelectorWindow) as LevelSelectorWindow;
       UnlockCodePopup unlockPopup = Singleton<WindowManager>.Instance.GetWindow(WindowID.ID.UnlockCodePopup) as UnlockCodePopup;
       HelpPopup helppopup = Singleton<WindowManager>.Instance.GetWindow(WindowID.ID.HelpPopup) as HelpPopup;
       
       if(kShopWindow != null)
       {
           kShopWindow.Close(true);
       }

       if(circuitWindow != null)
       {
           circuitWindow.Close(true);
       }

       if(levelWindow != null)
       {
           levelWindow.Close(true);
       }
       
       if(unlockPopup != null)
       {
           unlockPopup.Close(true);
       }
       
       if(helppopup != null)
       {
           helppopup.Close(true);
       }
   }
}
