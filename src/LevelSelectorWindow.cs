/*
 * Runs the world selection screen. It builds a scrollable panel for each enabled world and tracks
 * which panel the scroll view is on. When that panel changes, it renames the title and cross-fades
 * the background. The chosen world and level live in ProgressionManager's static fields.
 * SelectLevel writes them and opens a preview popup, whose accept callback loads that circuit and
 * closes the window. Start also steps back from a selected world that is past the end or disabled,
 * and after a restart it reopens the preview for the last level.
 */
using DRAVATRO;
using DRAVATRO.Audio;
using DRAVATRO.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LevelSelectorWindow : BaseWindow
{
  [Header("Level Selector Window")]
  public HorizontalLayoutGroup m_ParentWorlds;
  public GameObject m_WorldPanel;
  public ScrollRectHelper m_ScrollHelper;
  public TextMeshProUGUI m_WorldNameLabel;
  public TextMeshProUGUI m_TrophyCaseLabel;
  public TextMeshProUGUI m_CommunityTrackLabel;
  public Sprite[] m_NumberEnabled;
  public Sprite[] m_NumberDisabled;
  public Sprite[] m_LevelBackgroud;
  public Image m_Background;
  public Image m_TransitionBackground;
  /// <summary>
  /// Holds panels for enabled worlds only, so a panel's position in the list can differ from its
  /// world index; UpdateScreen reads the world back through WorldPanel.World.
  /// </summary>
  private List<WorldPanel> m_WorldPanels;
  /// <summary>
  /// The last panel index read from the scroll helper, used to ignore scroll events that stay on
  /// the same panel.
  /// </summary>
  private int m_CurrentPanelIndex;
  public float m_TotalBackgroundFadingTime;
  /// <summary>
  /// Elapsed time of the running background fade; it is reset to 0 only when a fade finishes.
  /// </summary>
  private float m_CurrentBackgroundFadingTime;

  private void Start()
  {
    this.m_TrophyCaseLabel.text = Singleton<LocalizationManager>.Instance.GetString(LocID.id_LevelSelectorWindow_BtnTrophy);
    this.m_CommunityTrackLabel.text = Singleton<LocalizationManager>.Instance.GetString(LocID.id_LevelSelectorWindow_BtnCommunity);
    Singleton<ProgressionManager>.Instance.UpdateCurrentLevel();
    Singleton<ChallengesManager>.Instance.CollectedCompleteChallenge();
    // Spacing grows with screen width: aspect 2.0 or more gets 350, 1.7 up to 2.0 (16:9 is about
    // 1.78) gets 275, and narrower screens get 100.
    if ((double) Singleton<WindowManager>.Instance.UICamera.aspect >= 2.0)
      this.m_ParentWorlds.spacing = 350f;
    else if ((double) Singleton<WindowManager>.Instance.UICamera.aspect >= 1.7)
      this.m_ParentWorlds.spacing = 275f;
    else
      this.m_ParentWorlds.spacing = 100f;
    this.m_WorldPanels = new List<WorldPanel>();
    int count = Singleton<ProgressionManager>.Instance.m_ProgressionData.m_WorldDatas.Count;
    for (int i_Index = 0; i_Index < count; ++i_Index)
    {
      ProgressionData.WorldData worldData = Singleton<ProgressionManager>.Instance.m_ProgressionData.m_WorldDatas[i_Index];
      if (worldData.m_Enabled)
      {
        WorldPanel levelPanel = this.CreateLevelPanel();
        levelPanel.SetupPanel(i_Index, this);
        this.m_WorldPanels.Add(levelPanel);
      }
    }
    // A selected world past the last one triggers the game-not-over popup. One out-of-range
    // step back, or one step back from a disabled world, is undone before scrolling.
    if (ProgressionManager.m_SelectedWorld >= Singleton<ProgressionManager>.Instance.m_ProgressionData.m_WorldDatas.Count)
    {
      --ProgressionManager.m_SelectedWorld;
      GameNotOverPopup.LoadPopup(new GameNotOverPopup.LoadedCallback(this.OnGameNotOver));
    }
    else if (!Singleton<ProgressionManager>.Instance.m_ProgressionData.IsWorldEnabled(ProgressionManager.m_SelectedWorld))
    {
      --ProgressionManager.m_SelectedWorld;
      MessagePopup.LoadPopup(new Action<MessagePopup>(this.OnFutureUnlock));
    }
    Singleton<GAManager>.Instance.LogScreen("Level Select - " + ProgressionManager.GetCurrentThemeForMetrics());
    // Moves the scroll view to the selected world, then records the panel the helper ended on so
    // later scroll events compare against it.
    this.m_ScrollHelper.SetPanel(ProgressionManager.m_SelectedWorld, true);
    this.m_CurrentPanelIndex = this.m_ScrollHelper.CurrentPanel;
    // Every scroll movement goes to OnScrollUpdate, which reacts only to real panel changes.
    this.m_ScrollHelper.ScrollRect.onValueChanged.AddListener(i_Position => this.OnScrollUpdate());
    Singleton<AudioManager>.Instance.m_MenuAudioHandler.PlayMusic(AudioID_Global.mus_title_menu_loop);
    // After a restart, this reopens the preview for the last played level and returns the flow
    // state to LevelSelector. The garage ambiance only starts on a normal entry.
    if (Singleton<Gameflow>.Instance.CurrentState == Gameflow.GameState.Restart)
    {
      this.SelectLevel(ProgressionManager.m_SelectedWorld, ProgressionManager.m_SelectedLevel);
      Singleton<Gameflow>.Instance.SetState(Gameflow.GameState.LevelSelector);
    }
    else
      Singleton<AudioManager>.Instance.m_GeneralAudioHandler.PlayAmbiance(AudioID_Global.amb_garage);
    // true sets the background sprite directly instead of fading to it.
    this.UpdateScreen(true);
  }

  private void UpdateScreen(bool i_FromStart = false)
  {
    this.m_WorldNameLabel.text = Singleton<LocalizationManager>.Instance.GetString(Singleton<ProgressionManager>.Instance.m_ProgressionData.m_WorldDatas[this.m_WorldPanels[this.m_ScrollHelper.CurrentPanel].World].m_WorldName);
    if (i_FromStart)
      this.m_Background.sprite = Singleton<ProgressionManager>.Instance.m_ProgressionData.GetThemeBackground(this.m_ScrollHelper.CurrentPanel);
    else
      this.StartCoroutine(this.ChangeBackground());
  }

  /// <summary>
  /// Fades m_Background out and m_TransitionBackground in, then copies the new sprite into
  /// m_Background and restores the alphas so the next fade starts from the same setup. The ratio is
  /// read before adding the frame time, so a 0.5 s fade with 0.1 s frames steps through roughly 0,
  /// 0.2, 0.4, 0.6, 0.8 before the final snap. A total time of 0 or less skips the loop and swaps
  /// at once.
  /// </summary>
  private IEnumerator ChangeBackground()
  {
    this.m_TransitionBackground.sprite = Singleton<ProgressionManager>.Instance.m_ProgressionData.GetThemeBackground(this.m_ScrollHelper.CurrentPanel);
    while ((double) this.m_CurrentBackgroundFadingTime < (double) this.m_TotalBackgroundFadingTime)
    {
      double num = (double) this.m_CurrentBackgroundFadingTime / (double) this.m_TotalBackgroundFadingTime;
      this.m_CurrentBackgroundFadingTime += Time.deltaTime;
      this.ChangeImageAlpha(this.m_Background, (float) (1.0 - num));
      this.ChangeImageAlpha(this.m_TransitionBackground, (float) num);
      yield return (object) new WaitForEndOfFrame();
    }
    this.m_CurrentBackgroundFadingTime = 0.0f;
    this.m_Background.sprite = this.m_TransitionBackground.sprite;
    this.ChangeImageAlpha(this.m_Background, 1f);
    this.ChangeImageAlpha(this.m_TransitionBackground, 0.0f);
  }

  private void ChangeImageAlpha(Image i_Image, float i_Alpha)
  {
    Color color = i_Image.color;
    color.a = i_Alpha;
    i_Image.color = color;
  }

  public override bool OnBackButton()
  {
    this.OnClick_Home();
    return true;
  }

  private void OnFutureUnlock(MessagePopup i_Popup)
  {
    i_Popup.SetInfoPopup(Singleton<LocalizationManager>.Instance.GetString(LocID.id_ComingSoonPopup_Title), Singleton<LocalizationManager>.Instance.GetString(LocID.id_ComingSoonPopup_Message));
  }

  private void OnGameNotOver(GameNotOverPopup i_Popup)
  {
    i_Popup.SetInfoPopup(Singleton<LocalizationManager>.Instance.GetString(LocID.id_GameNotOverPopup_Title), Singleton<LocalizationManager>.Instance.GetString(LocID.id_GameNotOverPopup_Message));
  }

  /// <summary>
  /// i_Number indexes the chosen sprite array directly, so it must be below that array's length.
  /// </summary>
  public Sprite GetNumber(int i_Number, bool i_Enabled)
  {
    if (i_Enabled)
      return this.m_NumberEnabled[i_Number];
    return this.m_NumberDisabled[i_Number];
  }

  public Sprite GetLevelBackgroud(int i_World) => this.m_LevelBackgroud[i_World];

  public void OnScrollUpdate()
  {
    if (this.m_CurrentPanelIndex == this.m_ScrollHelper.CurrentPanel)
      return;
    this.m_CurrentPanelIndex = this.m_ScrollHelper.CurrentPanel;
    this.UpdateScreen();
  }

  private WorldPanel CreateLevelPanel()
  {
    GameObject instance = UnityEngine.Object.Instantiate<GameObject>(this.m_WorldPanel);
    Transform transform = instance.transform;
    transform.SetParent(this.m_ParentWorlds.transform, false);
    transform.localScale = Vector3.one;
    return instance.GetComponent<WorldPanel>();
  }

  public void UpdatePanels()
  {
    foreach (WorldPanel worldPanel in this.m_WorldPanels)
      worldPanel.UpdatePanels();
  }

  /// <summary>
  /// The selection is stored in static fields before the popup loads, because OnStartLevel reads
  /// them back when the player accepts.
  /// </summary>
  public void SelectLevel(int i_world, int i_level)
  {
    ProgressionManager.m_SelectedLevel = i_level;
    ProgressionManager.m_SelectedWorld = i_world;
    LevelPreviewPopup.LoadPopup(new LevelPreviewPopup.LoadedCallback(this.IntroPopupLoaded));
    Singleton<GAManager>.Instance.LogClickEvent("Level Selection", "Level Select", ProgressionManager.GetLevelForMetrics(), 0L, true);
  }

  /// <summary>
  /// Only the accept action is wired here.
  /// </summary>
  protected void IntroPopupLoaded(LevelPreviewPopup ao_Popup)
  {
    ao_Popup.m_Callback_Accept = new LevelPreviewPopup.CallbackEnd(this.OnStartLevel);
  }

  private void OnStartLevel()
  {
    LevelData levelData = Singleton<ProgressionManager>.Instance.m_ProgressionData.GetLevelData(ProgressionManager.m_SelectedWorld, ProgressionManager.m_SelectedLevel);
    // Missing level data loads nothing and leaves the window open.
    if (!((UnityEngine.Object) levelData != (UnityEngine.Object) null))
      return;
    // Marks the run as a built-in level rather than a custom circuit before loading.
    Singleton<CircuitLoader>.Instance.m_IsCustomCircuit = false;
    CircuitManager.LoadCircuit(levelData.m_CircuitData, levelData, Gameflow.GameState.CircuitPlay, SceneID.ID.None);
    this.Close(true);
  }

  public void OnClick_Home()
  {
    Singleton<GAManager>.Instance.LogClickEvent("Level Selection", "Home", string.Empty);
    Singleton<Gameflow>.Instance.SetState(Gameflow.GameState.MainMenu);
    Singleton<WindowManager>.Instance.AddWindow(WindowID.ID.MainMenuWindow);
    // The window is moved to layer 40 before closing, once the main menu has been queued.
    Singleton<WindowManager>.Instance.SetLayer((BaseWindow) this, 40);
    this.Close();
  }

  public void OnClick_Previous()
  {
    this.m_ScrollHelper.GoToPrevious();
    Singleton<GAManager>.Instance.LogScreen("Level Select - " + ProgressionManager.GetThemeForMetrics(this.m_ScrollHelper.CurrentPanel));
  }

  public void OnClick_Next()
  {
    this.m_ScrollHelper.GoToNext();
    Singleton<GAManager>.Instance.LogScreen("Level Select - " + ProgressionManager.GetThemeForMetrics(this.m_ScrollHelper.CurrentPanel));
  }

  public void OnClick_Trophy()
  {
    Singleton<GAManager>.Instance.LogClickEvent("Level Selection", "Trophy Case", string.Empty);
    // The trophy case opens while this window stays open.
    Singleton<WindowManager>.Instance.AddWindow(WindowID.ID.TrophyCaseWindow);
  }

  public void OnClick_Community()
  {
    Singleton<GAManager>.Instance.LogClickEvent("Level Selection", "Community Tracks", string.Empty);
    Singleton<Gameflow>.Instance.SetState(Gameflow.GameState.CommunityCircuit);
    Singleton<WindowManager>.Instance.AddWindow(WindowID.ID.GalleryWindow);
    // Uses the same hand-off as Home, but switches to the community state and opens the gallery.
    Singleton<WindowManager>.Instance.SetLayer((BaseWindow) this, 40);
    this.Close();
  }
}
