/*
 * One piece icon in the circuit editor's palette, for either a decor piece or a circuit piece.
 * Data must be set first; Init then spawns the prefab's icon under the panel and reads the lock
 * state from ProgressionManager for the given type, and UpdateLock reads it again later. Dragging
 * an unlocked icon off the UI spawns a real PieceConstruct, stores it in PieceConstruct's static
 * m_MouseDownPiece and m_PieceConstructActive, and hides the section buttons. Later drag events go
 * to that piece until DragEnd hands it off. Clicking a locked icon opens the popup that matches
 * the item's unlock state.
 */
using DRAVATRO;
using DRAVATRO.Audio;
using UnityEngine;
using UnityEngine.EventSystems;

public class PiecePanel : MonoBehaviour 
{
    [Header("Circuit Piece Panel")]
    public GameObject   m_LockIcon;

    /// <summary>
    /// Init, CreateObject and the popups all read this item's prefab and unique ID.
    /// </summary>
    private UnlockableItem       m_Data;

    public UnlockableItem Data
    {
        get { return m_Data; }
        set { m_Data = value; }
    }

    /// <summary>
    /// The piece spawned by the current drag; null between drags.
    /// </summary>
    private PieceConstruct  m_LoadedPiece                   = null;
    /// <summary>
    /// Stays NONE until Init runs; only Decor is tested explicitly, so any other value is checked
    /// as a circuit piece.
    /// </summary>
    private PieceType       m_PieceType                     = PieceType.NONE;

    private bool            m_Lock;

    void Start()
    {
        Camera camera = WindowManager.Instance.UICamera;
    }

    /// <summary>
    /// Needs Data to be set already; any type other than PieceType.Decor is checked as a circuit
    /// piece.
    /// </summary>
    public void Init(PieceType i_Type)
    {
        var go = m_Data.m_Prefab.Instantiate<GameObject>();

        go.GetComponent<IconInfo>().Apply(this.transform);
        go.GetComponent<IconInfo>().ClearOfComponent();

        if(i_Type == PieceType.Decor)
        {
            m_Lock = !ProgressionManager.Instance.IsDecorPieceUnlocked(m_Data.m_UniqueID);
        }
        else
        {
            m_Lock = !ProgressionManager.Instance.IsCircuitPieceUnlocked(m_Data.m_UniqueID);
        }

        m_LockIcon.SetActive(m_Lock);

        m_PieceType = i_Type;
    }

    public void UpdateLock()
    {
        if(m_PieceType == PieceType.Decor)
        {
            m_Lock = !ProgressionManager.Instance.IsDecorPieceUnlocked(m_Data.m_UniqueID);
        }
        else
        {
            m_Lock = !ProgressionManager.Instance.IsCircuitPieceUnlocked(m_Data.m_UniqueID);
        }

        m_LockIcon.SetActive(m_Lock);
    }

    /// <summary>
    /// Names the instance after the item's unique ID and keeps its PieceConstruct for the drag.
    /// </summary>
    public void CreateObject()
    {
        GameObject go = m_Data.m_Prefab.Instantiate<GameObject>();

        go.name = m_Data.m_UniqueID;
        m_LoadedPiece = go.GetComponent<PieceConstruct>();
    }

    public void DragStart(PointerEventData i_Data)
    {

    }

