/*
 * Handles code entry for a locked item: the typed code is matched first against kart codes and
 * then against circuit piece codes. If the code belongs to an item that is not yet unlocked,
 * m_ValidCodeFX plays and, after a delay, the ItemUnlockedPopup opens with the item handed over
 * through that popup's static fields. If the item is already owned, or the code is unknown, a
 * MessagePopup opens and this popup closes. The window is opened through LoadPopup, and its
 * callback receives the new instance in Awake.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using DRAVATRO;

public class ItemLockWithCodePopup : BaseWindow
{
	public delegate void LoadedCallback(ItemLockWithCodePopup ao_Popup);
	
	[Header("Unlock Code Popup")]
	public TextMeshProUGUI m_LabelTitle;
	public TextMeshProUGUI m_LabelDescription;
	public TextMeshProUGUI m_LabelEnterCode;
	public TextMeshProUGUI m_LabelDefaultCode;
	public TMP_InputField m_InputField;
	public Transform m_3DIcon;
	public GameObject m_ValidCodeFX;
	public GameObject m_BuyFX;
	
	/// <summary>
	/// Holds the callback between LoadPopup and the new window's Awake. While it is non-null a load
	/// is pending, so LoadPopup refuses a second request and returns false until Awake clears it.
	/// </summary>
	private static LoadedCallback m_LoadedCallback = null;
	
	protected override void Awake()
	{
		base.Awake();
		
		m_IsPopup = true;
		
		m_LabelTitle.text = LocalizationManager.Instance.GetString(LocID.id_PieceLockedPopup_Title);
		m_LabelDescription.text = LocalizationManager.Instance.GetString(LocID.id_PieceLockedPopup_Code);
		m_LabelEnterCode.text = LocalizationManager.Instance.GetString(LocID.id_UnlockCodePopup_EnterCode);
		m_LabelDefaultCode.text = LocalizationManager.Instance.GetString(LocID.id_KartSelectionWindow_BtnEnterCode);		
				
		if(m_LoadedCallback != null)
		{
			m_LoadedCallback(this);
			m_LoadedCallback = null;
		}
	}
	
	public static bool LoadPopup(LoadedCallback ao_Callback)
	{
		if(m_LoadedCallback == null && WindowManager.IsDestroyed() == false)
		{
			m_LoadedCallback = ao_Callback;
			
			WindowManager.Instance.AddWindow(WindowID.ID.ItemLockWithCodePopup);
			return true;	
		}
		
		return false;
	}
	
	public void Setup(UnlockableItem i_Data)
	{
		GameObject go = i_Data.m_Prefab.Instantiate<GameObject>();
		go.GetComponent<IconInfo>().Apply(m_3DIcon);
		go.GetComponent<IconInfo>().ClearOfComponent();
	}
	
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
		bool ls_AlreadyUnlocked = false;
		bool ls_ValidCode = false;
		
		// Kart codes are checked first, and the circuit piece lookup below runs only when no kart
		// matches.
		KartItem ls_KartItem = KartManager.Instance.m_KartData.GetKartByCode(m_InputField.text);
		if(ls_KartItem != null)
		{
			if(ProgressionManager.Instance.IsKartUnlocked(ls_KartItem.m_UniqueID) == false)
			{
				ItemUnlockedPopup.m_KartInfo = ls_KartItem;
				// ls_AlreadyUnlocked is set here for an item that is not yet unlocked, and it
				// selects the effect-and-unlock path below.
				ls_AlreadyUnlocked = true;
			}
			else
			{
				ls_ValidCode = true;
			}
		}
		else
		{
			// The single piece goes in a list because ItemUnlockedPopup.m_CircuitPieceInfo takes a
			// list and unlocks every entry in it.
			List<CircuitPieceItem> ls_CircuitInfo = new List<CircuitPieceItem>();
			ls_CircuitInfo.Add(DataManager.Instance.m_CircuitPieceData.GetCircuitPieceByCode(m_InputField.text));
			if(ls_CircuitInfo[0] != null)
			{
				if(ProgressionManager.Instance.IsCircuitPieceUnlocked(ls_CircuitInfo[0].m_UniqueID) == false)
				{
					ItemUnlockedPopup.m_CircuitPieceInfo = ls_CircuitInfo;
					ls_AlreadyUnlocked = true;
				}
				else
				{
					ls_ValidCode = true;
				}
			}
		}
		
		if(ls_AlreadyUnlocked)
		{
			m_ValidCodeFX.gameObject.SetActive(true);
			// Invoke calls the method by name, so renaming OpenItemUnlockedPopup breaks this with
			// no compile error. The return keeps this popup open through the 0.6 second effect.
			Invoke("OpenItemUnlockedPopup", 0.6f);
			return;
		}
		else if(ls_ValidCode)
		{
			MessagePopup.LoadPopup(OnAlreadyRedeemLoad);
		}
		else
		{
			MessagePopup.LoadPopup(OnWrongCodeLoad);
		}
		
		Close();
	}
	
	void OpenItemUnlockedPopup()
	{
		WindowManager.Instance.AddWindow(WindowID.ID.ItemUnlockedPopup);
		Close();
	}
	
	void OnAlreadyRedeemLoad(MessagePopup i_Popup)
	{
		i_Popup.SetInfoPopup(LocID.id_UnlockCodePopup_AlreadyClaim_Title, LocID.id_UnlockCodePopup_AlreadyClaim_Message);
	}
	
	void OnWrongCodeLoad(MessagePopup i_Popup)
	{
		i_Popup.SetInfoPopup(LocID.id_UnlockCodePopup_CodeError_Title, LocID.id_UnlockCodePopup_CodeError_Message);
	}
}
