/*
 * Lets the player pick up, drag, rotate and drop pieces on a grid editor, and defines the save
 * records for pieces, power-ups and grid cells. FingerInput events reach Down, Drag and Up. A
 * quick tap selects a piece through Press, and a still hold of m_TimeToSelectAll seconds gathers
 * every piece CircuitManager lists. Dragging moves the active piece, or the whole gathered group,
 * cell by cell, while dragging from any other piece pans the editor camera. The static
 * m_MouseDownPiece and m_PieceConstructActive are shared by all instances. Each move lifts the
 * piece with RemovePieceAtTile, sets its cell, then re-places it with PlacePieceAtTile, which
 * marks the cells used or invalid.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using DRAVATRO;

/// <summary>
/// Base for per-piece editor behaviour; subclasses can override HighlightPiece, SetPieceActive,
/// CheckElevation, PlacePieceAtTile, RemovePieceAtTile, CheckIfValidNow and FinishMoving.
/// </summary>
public abstract class PieceConstruct : MonoBehaviour
{
    /// <summary>
    /// A pointer-up less than 0.2 seconds after the pointer-down counts as a tap, which calls
    /// Press.
    /// </summary>
    public const float m_TimeToBeAPress = 0.2f;
    /// <summary>
    /// Delay after Down before PressHold runs; it selects all pieces only if the pointer was
    /// neither tapped nor dragged in the meantime.
    /// </summary>
    public const float m_TimeToSelectAll = 1.3f;
    /// <summary>
    /// The pointer must move at least this far in world units from m_PressAnchor before a drag
    /// starts; smaller moves keep it a tap or hold.
    /// </summary>
    public const float m_DistanceStartDrag = 5.0f;

    /// <summary>
    /// Layer given to a piece while it is being moved; FinishMoving sets it back to layer 13.
    /// </summary>
    public static int m_LayerCircuitSelected = 12;

    private FingerInput m_FingerInput;

    /// <summary>
    /// Shared by every instance: the piece last selected by Press or PressHold. Only this piece
    /// moves when dragged, and drags from other pieces pan the camera.
    /// </summary>
    public static PieceConstruct m_PieceConstructActive;
    /// <summary>
    /// Piece that got the current pointer-down. Down ignores new presses while it is set, so only
    /// the first piece hit reacts. Up clears it.
    /// </summary>
    public static PieceConstruct m_MouseDownPiece;

    public BasePiece m_Piece;

    /// <summary>
    /// Footprint cells relative to the piece; GridController turns them into grid cells from the
    /// piece's cell, rotation and origin offset.
    /// </summary>
    public List<Cell> m_BlockingCell = new List<Cell>();

    /// <summary>
    /// Cell the drag last placed the piece on. Drag re-places the piece only when x or z differ
    /// from it.
    /// </summary>
    private Cell m_CurrentCell;

    public int m_MinY;

    public int m_MaxY = 2;

    /// <summary>
    /// Piece position minus the pointer's world hit point, taken at drag start, so the piece keeps
    /// its grab point instead of snapping its origin under the pointer.
    /// </summary>
    private Vector3 m_DragOffset = Vector3.zero;

    /// <summary>
    /// True after the last placement passed IsPlaceAvailable; RemovePieceAtTile reads it to clear
    /// either the used marks or the invalid marks.
    /// </summary>
    [HideInInspector]
    public bool m_Placed = false;

    /// <summary>
    /// When false, Press, DragStart, Drag and DragEnd do nothing for this piece.
    /// </summary>
    [HideInInspector]
    public bool m_CanDrag = true;

    /// <summary>
    /// Shared raycaster that turns pointer positions into world points; found lazily when first
    /// needed.
    /// </summary>
    public static PhysicsRaycaster m_PhysicsRaycaster;
    private List<RaycastResult> m_RaycastResults = new List<RaycastResult>();

    /// <summary>
    /// If the mouse down on this
    /// </summary>
    private bool m_PressStartMove = false;
    /// <summary>
    /// If drag, stop any thing till next click
    /// </summary>
    [HideInInspector]
    public bool m_Drag = false;

    /// <summary>
    /// World point under the pointer at Down; drag distance is measured from here.
    /// </summary>
    private Vector3 m_PressAnchor = Vector3.zero;

    /// <summary>
    /// Time when first click to now
    /// </summary>
    private float m_DownTime = 0.0f;

    /// <summary>
    /// Pieces gathered by PressHold. While non-empty, drag and release act on every member instead
    /// of this piece alone; it is replaced with an empty list after a group drop.
    /// </summary>
    private List<BasePiece> m_SelectedPiece = new List<BasePiece>();

    /// <summary>
    /// Grid cells occupied after a valid placement; empty while the piece is lifted or invalid.
    /// </summary>
    private List<Cell> m_CellUsed = new List<Cell>();

    protected PieceConstruct() { }

    public int SelectedPieceCount
    {
        get { return m_SelectedPiece.Count; }
    }
    public List<Cell> CellUsed
    {
        get { return m_CellUsed; }
    }

    /// <summary>
    /// Uses the BasePiece on the same object when none is assigned, then links it back here so
    /// group operations can reach each piece's construct.
    /// </summary>
    public virtual void Awake()
    {
        if (m_Piece == null)
            m_Piece = GetComponent<BasePiece>();

        m_Piece.m_PieceConstruct = this;
    }

    public virtual void Start()
    {
        // Outside the editor, custom circuit and game-start states, removes this component and
        // FingerInput so the piece takes no input.
        if (Gameflow.Instance.CurrentState != Gameflow.GameState.CircuitEditor && Gameflow.Instance.CurrentState != Gameflow.GameState.CustomCircuit && Gameflow.Instance.CurrentState != Gameflow.GameState.GameStart)
        {
            Destroy(this);
            Destroy(GetComponent<FingerInput>());
            return;
        }

        if (m_PhysicsRaycaster == null)
            m_PhysicsRaycaster = FindObjectOfType<PhysicsRaycaster>();

        // Input is hooked up only after an open loading window closes; with no loading window it
        // is hooked up at once.
        if (WindowManager.Instance.GetWindow(WindowID.ID.LoadingWindow) != null)
            LoadingWindow.m_CloseCallback += LoadingWindowClosed;
        else
            LoadingWindowClosed();
    }

    /// <summary>
    /// Detaches from FingerInput and the loading window so that a destroyed piece gets no more
    /// events.
    /// </summary>
    private void OnDestroy()
    {
        LoadingWindow.m_CloseCallback -= LoadingWindowClosed;
        if (m_FingerInput != null)
        {
            m_FingerInput.Drag_Evt -= Drag;
            m_FingerInput.Up_Evt -= Up;
            m_FingerInput.Down_Evt -= Down;
        }
    }

    /// <summary>
    /// Subscribes Down, Up and Drag, then leaves the close callback so a later close does not
    /// subscribe the handlers a second time.
    /// </summary>
    public void LoadingWindowClosed()
    {
        m_FingerInput = GetComponent<FingerInput>();

        if (m_FingerInput != null)
        {
            m_FingerInput.Down_Evt += Down;
            m_FingerInput.Up_Evt += Up;
            m_FingerInput.Drag_Evt += Drag;
        }

        LoadingWindow.m_CloseCallback -= LoadingWindowClosed;
    }

    public virtual void HighlightPiece(bool i_Active) { }

    public virtual void SetPieceActive(bool i_Active) { }

    /// <summary>
    /// Makes this the active piece: highlight and HUD are shown, and the previous active piece is
    /// deactivated before the switch. Setting m_PressStartMove stops any pending PressHold from
    /// selecting all.
    /// </summary>
    public void Press(PointerEventData i_Data)
    {
        if (!m_CanDrag)
            return;

        m_PressStartMove = true;
        CancelInvoke("PressHold");

        List<BasePiece> pieceCurrent = new List<BasePiece>();
        pieceCurrent.Add(m_Piece);
        GridController.Instance.ShowHighlight(pieceCurrent);

        CircuitPieceHud.Instance.ShowHud(this);

        if (m_PieceConstructActive != null)
            m_PieceConstructActive.SetPieceActive(false);
        m_PieceConstructActive = this;

        SetPieceActive(true);
    }

    /// <summary>
    /// Records the anchor point and time, then reschedules PressHold. The section button stays off
    /// until Up.
    /// </summary>
    public void Down(PointerEventData i_Data)
    {
        if (m_MouseDownPiece != null)
            return;

        m_PressAnchor = GetInputPost(i_Data);

        m_PressStartMove = false;
        m_Drag = false;
        m_DownTime = Time.timeSinceLevelLoad;
        CancelInvoke("PressHold");
        Invoke("PressHold", m_TimeToSelectAll);
        m_MouseDownPiece = this;

        CircuitPieceDisplay.Instance.ActivateSectionButton(false);
    }

    /// <summary>
    /// Two paths. The active piece reselects on a tap, ends its drag, or drops a held group that
    /// was never dragged. Any other piece that got Down selects itself on a tap or ends a camera
    /// pan. Example: released 0.15 s after Down without a drag, isPress is true and Press runs.
    /// </summary>
    public void Up(PointerEventData i_Data)
    {
        if (m_PieceConstructActive == this)
        {
            bool isPress = Time.timeSinceLevelLoad - m_DownTime < m_TimeToBeAPress;
            if (isPress)
                Press(i_Data);

            if (m_Drag)
                DragEnd(i_Data);
            else if (m_SelectedPiece.Count > 0 && !m_Drag && !isPress)
            {
                // Group selected by a hold and released without dragging: every member is dropped
                // where it is and floor shadows are rebuilt for the group.
                GridController.Instance.HideHighlight();

                for (int i = 0; i < m_SelectedPiece.Count; ++i)
                {
                    m_SelectedPiece[i].m_PieceConstruct.DragEndMultiple(i_Data);
                }

                GridController.Instance.AddShadowFloor(m_SelectedPiece);

                m_SelectedPiece = new List<BasePiece>();
            }

            m_Drag = false;
            CancelInvoke("PressHold");
            // Clearing it lets the next Down on any piece go through.
            m_MouseDownPiece = null;

            CircuitPieceDisplay.Instance.ActivateSectionButton(true);
        }
        else if (m_MouseDownPiece == this)
        {
            if (m_Drag == false)
            {
                bool isPress = Time.timeSinceLevelLoad - m_DownTime < m_TimeToBeAPress;
                if (isPress)
                    Press(i_Data);
            }
            else
            {
                m_Drag = false;
                CircuitEditorCamera.Instance.DragEnd(i_Data);
            }
            m_MouseDownPiece = null;

            CircuitPieceDisplay.Instance.ActivateSectionButton(true);
        }
    }

    /// <summary>
    /// Runs via Invoke after the hold delay and acts only if this piece still holds the
    /// pointer-down and no tap or drag has started. It fills m_SelectedPiece with the circuit,
    /// decor, invalid circuit and invalid decor pieces, so the next drag moves all of them, and
    /// removes every floor shadow while the group is held.
    /// </summary>
    public void PressHold()
    {
        if (m_MouseDownPiece == this && m_PressStartMove == false)
        {
            m_PieceConstructActive = this;
            CircuitPieceHud.Instance.HideHud(true, false);

            m_SelectedPiece = new List<BasePiece>();
            for (int i = 0; i < CircuitManager.Instance.CircuitPieces.Count; ++i)
            {
                m_SelectedPiece.Add(CircuitManager.Instance.CircuitPieces[i]);
            }

            for (int i = 0; i < CircuitManager.Instance.DecorsPieces.Count; ++i)
            {
                m_SelectedPiece.Add(CircuitManager.Instance.DecorsPieces[i]);
            }

            for (int i = 0; i < CircuitManager.Instance.InvalidCircuitPieces.Count; ++i)
            {
                m_SelectedPiece.Add(CircuitManager.Instance.InvalidCircuitPieces[i]);
            }

            for (int i = 0; i < CircuitManager.Instance.InvalidDecorPieces.Count; ++i)
            {
                m_SelectedPiece.Add(CircuitManager.Instance.InvalidDecorPieces[i]);
            }

            GridController.Instance.ShowHighlight(m_SelectedPiece);
            GridController.Instance.ShowBoundingBoxHighlight(null);

            GridController.Instance.RemoveAllShadowFloor();
        }
    }

    /// <summary>
    /// Takes the current raycast's world point when it came from the physics raycaster. Otherwise
    /// it raycasts again through that raycaster and uses the first result, so a pointer over other
    /// raycast modules still yields a world position.
    /// </summary>
    private Vector3 GetInputPost(PointerEventData i_Data)
    {
        Vector3 pos;
        if (i_Data.pointerCurrentRaycast.module == m_PhysicsRaycaster)
        {
            pos = i_Data.pointerCurrentRaycast.worldPosition;
        }
        else
        {
            if (m_PhysicsRaycaster == null)
                m_PhysicsRaycaster = FindObjectOfType<PhysicsRaycaster>();
            m_RaycastResults.Clear();
            m_PhysicsRaycaster.Raycast(i_Data, m_RaycastResults);
            pos = m_RaycastResults[0].worldPosition;
        }
        return pos;
    }

    /// <summary>
    /// Acts only for the active piece, and only once the pointer is at least m_DistanceStartDrag
    /// from the anchor. A group gets a per-member start. A single piece cancels PressHold, stores
    /// its grab offset and starts moving.
    /// </summary>
    public void DragStart(PointerEventData i_Data)
    {
        if (m_PieceConstructActive == this)
        {
            if (!m_CanDrag)
                return;

            Vector3 postInpput = GetInputPost(i_Data);
            float dist = Vector3.Distance(m_PressAnchor, postInpput);
            if (dist < m_DistanceStartDrag)
                return;

            m_Drag = true;

            if (m_SelectedPiece.Count > 0)
            {
                for (int i = 0; i < m_SelectedPiece.Count; ++i)
                {
                    m_SelectedPiece[i].m_PieceConstruct.DragStartMultiple(i_Data);
                }

                return;
            }
            else
            {
                if (m_PhysicsRaycaster == null)
                    m_PhysicsRaycaster = FindObjectOfType<PhysicsRaycaster>();
                Vector3 pos = GetInputPost(i_Data);
                m_PressStartMove = true;
                CancelInvoke("PressHold");

                // Example: piece at (100,0,40) and hit at (90,0,30) give offset (10,0,10). For
                // origin-offsetted pieces half a tile is then taken off x and z.
                m_DragOffset = transform.position - pos;
                if (m_Piece.m_OriginOffsetted)
                {
                    m_DragOffset.x -= GridController.m_TileSize / 2;
                    m_DragOffset.z -= GridController.m_TileSize / 2;
                }
                CircuitPieceHud.Instance.ShowHud(this);
                StartMoving();
            }
        }
    }

    /// <summary>
    /// Called for each drag event. For the active piece, events go to DragStart until the threshold
    /// is passed, and later events move the single piece or each group member. For another piece
    /// that got Down, passing the threshold cancels PressHold and starts a camera drag instead.
    /// </summary>
    public void Drag(PointerEventData i_Data)
    {
        if (m_PieceConstructActive == this)
        {
            if (!m_CanDrag)
                return;
            if (!m_Drag)
            {
                DragStart(i_Data);
                return;
            }

            if (m_SelectedPiece.Count > 0)
            {
                for (int i = 0; i < m_SelectedPiece.Count; ++i)
                {
                    m_SelectedPiece[i].m_PieceConstruct.DragMultiple(i_Data);
                }
                GridController.Instance.ShowHighlight(m_SelectedPiece);
            }
            else
            {
                Vector3 post = GetInputPost(i_Data);
                // Pointer point plus grab offset gives the target cell, which is then clamped so
                // the footprint stays on the grid.
                Cell currentCell = GridController.Instance.WorldPosToCell(GetPositionOffset(post));

                currentCell = ClampPiece(currentCell);

                // Re-places only on an x or z change, so moves within one cell skip the
                // remove-and-place cycle.
                if (m_CurrentCell.x != currentCell.x || m_CurrentCell.z != currentCell.z)
                {
                    m_CurrentCell = currentCell;
                    Moving(currentCell);

                    List<BasePiece> pieceCurrent = new List<BasePiece>();
                    pieceCurrent.Add(m_Piece);
                    GridController.Instance.ShowHighlight(pieceCurrent);
                }
            }
        }
        else if (m_MouseDownPiece == this)
        {
            if (m_Drag)
                return;

            Vector3 postInpput = GetInputPost(i_Data);
            float dist = Vector3.Distance(m_PressAnchor, postInpput);
            if (dist < m_DistanceStartDrag)
                return;

            m_Drag = true;
            CancelInvoke("PressHold");
            CircuitEditorCamera.Instance.DragStart(i_Data);
        }
    }

    /// <summary>
    /// Drops the whole group and rebuilds its shadows, or finishes the single move. It then clears
    /// the group.
    /// </summary>
    public void DragEnd(PointerEventData i_Data)
    {
        if (!m_CanDrag)
            return;

        m_Drag = false;
        if (m_SelectedPiece.Count > 0)
        {
            GridController.Instance.HideHighlight();

            for (int i = 0; i < m_SelectedPiece.Count; ++i)
            {
                m_SelectedPiece[i].m_PieceConstruct.DragEndMultiple(i_Data);
            }

            GridController.Instance.AddShadowFloor(m_SelectedPiece);

            m_SelectedPiece = new List<BasePiece>();
        }
        else
        {
            FinishMoving();
        }
    }

    /// <summary>
    /// Same as the single drag start but without HUD or highlight. Each member computes its own
    /// offset from the same pointer point, so the group keeps its shape while moving.
    /// </summary>
    public void DragStartMultiple(PointerEventData i_Data)
    {
        if (m_PhysicsRaycaster == null)
            m_PhysicsRaycaster = FindObjectOfType<PhysicsRaycaster>();
        Vector3 pos = GetInputPost(i_Data);

        m_DragOffset = transform.position - pos;
        if (m_Piece.m_OriginOffsetted)
        {
            m_DragOffset.x -= GridController.m_TileSize / 2;
            m_DragOffset.z -= GridController.m_TileSize / 2;
        }
        StartMoving(true);
    }

    public void DragMultiple(PointerEventData i_Data)
    {
        Vector3 post = GetInputPost(i_Data);

        Cell currentCell = GridController.Instance.WorldPosToCell(GetPositionOffset(post));
        currentCell = ClampPiece(currentCell);

        if (m_CurrentCell.x != currentCell.x || m_CurrentCell.z != currentCell.z)
        {
            // Keeps the previous y, because group moves skip CheckElevation.
            currentCell.y = m_CurrentCell.y;
            m_CurrentCell = currentCell;
            Moving(currentCell, true);
        }
    }

    public void DragEndMultiple(PointerEventData i_Data)
    {
        FinishMoving(true);
    }

    /// <summary>
    /// Moves the piece, then checks that its footprint cells are free. On success it marks them
    /// used and records them in m_CellUsed. Otherwise it marks them invalid. Single moves also add
    /// the floor shadow here; group callers add shadows for all members together.
    /// </summary>
    public virtual void PlacePieceAtTile(Cell i_cell, bool i_Multiple = false)
    {
        SetPosition(i_cell);

        if (GridController.Instance.IsPlaceAvailable(m_BlockingCell, m_Piece))
        {
            m_Placed = true;
            GridController.Instance.SetPlaceUse(true, m_BlockingCell, m_Piece);
            m_CellUsed = GridController.Instance.GetCellList(m_Piece.m_Data.m_Cell, m_BlockingCell, m_Piece.m_Data.m_Rotation, m_Piece.m_OriginOffsetted);
        }
        else
        {
            m_Placed = false;
            GridController.Instance.SetPlaceInvalid(true, m_BlockingCell, m_Piece);
            m_CellUsed.Clear();
        }

        if (!i_Multiple)
        {
            List<BasePiece> piece = new List<BasePiece>();
            piece.Add(m_Piece);
            GridController.Instance.AddShadowFloor(piece);
        }
    }

    /// <summary>
    /// Undoes whichever mark PlacePieceAtTile set, chosen by m_Placed. It must run while the
    /// piece's cell is unchanged so the same cells are cleared.
    /// </summary>
    public virtual void RemovePieceAtTile(bool i_Multiple = false)
    {
        if (m_Placed == true)
        {
            m_Placed = false;
            GridController.Instance.SetPlaceUse(false, m_BlockingCell, m_Piece);
        }
        else
        {
            GridController.Instance.SetPlaceInvalid(false, m_BlockingCell, m_Piece);
        }

        if (!i_Multiple)
        {
            List<BasePiece> piece = new List<BasePiece>();
            piece.Add(m_Piece);
            GridController.Instance.RemoveShadowFloor(piece);
        }

        m_CellUsed.Clear();
    }

    /// <summary>
    /// Re-tests the current spot without moving. If it is free, the cells switch from invalid to
    /// used, m_CellUsed is filled and true is returned. Otherwise the cells stay marked invalid and
    /// false is returned.
    /// </summary>
    public virtual bool CheckIfValidNow()
    {
        if (GridController.Instance.IsPlaceAvailable(m_BlockingCell, m_Piece))
        {
            m_Placed = true;
            GridController.Instance.SetPlaceUse(true, m_BlockingCell, m_Piece);
            GridController.Instance.SetPlaceInvalid(false, m_BlockingCell, m_Piece);

            m_CellUsed = GridController.Instance.GetCellList(m_Piece.m_Data.m_Cell, m_BlockingCell, m_Piece.m_Data.m_Rotation, m_Piece.m_OriginOffsetted);
            return true;
        }
        else
        {
            GridController.Instance.SetPlaceInvalid(false, m_BlockingCell, m_Piece);
            GridController.Instance.SetPlaceInvalid(true, m_BlockingCell, m_Piece);
            m_CellUsed.Clear();
            return false;
        }
    }

    /// <summary>
    /// Stores the start cell so the first Drag compares against it, and moves the piece onto the
    /// selected layer.
    /// </summary>
    public void StartMoving(bool i_Multiple = false)
    {
        m_CurrentCell = m_Piece.m_Data.m_Cell;

        m_Piece.SetLayer(m_LayerCircuitSelected);

        if (!i_Multiple)
        {
            CircuitPieceHud.Instance.HideHud(false, true);
            List<BasePiece> pieceCurrent = new List<BasePiece>();
            pieceCurrent.Add(m_Piece);
            GridController.Instance.ShowHighlight(pieceCurrent);
        }
    }

    /// <summary>
    /// Order matters: remove at the old cell, set the new cell, adjust elevation for a single
    /// piece, then place. Single moves then let CircuitManager recheck invalid pieces.
    /// </summary>
    public void Moving(Cell i_Cell, bool i_Multiple = false)
    {
        RemovePieceAtTile(i_Multiple);

        SetPosition(i_Cell);

        if (!i_Multiple)
            CheckElevation();

        PlacePieceAtTile(m_Piece.m_Data.m_Cell, i_Multiple);

        if (!i_Multiple)
            CircuitManager.Instance.CheckInvalidHavePlace();
    }

    /// <summary>
    /// Resets m_CurrentCell and restores layer 13. The drop sound plays only for a valid drop, plus
    /// a connect sound when a circuit piece ends up connected. A single drop also animates the
    /// highlight and shows the HUD.
    /// </summary>
    public virtual void FinishMoving(bool i_Multiple = false)
    {
        m_CurrentCell = new Cell();

        m_Piece.SetLayer(13);

        if (m_Placed == true)
        {
            DRAVATRO.Audio.AudioManager.Instance.m_CustomAudioHandler.Play(DRAVATRO.Audio.AudioID_Global.ui_leveleditor_piece_drop_valid, null);
            if (this as CircuitPieceConstruct && CircuitManager.Instance.IsPieceConnected(m_Piece))
                DRAVATRO.Audio.AudioManager.Instance.m_CustomAudioHandler.Play(DRAVATRO.Audio.AudioID_Global.ui_leveleditor_piece_connects, null);
        }

        if (!i_Multiple)
        {
            if (m_Placed == true)
                GridController.Instance.AnimateHighLingTile();

            CircuitPieceHud.Instance.ShowHud(this);
        }
    }

    public void Deselect()
    {
        m_SelectedPiece = new List<BasePiece>();
    }

    public Vector3 GetPositionOffset(Vector3 i_Position)
    {
        return i_Position + m_DragOffset;
    }

    /// <summary>
    /// Turns the piece 90 degrees, wrapping at 360: a rotation of 270 becomes 360 and then 0.
    /// </summary>
    public void Rotate()
    {
        RemovePieceAtTile();

        m_Piece.m_Data.m_Rotation += 90;

        if (m_Piece.m_Data.m_Rotation >= 360)
            m_Piece.m_Data.m_Rotation = 0;

        SetRotation();
        CheckElevation();
        PlacePieceAtTile(m_Piece.m_Data.m_Cell);
        CircuitManager.Instance.CheckInvalidHavePlace();

        // The rotated footprint can stick out of the grid, so the cell is clamped and the piece is
        // moved when the clamp changed it.
        Cell pieceClampCell = ClampPiece(m_Piece.m_Data.m_Cell);

        if (pieceClampCell != m_Piece.m_Data.m_Cell)
            Moving(pieceClampCell);

        if (this as CircuitPieceConstruct && CircuitManager.Instance.IsPieceConnected(m_Piece))
            DRAVATRO.Audio.AudioManager.Instance.m_CustomAudioHandler.Play(DRAVATRO.Audio.AudioID_Global.ui_leveleditor_piece_connects, null);

        List<BasePiece> pieceCurrent = new List<BasePiece>();
        pieceCurrent.Add(m_Piece);
        GridController.Instance.ShowHighlight(pieceCurrent);
    }

    public void SetRotation()
    {
        m_Piece.m_Transform.localEulerAngles = new Vector3(0, m_Piece.m_Data.m_Rotation, 0);
    }

    /// <summary>
    /// Writes the cell into the piece data and moves the transform to the piece's OffsetPosition
    /// for that cell.
    /// </summary>
    public void SetPosition(Cell i_Cell)
    {
        m_Piece.m_Data.m_Cell = i_Cell;
        var position = m_Piece.OffsetPosition(i_Cell);
        transform.position = position;
    }

    /// <summary>
    /// Builds the footprint at the given cell and computes the shift that brings it inside
    /// 0..m_GridX-1 and 0..m_GridZ-1. Example: if m_GridX were 10 and the footprint spanned x 8 to
    /// 11, clampAdjustX becomes 11-10+1 = 2, so the cell moves 2 left and the footprint ends at 9.
    /// A footprint starting at x -2 gives -2 and moves 2 right.
    /// </summary>
    private Cell ClampPiece(Cell i_Cell)
    {
        Cell clampCell = i_Cell;

        List<Cell> allCell = GridController.Instance.GetCellList(clampCell, m_BlockingCell, m_Piece.m_Data.m_Rotation, m_Piece.m_OriginOffsetted);

        int clampAdjustX = 0;
        int clampAdjustZ = 0;
        for (int i = 0; i < allCell.Count; ++i)
        {
            if (allCell[i].x < clampAdjustX)
                clampAdjustX = allCell[i].x;
            if (allCell[i].z < clampAdjustZ)
                clampAdjustZ = allCell[i].z;
            if (allCell[i].x > GridController.m_GridX - 1 + clampAdjustX)
                clampAdjustX = allCell[i].x - GridController.m_GridX + 1;
            if (allCell[i].z > GridController.m_GridZ - 1 + clampAdjustZ)
                clampAdjustZ = allCell[i].z - GridController.m_GridZ + 1;
        }

        clampCell.x -= clampAdjustX;
        clampCell.z -= clampAdjustZ;

        return clampCell;
    }

    public virtual void CheckElevation()
    {
    }

    /// <summary>
    /// Draws one wire cube per footprint cell, with the cell coordinates and cube size scaled by
    /// 20, around the piece in the scene view.
    /// </summary>
    void OnDrawGizmosSelected()
    {
        foreach (Cell cell in m_BlockingCell)
        {
            Gizmos.DrawWireCube((cell.WorldPos * 20) + transform.position, Vector3.one * 20);
        }
    }
}

/// <summary>
/// Save record for one placed piece. ReadBinary reads name, cell and rotation in the same order
/// WriteBinary writes them, so existing save data depends on that order.
/// </summary>
[System.Serializable]
public class PieceSave : DRAVATRO.Serialization.IDravatroSerializable
{
    public string m_PieceName = string.Empty;
    public Cell m_Cell = new Cell(-1, 0, -1);
    public int m_Rotation = 0;

    public PieceSave()
    {

    }

    public DRAVATRO.Serialization.IDravatroSerializable ReadBinary(System.IO.BinaryReader aInput)
    {
        DRAVATRO.Serialization.DravatroSerializer<string>.Read(aInput, ref m_PieceName);
        DRAVATRO.Serialization.DravatroSerializerClass<Cell>.Read(aInput, out m_Cell);
        DRAVATRO.Serialization.DravatroSerializer<int>.Read(aInput, ref m_Rotation);

        return this;
    }

    public void WriteBinary(System.IO.BinaryWriter aOutput)
    {
        DRAVATRO.Serialization.DravatroSerializer<string>.Write(aOutput, m_PieceName);
        DRAVATRO.Serialization.DravatroSerializerClass<Cell>.Write(aOutput, m_Cell);
        DRAVATRO.Serialization.DravatroSerializer<int>.Write(aOutput, m_Rotation);
    }
}

/// <summary>
/// Save record for a power-up, read and written in the same order: name, position, rotation.
/// </summary>
[System.Serializable]
public class PowerUpSave : DRAVATRO.Serialization.IDravatroSerializable
{
    public string m_PowerUpName = string.Empty;

    public Vector3 m_Position = Vector3.zero;
    public Vector3 m_Rotation = Vector3.zero;

    public PowerUpSave()
    {

    }

    public DRAVATRO.Serialization.IDravatroSerializable ReadBinary(System.IO.BinaryReader aInput)
    {
        DRAVATRO.Serialization.DravatroSerializer<string>.Read(aInput, ref m_PowerUpName);
        DRAVATRO.Serialization.DravatroSerializer<Vector3>.Read(aInput, ref m_Position);
        DRAVATRO.Serialization.DravatroSerializer<Vector3>.Read(aInput, ref m_Rotation);

        return this;
    }

    public void WriteBinary(System.IO.BinaryWriter aOutput)
    {
        DRAVATRO.Serialization.DravatroSerializer<string>.Write(aOutput, m_PowerUpName);
        DRAVATRO.Serialization.DravatroSerializer<Vector3>.Write(aOutput, m_Position);
        DRAVATRO.Serialization.DravatroSerializer<Vector3>.Write(aOutput, m_Rotation);
    }
}

/// <summary>
/// Integer grid coordinate. As a struct it is copied on assignment, so changing a returned Cell
/// does not change the source. == and Equals compare all three axes.
/// </summary>
[System.Serializable]
public struct Cell : DRAVATRO.Serialization.IDravatroSerializable
{
    [SerializeField]
    private int m_X;
    [SerializeField]
    private int m_Y;
    [SerializeField]
    private int m_Z;

    public Cell(int i_X, int i_Y, int i_Z)
    {
        m_X = i_X;
        m_Y = i_Y;
        m_Z = i_Z;
    }

    public Cell(Cell i_Cell)
    {
        m_X = i_Cell.m_X;
        m_Y = i_Cell.m_Y;
        m_Z = i_Cell.m_Z;
    }

    public int x
    {
        get { return m_X; }
        set { m_X = value; }
    }

    public int y
    {
        get { return m_Y; }
        set { m_Y = value; }
    }

    public int z
    {
        get { return m_Z; }
        set { m_Z = value; }
    }

    public static bool operator ==(Cell i_A, Cell i_B)
    {
        return (i_A.m_X == i_B.m_X && i_A.m_Y == i_B.m_Y && i_A.m_Z == i_B.m_Z);
    }
    public static bool operator !=(Cell i_A, Cell i_B)
    {
        return (i_A.m_X != i_B.m_X || i_A.m_Y != i_B.m_Y || i_A.m_Z != i_B.m_Z);
    }

    public override bool Equals(System.Object obj)
    {
        var i_Cell = (Cell)obj;
        return (this.m_X == i_Cell.m_X && this.m_Y == i_Cell.m_Y && this.m_Z == i_Cell.m_Z);
    }

    public override int GetHashCode()
    {
        // The product of the three component hashes, so equal cells always give equal hashes.
        return this.m_X.GetHashCode() * this.m_Y.GetHashCode() * this.m_Z.GetHashCode();
    }

    public override string ToString()
    {
        return "Cell {" + this.m_X + " : " + this.m_Y + " : " + this.m_Z + "}";
    }

    /// <summary>
    /// Raw coordinates as a Vector3, without any tile size applied.
    /// </summary>
    public Vector3 WorldPos
    {
        get { return new Vector3(this.m_X, this.m_Y, this.m_Z); }
    }

    /// <summary>
    /// Reads x, y and z in the order WriteBinary writes them, and returns this value boxed.
    /// </summary>
    public DRAVATRO.Serialization.IDravatroSerializable ReadBinary(System.IO.BinaryReader aInput)
    {
        DRAVATRO.Serialization.DravatroSerializer<int>.Read(aInput, ref m_X);
        DRAVATRO.Serialization.DravatroSerializer<int>.Read(aInput, ref m_Y);
        DRAVATRO.Serialization.DravatroSerializer<int>.Read(aInput, ref m_Z);

        return this;
    }

    public void WriteBinary(System.IO.BinaryWriter aOutput)
    {
        DRAVATRO.Serialization.DravatroSerializer<int>.Write(aOutput, m_X);
        DRAVATRO.Serialization.DravatroSerializer<int>.Write(aOutput, m_Y);
        DRAVATRO.Serialization.DravatroSerializer<int>.Write(aOutput, m_Z);
    }
}
