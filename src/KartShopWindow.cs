/*
 * Runs the kart shop screen. It builds one panel per released kart and keeps one panel selected.
 * For that kart it shows the 3D model with its goldfish and the buttons that fit its unlock state.
 * Awake copies, filters and sorts the kart list, builds the panels and selects the equipped kart.
 * SelectPanel is where the selection changes, and it rebuilds the 3D preview. Buying, unlocking
 * and equipping refresh panels and labels but keep the existing model. Equipping and going home
 * both queue the next window, move this one to layer 40 and close it.
 */
using DRAVATRO;
using DRAVATRO.Audio;
using DRAVATRO.UI;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class KartShopWindow : BaseWindow
{
  [Header("Kart Shop Window")]
  public GameObject m_BtnSelect;
  public GameObject m_BtnEnterCode;
  public GameObject m_BtnBuy;
  public GameObject m_BtnDaily;
  public GameObject m_BtnPrevious;
  public GameObject m_BtnNext;
  public ScrollRectHelper m_ScrollHelper;
  public TextMeshProUGUI m_PriceLabel;
  public TextMeshProUGUI m_TitleLabel;
  public TextMeshProUGUI m_GetLabel;
  public TextMeshProUGUI m_SelectLabel;
  public TextMeshProUGUI m_EnterCodeLabel;
  public Transform m_ParentPanels;
  public GameObject m_KartPanel;
  public Transform m_ParentIcon3D;
  public GameObject m_BuyFX;
  public Transform m_FishPosition;
  public GameObject m_Blocker;
  /// <summary>
  /// The kart model and its goldfish are created and destroyed together in UpdateWindow; a null
  /// m_CurrentIcon3D is what makes UpdateWindow build a new pair.
  /// </summary>
  private GameObject m_CurrentIcon3D;
  private GameObject m_CurrentFish;
  private Goldfish m_Goldfish;
  private List<KartPanel> m_Panels;
  private KartPanel m_SelectedPanel;
  /// <summary>
  /// Index into m_Panels of the kart equipped when the window opens; it stays 0 if no listed kart
  /// matches, so the first panel is selected.
  /// </summary>
  private int m_EquipedPanel;

  public KartPanel SelectedPanel => this.m_SelectedPanel;

  protected override void Awake()
  {
    base.Awake();
    // Subscribed here and removed in OnDestroy, so unlocks reported while the window is open
    // refresh its panels and buttons.
    Singleton<ProgressionManager>.Instance.m_OnKartUnlock += new System.Action(this.OnKartUnlock);
    this.m_GetLabel.text = Singleton<LocalizationManager>.Instance.GetString(LocID.id_KartSelectionWindow_BtnGet);
    this.m_SelectLabel.text = Singleton<LocalizationManager>.Instance.GetString(LocID.id_KartSelectionWindow_BtnSelect);
    this.m_EnterCodeLabel.text = Singleton<LocalizationManager>.Instance.GetString(LocID.id_KartSelectionWindow_BtnEnterCode);
    this.m_Panels = new List<KartPanel>();
    // Works on a copy, so filtering and sorting leave the kart manager's own list untouched.
    List<KartItem> list = new List<KartItem>((IEnumerable<KartItem>) Singleton<KartManager>.Instance.m_KartData.m_KartList);
    // Walks backwards so RemoveAt does not shift entries that still have to be checked.
    for (int index = list.Count - 1; index >= 0; --index)
    {
      if (!Singleton<ProgressionManager>.Instance.IsReleaseEnabled(list[index].m_Release))
        list.RemoveAt(index);
    }
    // Orders by unlock group, then by cost ascending: a starting kart comes before any coin or
    // code kart, and two coin karts costing 300 and 500 appear in that order.
    list.Sort((System.Comparison<KartItem>) ((a, b) =>
    {
      int num1 = this.UnlockOrder(a.m_UnlockState);
      int num2 = this.UnlockOrder(b.m_UnlockState);
      return num1 != num2 ? num1 - num2 : a.m_Cost - b.m_Cost;
    }));
    for (int index = 0; index < list.Count; ++index)
    {
      KartPanel kartPanel = this.CreateKartPanel();
      kartPanel.SetupPanel(list[index], this);
      this.m_Panels.Add(kartPanel);
      if (Singleton<ProgressionManager>.Instance.CurrentKart == list[index].m_UniqueID)
        this.m_EquipedPanel = index;
    }
    // m_SelectedPanel is still null here, so this first call passes SelectPanel's same-panel check
    // and builds the preview.
    this.SelectPanel(this.m_Panels[this.m_EquipedPanel]);
  }

  /// <summary>
  /// Sort groups: starting karts 0, coin and code karts share 1, daily karts 2, and any other state
  /// 10 so it sorts last.
  /// </summary>
  private int UnlockOrder(UnlockState i_State)
  {
    switch (i_State)
    {
      case UnlockState.FromStart:
        return 0;
      case UnlockState.ByCoins:
      case UnlockState.ByCode:
        return 1;
      case UnlockState.ByDaily:
        return 2;
      default:
        return 10;
    }
  }

  private void Start()
  {
    Singleton<AudioManager>.Instance.m_MenuAudioHandler.PlayMusic(AudioID_Global.mus_title_menu_loop);
    Singleton<AudioManager>.Instance.m_GeneralAudioHandler.PlayAmbiance(AudioID_Global.amb_garage);
    // The title label was already filled by the selection made in Awake, so the logged screen name
    // carries the equipped kart's name.
    Singleton<GAManager>.Instance.LogScreen("Kart Shop - " + this.m_TitleLabel.text);
  }

  private void OnDestroy()
  {
    // Skips unsubscribing when the progression manager no longer exists.
    if (!Singleton<ProgressionManager>.Exists())
      return;
    Singleton<ProgressionManager>.Instance.m_OnKartUnlock -= new System.Action(this.OnKartUnlock);
  }

  /// <summary>
  /// The selected kart has not changed, so only panels, labels and buttons are refreshed and the
  /// model is kept.
  /// </summary>
  public void OnKartUnlock()
  {
    this.UpdatePanels();
    this.UpdateWindow(false);
  }

  private KartPanel CreateKartPanel()
  {
    GameObject instance = Object.Instantiate<GameObject>(this.m_KartPanel);
    Transform transform = instance.transform;
    // Passing false keeps the prefab's local layout rather than its world position when it is
    // reparented.
    transform.SetParent(this.m_ParentPanels, false);
    transform.localScale = Vector3.one;
    return instance.GetComponent<KartPanel>();
  }

  private void UpdatePanels()
  {
    int count = this.m_Panels.Count;
    for (int index = 0; index < count; ++index)
      this.m_Panels[index].UpdatePanel();
  }

  /// <summary>
  /// With i_ChangeIcon true, the current kart and fish models are destroyed and rebuilt for
  /// m_SelectedPanel. With false, an existing model is kept and only the title, buttons and price
  /// change. A model is still built on false if none exists yet.
  /// </summary>
  private void UpdateWindow(bool i_ChangeIcon)
  {
    if ((Object) this.m_CurrentIcon3D != (Object) null && i_ChangeIcon)
    {
      Object.Destroy((Object) this.m_CurrentIcon3D);
      Object.Destroy((Object) this.m_CurrentFish);
      this.m_CurrentIcon3D = (GameObject) null;
    }
    if ((Object) this.m_CurrentIcon3D == (Object) null)
    {
      this.m_CurrentIcon3D = this.m_SelectedPanel.Data.InstantiateKart(true);
      this.m_CurrentIcon3D.transform.SetParent(this.m_ParentIcon3D, false);
      this.m_CurrentIcon3D.transform.localPosition = Vector3.zero;
      this.m_CurrentIcon3D.GetComponent<IconInfo>().Apply(this.m_ParentIcon3D);
      this.m_CurrentIcon3D.transform.SetLayerRecursive(LayerMask.NameToLayer("UI"));
      GoldfishData.GoldfishInfo goldfish = Singleton<KartManager>.Instance.GetGoldfish(this.m_SelectedPanel.Data);
      this.m_CurrentFish = goldfish.InstantiateGoldfish(false);
      this.m_CurrentFish.GetComponent<Goldfish>().SetupInKart(this.m_CurrentIcon3D.transform, this.m_SelectedPanel.Data);
      this.m_CurrentFish.transform.SetParent(this.m_FishPosition);
      this.m_CurrentFish.transform.localPosition = Vector3.zero;
      this.m_CurrentFish.transform.localRotation = Quaternion.identity;
      // Scale defaults to 1. One named fish is enlarged to 1.3 in every kart; another is enlarged
      // to 1.1 only in the kart with ID Kart08b.
      Vector3 one = Vector3.one;
      if (goldfish.m_Name == "Finn")
        one = new Vector3(1.3f, 1.3f, 1.3f);
      else if (goldfish.m_Name == "Gilbert" && this.m_SelectedPanel.Data.m_UniqueID == "Kart08b")
        one = new Vector3(1.1f, 1.1f, 1.1f);
      this.m_CurrentFish.transform.localScale = one;
      this.m_CurrentFish.transform.SetLayerRecursive(LayerMask.NameToLayer("UI"));
    }
    this.m_TitleLabel.text = Singleton<LocalizationManager>.Instance.GetString(this.m_SelectedPanel.Data.m_KartName);
    // Unlocked karts offer only Select, and only when the kart is not already the equipped one.
    if (Singleton<ProgressionManager>.Instance.IsKartUnlocked(this.m_SelectedPanel.Data.m_UniqueID))
    {
      this.m_BtnEnterCode.SetActive(false);
      this.m_BtnBuy.SetActive(false);
      this.m_BtnDaily.SetActive(false);
      this.m_BtnSelect.SetActive(Singleton<ProgressionManager>.Instance.CurrentKart != this.m_SelectedPanel.Data.m_UniqueID);
    }
    else
    {
      this.m_BtnSelect.SetActive(false);
      this.m_BtnEnterCode.SetActive(false);
      // Coin and code karts both show Buy with the cost, and daily karts show Daily instead. Enter
      // Code stays hidden for locked karts too, and the price label is only written while locked.
      this.m_BtnBuy.SetActive(this.m_SelectedPanel.Data.m_UnlockState == UnlockState.ByCoins || this.m_SelectedPanel.Data.m_UnlockState == UnlockState.ByCode);
      this.m_BtnDaily.SetActive(this.m_SelectedPanel.Data.m_UnlockState == UnlockState.ByDaily);
      this.m_PriceLabel.text = this.m_SelectedPanel.Data.m_Cost.ToString();
    }
  }

  public void SelectPanel(KartPanel i_Panel)
  {
    // Reselecting the current panel returns here, which makes Previous on the first kart and Next
    // on the last change nothing.
    if (!((Object) this.m_SelectedPanel != (Object) i_Panel))
      return;
    this.m_SelectedPanel = i_Panel;
    this.UpdatePanels();
    this.UpdateWindow(true);
    // Hides a purchase effect left over from the previously shown kart.
    this.m_BuyFX.SetActive(false);
    // Previous is hidden on the first panel and Next on the last; with 5 panels and index 4, only
    // Previous shows.
    int num = this.m_Panels.IndexOf(this.m_SelectedPanel);
    this.m_ScrollHelper.SetPanel(num, false);
    this.m_BtnPrevious.SetActive(num > 0);
    this.m_BtnNext.SetActive(num < this.m_Panels.Count - 1);
  }

  public void OnClick_Equip()
  {
    Singleton<ProgressionManager>.Instance.CurrentKart = this.m_SelectedPanel.Data.m_UniqueID;
    Singleton<Gameflow>.Instance.SetState(Gameflow.GameState.LevelSelector);
    Singleton<WindowManager>.Instance.AddWindow(WindowID.ID.LevelSelectorWindow);
    // Queues the level selector and moves this window to layer 40 before it closes.
    Singleton<WindowManager>.Instance.SetLayer((BaseWindow) this, 40);
    // The refresh hides Select now that this kart is the equipped one.
    this.UpdatePanels();
    this.UpdateWindow(false);
    this.m_CurrentFish.GetComponent<Goldfish>().SetAnim(GoldfishAnim.ShopSelected);
    // The blocker covers the window during the one-second selection animation. CloseWindow is
    // invoked by its name as a string, so renaming it stops the delayed close.
    this.m_Blocker.SetActive(true);
    this.Invoke("CloseWindow", 1f);
    Singleton<GAManager>.Instance.LogClickEvent("Kart Shop", "Select", this.m_TitleLabel.text);
  }

  private void CloseWindow() => this.Close();

  public void OnClick_EnterCode()
  {
    Singleton<WindowManager>.Instance.AddWindow(WindowID.ID.UnlockCodePopup);
  }

  public void OnClick_Buy()
  {
    // An exact balance is enough: 500 coins buys a 500-cost kart and leaves 0. Coins are deducted
    // before the kart is unlocked.
    if (Singleton<ProgressionManager>.Instance.Coins >= this.m_SelectedPanel.Data.m_Cost)
    {
      Singleton<ProgressionManager>.Instance.Coins -= this.m_SelectedPanel.Data.m_Cost;
      Singleton<ProgressionManager>.Instance.UnlockKart(this.m_SelectedPanel.Data.m_UniqueID);
      this.UpdatePanels();
      this.UpdateWindow(false);
      this.m_BuyFX.SetActive(true);
      Singleton<GAManager>.Instance.LogClickEvent("Kart Shop", "Get - Purchase", this.m_TitleLabel.text, this.m_SelectedPanel.Data.m_Cost);
    }
    else
    {
      // With too few coins nothing changes; only the warning, the locked sound and an intent event
      // occur.
      CoinsDisplay.ShowNotEnough();
      Singleton<AudioManager>.Instance.m_MenuAudioHandler.Play(AudioID_Global.ui_item_locked);
      Singleton<GAManager>.Instance.LogClickEvent("Kart Shop", "Get - Intent", this.m_TitleLabel.text, this.m_SelectedPanel.Data.m_Cost);
    }
  }

  public void OnClick_Previous()
  {
    // Clamped at the first panel; there SelectPanel gets the current panel and returns early, yet
    // the screen is still logged again.
    int index = this.m_Panels.IndexOf(this.m_SelectedPanel) - 1;
    if (index < 0)
      index = 0;
    this.SelectPanel(this.m_Panels[index]);
    Singleton<GAManager>.Instance.LogScreen("Kart Shop - " + this.m_TitleLabel.text);
  }

  public void OnClick_Next()
  {
    // Clamped at the last panel in the same way as Previous.
    int index = this.m_Panels.IndexOf(this.m_SelectedPanel) + 1;
    if (index >= this.m_Panels.Count)
      index = this.m_Panels.Count - 1;
    this.SelectPanel(this.m_Panels[index]);
    Singleton<GAManager>.Instance.LogScreen("Kart Shop - " + this.m_TitleLabel.text);
  }

  /// <summary>
  /// The back button behaves like Home and reports the press as handled.
  /// </summary>
  public override bool OnBackButton()
  {
    this.OnClick_Home();
    return true;
  }

  public void OnClick_Home()
  {
    Singleton<Gameflow>.Instance.SetState(Gameflow.GameState.MainMenu);
    Singleton<WindowManager>.Instance.AddWindow(WindowID.ID.MainMenuWindow);
    Singleton<WindowManager>.Instance.SetLayer((BaseWindow) this, 40);
    Singleton<GAManager>.Instance.LogClickEvent("Kart Shop", "Home", string.Empty);
    this.Close();
  }

  public void OnClick_DailyReward()
  {
    // The popup's text is filled in OnDailyRewardMessage, which is passed as the load callback.
    MessagePopup.LoadPopup(new System.Action<MessagePopup>(this.OnDailyRewardMessage));
    Singleton<GAManager>.Instance.LogClickEvent("Kart Shop", "Daily Reward", this.m_SelectedPanel.Data.m_KartName);
  }

  private void OnDailyRewardMessage(MessagePopup i_Popup)
  {
    i_Popup.SetInfoPopup(LocID.id_KartSelectionWindow_Daily_Title, LocID.id_KartSelectionWindow_Daily_Desc);
  }
}
