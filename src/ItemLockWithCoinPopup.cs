/*
 * Shows a locked track piece with its coin price and lets the player buy it. Setup must run first,
 * since it stores the item and piece type that OnClick_Buy reads; LoadPopup passes the new
 * instance to a callback from Awake for that purpose. A purchase checks the balance, deducts the
 * cost, unlocks the piece as a decor or circuit piece, plays m_BuyFX and closes after one second.
 * With too few coins, the not-enough notice and a locked sound play instead.
 */
using TMPro;
using UnityEngine;
using DRAVATRO;
using DRAVATRO.Audio;

public class ItemLockWithCoinPopup : BaseWindow
{
	public delegate void LoadedCallback(ItemLockWithCoinPopup ao_Popup);
	
	[Header("Unlock Code Popup")]
	public TextMeshProUGUI m_LabelTitle;
	public TextMeshProUGUI m_BuyText;
	public TextMeshProUGUI m_ItemCostText;
	public Transform m_3DIcon;
	public GameObject m_BuyFX;
	
	private static LoadedCallback m_LoadedCallback = null;
	private UnlockableItem m_Item;
	/// <summary>
	/// OnClick_Buy treats any value other than Decor as a circuit piece.
	/// </summary>
	private PieceType m_PieceType = PieceType.Decor;
	
	protected override void Awake()
	{
		base.Awake();
		
		m_IsPopup = true;
		
		m_LabelTitle.text = LocalizationManager.Instance.GetString(LocID.id_PieceLockedPopup_Title);
		m_BuyText.text = LocalizationManager.Instance.GetString(LocID.id_KartSelectionWindow_BtnGet);
		
		if(m_LoadedCallback != null)
		{
			m_LoadedCallback(this);
			m_LoadedCallback = null;
		}
	}
	
	void Start()
	{
		GAManager.Instance.LogScreen("Track Builder - Locked Piece");
	}
	
	public static bool LoadPopup(LoadedCallback ao_Callback)
	{
		if(m_LoadedCallback == null && WindowManager.IsDestroyed() == false)
		{
			m_LoadedCallback = ao_Callback;
			
			WindowManager.Instance.AddWindow(WindowID.ID.ItemLockWithCoinPopup);
			return true;	
		}
		
		return false;
	}
	
	public void Setup(UnlockableItem i_Data, PieceType i_PieceType)
	{
		GameObject go = i_Data.m_Prefab.Instantiate<GameObject>();
		go.GetComponent<IconInfo>().Apply(m_3DIcon);
		go.GetComponent<IconInfo>().ClearOfComponent();
		
		m_Item = i_Data;
		m_PieceType = i_PieceType;
		
		m_ItemCostText.text = i_Data.m_Cost.ToString();
	}
	
	public void OnClick_Buy()
	{
		// An equal balance is enough: with 300 coins and a cost of 300, the purchase leaves 0.
		if(ProgressionManager.Instance.Coins >= m_Item.m_Cost)
		{
			if(m_PieceType == PieceType.Decor && ProgressionManager.Instance.IsDecorPieceUnlocked(m_Item.m_UniqueID) == false)
			{
				ProgressionManager.Instance.Coins = ProgressionManager.Instance.Coins - (int)m_Item.m_Cost;
				ProgressionManager.Instance.UnlockDecorPiece(m_Item.m_UniqueID);
				m_BuyFX.SetActive(true);
				Invoke("OnClick_Close", 1.0f);
			}
			else if(m_PieceType != PieceType.Decor && ProgressionManager.Instance.IsCircuitPieceUnlocked(m_Item.m_UniqueID) == false)
			{
				ProgressionManager.Instance.Coins = ProgressionManager.Instance.Coins - (int)m_Item.m_Cost;
				ProgressionManager.Instance.UnlockCircuitPiece(m_Item.m_UniqueID);
				m_BuyFX.SetActive(true);
				Invoke("OnClick_Close", 1.0f);
			}
			// If the piece is already unlocked, neither branch above runs, so nothing is spent and
			// the popup stays open, yet this purchase event is still logged.
			GAManager.Instance.LogClickEvent("Track Builder", "Get - Purchase", "Locked Piece", (int)m_Item.m_Cost);
		}
		else
		{
			CoinsDisplay.ShowNotEnough();
			AudioManager.Instance.m_MenuAudioHandler.Play(AudioID_Global.ui_item_locked);
			GAManager.Instance.LogClickEvent("Track Builder", "Get - Intent", "Locked Piece", (int)m_Item.m_Cost);
		}
	}
	
	public void OnClick_Close()
	{
		Close();
	}
}
