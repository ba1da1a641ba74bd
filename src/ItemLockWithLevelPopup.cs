/*
 * Tells the player that a track piece unlocks at a certain level. Setup shows a 3D preview of the
 * piece along with the name of the world and the level number where it unlocks. LoadPopup stores a
 * callback, which Awake calls once with the new instance before clearing it.
 */
using TMPro;
using UnityEngine;
using DRAVATRO;

public class ItemLockWithLevelPopup : BaseWindow
{
	public delegate void LoadedCallback(ItemLockWithLevelPopup ao_Popup);
	
	[Header("Unlock Code Popup")]
	public TextMeshProUGUI m_LabelTitle;
	public TextMeshProUGUI m_LabelDescription;
	public TextMeshProUGUI m_LevelName;
	public TextMeshProUGUI m_LevelNumber;
	public Transform m_3DIcon;
	
	private static LoadedCallback m_LoadedCallback = null;
	
	protected override void Awake()
	{
		base.Awake();
		
		m_IsPopup = true;
		
		m_LabelTitle.text = LocalizationManager.Instance.GetString(LocID.id_PieceLockedPopup_Title);
		m_LabelDescription.text = LocalizationManager.Instance.GetString(LocID.id_PieceLockedPopup_Level);		
				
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
			
			WindowManager.Instance.AddWindow(WindowID.ID.ItemLockWithLevelPopup);
			return true;	
		}
		
		return false;
	}
	
	public void Setup(UnlockableItem i_Data)
	{
		GameObject go = i_Data.m_Prefab.Instantiate<GameObject>();
		go.GetComponent<IconInfo>().Apply(m_3DIcon);
		go.GetComponent<IconInfo>().ClearOfComponent();
		
		// The world index selects the entry whose localized name is shown. m_Level counts from
		// zero, so level 0 displays as 1 and level 4 displays as 5.
		LevelRewardManager.Level ls_Info = LevelRewardManager.Instance.GetPieceLevelUnlock(i_Data);
		
		m_LevelName.text = LocalizationManager.Instance.GetString(ProgressionManager.Instance.m_ProgressionData.m_WorldDatas[ls_Info.m_World].m_WorldName);
		m_LevelNumber.text = (ls_Info.m_Level+1).ToString();
	}
	
	public void OnClick_Close()
	{
		Close();
	}
}
