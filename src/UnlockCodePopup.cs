/*
 * Redeems a typed unlock code. OnClick_Accept looks the code up first as a kart code, then as a
 * circuit piece code, and accepts only items whose release is enabled and that are not yet
 * unlocked. A valid code passes the item to ItemUnlockedPopup through its static field, shows the
 * valid-code effect, and opens that popup after a short delay before closing. An item that is
 * already unlocked, or an unknown code, shows a message popup and closes at once. Awake marks the
 * window as a popup and localizes its labels.
 */
using System.Collections.Generic;
using DRAVATRO;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UnlockCodePopup : BasePopup<UnlockCodePopup>
{
   [Header("Unlock Code Popup")]
   public TextMeshProUGUI m_LabelTitle;
   public TextMeshProUGUI m_LabelDescription;
   public TextMeshProUGUI m_LabelAlready;
   public TextMeshProUGUI m_LabelEnterCode;
   public TextMeshProUGUI m_LabelDefaultCode;
   public TMP_InputField m_InputField;
   public GameObject m_ValidCodeFX;

   //---- CORE FUNCTIONS ----
   #region Core
   protected override void Awake()
   {
      base.Awake();

      m_IsPopup = true;
        
      m_LabelTitle.text        = Singleton<LocalizationManager>.Instance.GetString(LocID.id_UnlockCodePopup_Title);
      m_LabelDescription.text  = Singleton<LocalizationManager>.Instance.GetString(LocID.id_UnlockCodePopup_Message_Coins);
      m_LabelAlready.text      = Singleton<LocalizationManager>.Instance.GetString(LocID.id_UnlockCodePopup_Already);
      m_LabelEnterCode.text    = Singleton<LocalizationManager>.Instance.GetString(LocID.id_UnlockCodePopup_EnterCode);
      m_LabelDefaultCode.text  = Singleton<LocalizationManager>.Instance.GetString(LocID.id_KartSelectionWindow_BtnEnterCode);
   }
   #endregion
   
   //---- UI FUNCTIONS ---
   #region UI
   public void OnClick_Hyperlink()
   {
      Application.OpenURL("http://www.snackbrand.example");
   }
   
   public void OnClick_Close()
   {
      Close();
   }

   public void OnClick_Accept()
   {
      bool bInfoFound = false;
      bool bAlreadyClaim = false;

      // A kart match decides the result: the circuit piece lookup runs only when no kart uses this
      // code.
      KartItem kartInfo = Singleton<KartManager>.Instance.m_KartData.GetKartByCode(m_InputField.text);
     
      if(kartInfo != null)
      {
         // A code whose release is not enabled sets neither flag, so it gets the wrong-code
         // message.
         if (Singleton<ProgressionManager>.Instance.IsReleaseEnabled(kartInfo.m_Release))
         {
            if (!Singleton<ProgressionManager>.Instance.IsKartUnlocked(kartInfo.m_UniqueID))
            {
               ItemUnlockedPopup.m_KartInfo = kartInfo;
               bInfoFound = true;
            }
            else
            {
               bAlreadyClaim = true;
            }
         }
      }
      else
      {
         // Wrapped in a list of one item because the ItemUnlockedPopup field it fills holds a list
         // of pieces.
         List<CircuitPieceItem> circuitPieceInfo = new List<CircuitPieceItem>();
         circuitPieceInfo.Add(Singleton<DataManager>.Instance.m_CircuitPieceData.GetCircuitPieceByCode(m_InputField.text));
          
         if (circuitPieceInfo[0] != null)
         {
            if (Singleton<ProgressionManager>.Instance.IsReleaseEnabled(circuitPieceInfo[0].m_Release))
            {
               if (!Singleton<ProgressionManager>.Instance.IsCircuitPieceUnlocked(circuitPieceInfo[0].m_UniqueID))
               {
                  ItemUnlockedPopup.m_CircuitPieceInfo = circuitPieceInfo;
                  bInfoFound = true;
               }
               else
               {
                  bAlreadyClaim = true;
               }
            }
         }
      }

      if(bInfoFound)
      {
         m_ValidCodeFX.gameObject.SetActive(true);

         // Returns before Close so this popup stays alive until Invoke calls OpenItemUnlockedPopup
         // by name 0.6 seconds later.
         Invoke("OpenItemUnlockedPopup", 0.6f);         
         return;
      }
      else
      {
         if (bAlreadyClaim)
         {
            BasePopup<MessagePopup>.LoadPopup(OnAlreadyRedeemLoad);
         }
         else
         {
            BasePopup<MessagePopup>.LoadPopup(OnWrongCodeLoad);
         }
      }

      Close();
   }
   #endregion

   #region Sequence
   private void OpenItemUnlockedPopup()
   {
      Singleton<WindowManager>.Instance.AddWindow(WindowID.ID.ItemUnlockedPopup);
      // Closes only after the unlocked-item popup has been added.
      Close();
   }
   
   private void OnAlreadyRedeemLoad(MessagePopup i_Popup)
   {
      i_Popup.SetInfoPopup(LocID.id_UnlockCodePopup_AlreadyClaim_Title,
                              LocID.id_UnlockCodePopup_AlreadyClaim_Message);
   }

   private void OnWrongCodeLoad(MessagePopup i_Popup)
   {
      i_Popup.SetInfoPopup(LocID.id_UnlockCodePopup_CodeError_Title,
                              LocID.id_UnlockCodePopup_CodeError_Message);
   }
   #endregion
}
