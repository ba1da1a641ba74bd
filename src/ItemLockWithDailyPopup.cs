/*
 * Tells the player that a track piece is locked behind a daily unlock, with a localized title and
 * description and a 3D preview that Setup builds from the item's prefab. Buttons open a web page
 * or close the popup. LoadPopup opens the window through the WindowManager and refuses while an
 * earlier callback is still pending. Awake passes the new instance to that callback once and then
 * clears it.
 */
using TMPro;
using UnityEngine;
using DRAVATRO;

public class ItemLockWithDailyPopup : BaseWindow
{
	public delegate void LoadedCallback(ItemLockWithDailyPopup ao_Popup);
	
	[Header("Unlock Code Popup")]
	public TextMeshProUGUI m_LabelTitle;
	public TextMeshProUGUI m_LabelDescription;
	public Transform m_3DIcon;
	
	private static LoadedCallback m_LoadedCallback = null;
	
	protected override void Awake()
	{
		base.Awake();
		
		m_IsPopup = true;
		
		m_LabelTitle.text = LocalizationManager.Instance.GetString(LocID.id_PieceLockedPopup_Title);
		m_LabelDescription.text = LocalizationManager.Instance.GetString(LocID.id_PieceLockedPopup_Daily);		
				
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
			
			WindowManager.Instance.AddWindow(WindowID.ID.ItemLockWithDailyPopup);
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
}
