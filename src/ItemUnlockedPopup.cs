/*
 * Announces newly unlocked items and performs the unlock itself. Callers set m_KartInfo or
 * m_CircuitPieceInfo before opening the window. Awake then unlocks the kart, or every listed
 * piece, in ProgressionManager, builds a preview under the matching parent and clears the static
 * field so it is not reused. OK or the back button runs m_CloseCallback, removes the audio
 * snapshot set in Awake and closes after a 0.25 second wait.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using DRAVATRO;
using DRAVATRO.Audio;

public class ItemUnlockedPopup : BasePopup<ItemUnlockedPopup>
{
	/// <summary>
	/// This field is checked before m_CircuitPieceInfo, so if both are set only the kart is handled
	/// and the piece list stays set.
	/// </summary>
	public static KartItem m_KartInfo = null;
	public static List<CircuitPieceItem> m_CircuitPieceInfo = null;
	
	[Header("Item Unlocked Popup")]
	public TextMeshProUGUI m_LabelTitle;
	public TextMeshProUGUI m_LabelDescription;
	public TextMeshProUGUI 	m_LabelItemName;
	public TextMeshProUGUI 	m_LabelOk;
	public Image m_ImageItem;
	public Transform m_ParentKartIcon;
	public Transform m_ParentPieceIcon;
	public System.Action m_CloseCallback = null;
	
	
	protected override void Awake()
	{
		base.Awake();
		
		m_IsPopup = true;
		
		m_LabelTitle.text = LocalizationManager.Instance.GetString(LocID.id_ItemUnlockedPopup_Title);
		m_LabelDescription.text = LocalizationManager.Instance.GetString(LocID.id_ItemUnlockedPopup_Message);
		m_LabelOk.text = LocalizationManager.Instance.GetString(LocID.id_ItemUnlockedPopup_BtnOk);
		
		if(m_KartInfo != null)
		{
			ProgressionManager.Instance.UnlockKart(m_KartInfo.m_UniqueID);
			
			m_LabelItemName.text = LocalizationManager.Instance.GetString(m_KartInfo.m_KartName);
			
			GameObject kartObj = m_KartInfo.InstantiateKart(false);
			kartObj.transform.SetParent(m_ParentKartIcon, false);
			kartObj.transform.SetLayerRecursive(LayerMask.NameToLayer("UI"));
			kartObj.transform.localPosition = Vector3.zero;
			m_KartInfo = null;
		}
		else if(m_CircuitPieceInfo != null)
		{	
			ThemeType ls_Theme = m_CircuitPieceInfo[0].m_PieceTheme;
			// A piece whose theme is ALL takes the UnderTheBed track material. The static
			// CircuitPiece.m_StandardMaterial set below is shared by every reader of that field.
			if(m_CircuitPieceInfo[0].m_PieceTheme == ThemeType.ALL)
			{
				ls_Theme = ThemeType.UnderTheBed;
			}
			
			CircuitPiece.m_StandardMaterial = ProgressionManager.Instance.m_ProgressionData.GetTrackMaterial(ls_Theme);
			
			m_LabelItemName.text = LocalizationManager.Instance.GetString(LocID.id_UnlockPiece_NewPiece);
			
			for(int i=0; i<m_CircuitPieceInfo.Count; ++i)
			{
				ProgressionManager.Instance.UnlockCircuitPiece(m_CircuitPieceInfo[i].m_UniqueID);
			}
				
			// Only the first piece is previewed, though every listed piece is unlocked. The
			// CircuitPiece and related components are then removed from the preview copy, with
			// PerilPiece removed only when present.
			GameObject go = m_CircuitPieceInfo[0].m_Prefab.Instantiate<GameObject>();
			go.GetComponent<IconInfo>().Apply(m_ParentPieceIcon);
			DestroyImmediate(go.GetComponent<CircuitPiece>());
			DestroyImmediate(go.GetComponent<CircuitPieceConstruct>());
			DestroyImmediate(go.GetComponent<FingerInput>());
			DestroyImmediate(go.GetComponent<Rigidbody>());
			DestroyImmediate(go.GetComponent<CircuitPieceCameraData>());
			
			PerilPiece ls_Peril = go.GetComponent<PerilPiece>();
			if(ls_Peril != null)
			{
				DestroyImmediate(ls_Peril);
			}
				
			m_CircuitPieceInfo = null;
		}
		
		AudioManager.Instance.SetSnapshot(AudioManager.Instance.m_ResultPauseScreen, 0.0f);
	}
	
	public void OnClick_Ok()
	{
		if(m_CloseCallback != null)
			m_CloseCallback();
		
		// Clearing the callback means a second OK during the 0.25 second wait does not run it
		// again.
		m_CloseCallback = null;
		AudioManager.Instance.RemoveSnapshot();
		StartCoroutine(WaitALittle());
	}
	
	IEnumerator WaitALittle()
	{
		yield return new WaitForSeconds(0.25f);
		Close();
	}
	
	public override bool OnBackButton ()
	{
		OnClick_Ok();
		return(true);
	}
}