    /// <summary>
    /// Called repeatedly during a drag: early calls do nothing until the spawn conditions hold,
    /// then one piece is spawned and every later call moves it.
    /// </summary>
    public void Drag(PointerEventData i_Data)
    {
        // Check this piece is not locked
        if(m_Lock)
        {
            return;
        }
        
        // Check if we are dropping a valid piece
        if(m_LoadedPiece == null)
        {
            // Layer 5 is Unity's built-in UI layer; the piece spawns only once the pointer is over
            // an object outside the UI and no other piece is held.
            if(i_Data.pointerCurrentRaycast.gameObject != null && i_Data.pointerCurrentRaycast.gameObject.layer != 5 && PieceConstruct.m_MouseDownPiece == null)
            {
                CreateObject();

                // Takes the shared drag slot, so no other panel spawns a piece while this one is
                // held.
                PieceConstruct.m_MouseDownPiece = m_LoadedPiece;
                // Any previously active piece is deactivated before the new one becomes the active
                // piece.
                if(PieceConstruct.m_PieceConstructActive != null)
                {
                    PieceConstruct.m_PieceConstructActive.SetPieceActive(false);
                }
                CircuitPieceDisplay.Instance.ActivateSectionButton(false);

                PieceConstruct.m_PieceConstructActive = m_LoadedPiece;

                // Adds the new piece's shadow floor to the grid, passing a list with one item.
                GridController.Instance.AddShadowFloor(new System.Collections.Generic.List<BasePiece>() { m_LoadedPiece.m_Piece });

                m_LoadedPiece.m_Drag = true;
                m_LoadedPiece.StartMoving(false);

                AudioManager.Instance.m_CustomAudioHandler.Play(AudioID_Global.ui_leveleditor_piece_snaptofinger);
            }
        }
        
        // Still null when the spawn conditions failed, for example while the pointer is over the
        // UI.
        if(m_LoadedPiece == null)
        {
            return;
        }

        // Set Drag End
        m_LoadedPiece.Drag(i_Data);
    }

    /// <summary>
    /// Finishes only a drag that this panel started; if m_MouseDownPiece holds another piece,
    /// nothing changes.
    /// </summary>
    public void DragEnd(PointerEventData i_Data)
    {
        // Check this piece is not locked
        if(m_Lock || m_LoadedPiece == null)
        {
            return;
        }

        // Check if this piece is currently dragged, if it isn't, we have nothing to do
        if(PieceConstruct.m_MouseDownPiece == m_LoadedPiece)
        {
            // Set Drag End
            m_LoadedPiece.DragEnd(i_Data);
            // Cleared so that the next drag spawns a fresh piece.
            m_LoadedPiece = null;
            CircuitPieceDisplay.Instance.ActivateSectionButton(true);

            PieceConstruct.m_MouseDownPiece = null;
        }
    }

    public void OnClick_Panel()
    {
        // Clicks on an unlocked icon do nothing here; dragging handles those.
        if(m_Lock == true)
        {
            // Ignored while any piece is being dragged.
            if(PieceConstruct.m_MouseDownPiece == null)
            {
                AudioManager.Instance.m_MenuAudioHandler.Play(AudioID_Global.ui_item_locked);

                // Unlock states not listed here open no popup.
                switch(m_Data.m_UnlockState)
                {
                    case UnlockState.ByCode:
                    {
                        ItemLockWithCoinPopup.LoadPopup(OnItemLockByCoinsPopupLoad);
                    }
                    break;

                    case UnlockState.ByDaily:
                    {
                        ItemLockWithDailyPopup.LoadPopup(OnItemLockByDailyPopupLoad);
                    }
                    break;

                    case UnlockState.ByCoins:
                    {  
                        ItemLockWithCoinPopup.LoadPopup(OnItemLockByCoinsPopupLoad);
                    }
                    break;

                    case UnlockState.ByLevel:
                    {
                        ItemLockWithLevelPopup.LoadPopup(OnItemLockByLevelPopupLoad);
                    }
                    break;
                }
            }
        }
    }

    public void OnItemLockByCodePopupLoad(ItemLockWithCodePopup i_Popup)
    {
        i_Popup.Setup(m_Data);
    }

    public void OnItemLockByDailyPopupLoad(ItemLockWithDailyPopup i_Popup)
    {
        i_Popup.Setup(m_Data);
    }

    /// <summary>
    /// Unlike the other setups, the coin popup also receives the piece type.
    /// </summary>
    public void OnItemLockByCoinsPopupLoad(ItemLockWithCoinPopup i_Popup)
    {
        i_Popup.Setup(m_Data, m_PieceType);
    }

    public void OnItemLockByLevelPopupLoad(ItemLockWithLevelPopup i_Popup)
    {
        i_Popup.Setup(m_Data);
    }
}
