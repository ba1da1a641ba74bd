/*
 * Keeps the editor's build grid: a fixed box of cells, with occupancy flags per cell and a world
 * position for each cell, centred on the origin. Pointer drags and presses on the track are
 * snapped to a cell, and the result is exposed as TilePosition. Pieces mark and test their cells
 * through GetCellList, which turns a piece's blocking offsets and rotation into grid cells;
 * placement checks, occupancy, blocked markers, shadows and highlights all build on that list.
 * Visual markers are taken from and returned to PoolManager and tracked in parallel arrays, so
 * each marker array must be kept in step with its flag or counter array. Shadow and bounding-box
 * markers are only drawn when Start found an editor state.
 */
using System.Collections.Generic;
using UnityEngine;
using DRAVATRO;
using DRAVATRO.Attribute;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;

public class GridController : Singleton<GridController> 
{
    public FingerInput m_TrackInput;

    public static float m_TileSize = 30.0f;
    public static int m_GridX = 20;
    public static int m_GridY = 5;
    public static int m_GridZ = 20;
    /// <summary>
    /// Occupancy per cell, indexed [x, y, z]; true means a piece uses the cell and IsCellAvailable
    /// rejects it.
    /// </summary>
    public bool[,,] m_AllTiles;
    /// <summary>
    /// Per-column counter of how many piece cells cover each (x, z); AddShadowFloor raises it and
    /// RemoveShadowFloor lowers it, and a shadow is drawn while it is above zero.
    /// </summary>
    public int[,] m_AllShadowTiles;
    /// <summary>
    /// Pooled shadow object for each (x, z), or null; SetShadowListTile keeps it in step with the
    /// counters.
    /// </summary>
    public GameObject[,] m_AllShadowTilesUsed;
    /// <summary>
    /// Cells flagged for the bounding-box display; rebuilt from scratch by each
    /// ShowBoundingBoxHighlight call.
    /// </summary>
    public bool[,,] m_BoundingBoxTiles;
    public GameObject[,,] m_BoundingBoxTilesUsed;
    /// <summary>
    /// Lifts every cell position slightly above the tile's base height, as CellToWorldPos adds it
    /// to y.
    /// </summary>
    private static float m_OverTrackOffset = 0.25f;
    /// <summary>
    /// Fixed height used for the highlight and shadow floor tiles instead of the cell's own y.
    /// </summary>
    private const float m_FxHeight = -1.9f;
    private PhysicsRaycaster m_PhysicsRaycaster;
    /// <summary>
    /// Reused on each drag that needs a second physics raycast, and cleared before each use.
    /// </summary>
    private List<RaycastResult> m_RaycastResults = new List<RaycastResult>();
    private Vector3 m_TilePosition;
    /// <summary>
    /// Highlight floor tiles currently taken from the pool; ShowHighlight moves and reuses them
    /// before asking for new ones.
    /// </summary>
    private List<GameObject> m_TileUsed = new List<GameObject>();
    /// <summary>
    /// Blocked marker object for each cell, or null; set and cleared by SetPlaceInvalid and
    /// RecreateTrack.
    /// </summary>
    public GameObject[,,] m_AllInvalidTiles;
    private bool m_IsEditor = true;
    /// <summary>
    /// Piece whose highlight is shown; when ShowHighlight gets a different first piece, the old
    /// tiles are pooled first.
    /// </summary>
    private BasePiece m_BasePieceHighlight;
    public float m_IgnoreZone = 1.0f;

    private const string FLOORTILE_CONTROLLER_PATH = "Assets/Art/FX/Animation/fxTE_PieceSelected.controller";
    [ControllerParameter("Assets/Art/FX/Animation/fxTE_PieceSelected.controller")]
    public int m_PlacedTrigger;
    /// <summary>
    /// Columns covered by the current highlight, with y set to 0; SetShadowListTile hides shadows
    /// under these.
    /// </summary>
    public List<Cell> m_HighLightCell = new List<Cell>();

    public Vector3 TilePosition
    {
        get { return m_TilePosition; }
    }

    /// <summary>
    /// Only the circuit editor, game start and custom circuit states set up the grid and hook the
    /// input callbacks; in any other state the grid arrays stay unallocated and m_IsEditor turns
    /// off shadow and bounding-box drawing.
    /// </summary>
    public void Start()
    {
        if (Gameflow.Instance.CurrentState == Gameflow.GameState.CircuitEditor || Gameflow.Instance.CurrentState == Gameflow.GameState.GameStart || Gameflow.Instance.CurrentState == Gameflow.GameState.CustomCircuit)
        {
            m_IsEditor = true;

            RecreateTrack();
            m_PhysicsRaycaster = FindObjectOfType<PhysicsRaycaster>();

            // Both events snap the pointer the same way, so a single press without a drag still
            // updates TilePosition.
            m_TrackInput.Drag_Evt = OnPointerDrag;
            m_TrackInput.Down_Evt = OnPointerDown;

            if (Gameflow.Instance.CurrentState == Gameflow.GameState.GameStart)
            {
                WindowManager.Instance.AddWindow(WindowID.ID.CircuitCustomWindow, null);
            }
        }
        else
        {
            m_IsEditor = false;
        }
    }

    /// <summary>
    /// Forwards to OnPointerDrag so a press and a drag give the same snapped position.
    /// </summary>
    void OnPointerDown(PointerEventData i_EventData)
    {
        OnPointerDrag(i_EventData);
    }

    /// <summary>
    /// Snaps the hit point to a cell and stores that cell's centre. WorldPosToCell always returns y
    /// 0, so the stored position sits on the lowest level at height m_OverTrackOffset.
    /// </summary>
    void OnPointerDrag(PointerEventData i_EventData)
    {
        if (i_EventData.pointerCurrentRaycast.gameObject != null)
        {
            Vector3 l_WorldPosition = i_EventData.pointerCurrentRaycast.worldPosition;

            // When the hit came from another raycaster, such as a UI one, its world position is
            // not a point on the track. The physics raycaster is run again and its first hit is
            // used instead; with no hit, the tile position is kept.
            if (i_EventData.pointerCurrentRaycast.module != m_PhysicsRaycaster)
            {
                m_RaycastResults.Clear();
                m_PhysicsRaycaster.Raycast(i_EventData, m_RaycastResults);
                if (m_RaycastResults.Count == 0) return;
                l_WorldPosition = m_RaycastResults[0].worldPosition;
            }

            Cell l_TilePositionCell = WorldPosToCell(l_WorldPosition);
            m_TilePosition = CellToWorldPos(l_TilePositionCell);
        }
    }

    /// <summary>
    /// Writes one occupancy flag with no bounds check, so the indices must lie inside the grid.
    /// </summary>
    public void SetTileToType(int i_X, int i_Y, int i_Z, bool i_Use)
    {
        m_AllTiles[i_X, i_Y, i_Z] = i_Use;
    }

    /// <summary>
    /// Allocates the arrays only once, then clears them on every call. Shadow, blocked and
    /// bounding-box objects are returned to the pool before the arrays are cleared, so they are not
    /// left orphaned in the scene.
    /// </summary>
    public void RecreateTrack()
    {
        // The arrays are sized from the static grid sizes on the first call; later calls only
        // clear them.
        if (m_AllTiles == null)
        {
            m_AllTiles = new bool[m_GridX, m_GridY, m_GridZ];
            m_AllInvalidTiles = new GameObject[m_GridX, m_GridY, m_GridZ];
        }

        if (m_AllShadowTiles == null)
        {
            m_AllShadowTiles = new int[m_GridX, m_GridZ];
            m_AllShadowTilesUsed = new GameObject[m_GridX, m_GridZ];
        }
        else
        {
            RemoveAllShadowFloor();
        }

        if (m_BoundingBoxTiles == null)
        {
            m_BoundingBoxTiles = new bool[m_GridX, m_GridY, m_GridZ];
            m_BoundingBoxTilesUsed = new GameObject[m_GridX, m_GridY, m_GridZ];
        }

        // Clears occupancy and the bounding-box flags, and pools any blocked or bounding-box
        // object before its slot is nulled.
        for (int l_X = 0; l_X < m_GridX; l_X++)
        {
            for (int l_Y = 0; l_Y < m_GridY; l_Y++)
            {
                for (int l_Z = 0; l_Z < m_GridZ; l_Z++)
                {
                    m_AllTiles[l_X, l_Y, l_Z] = false;
                    if (m_AllInvalidTiles[l_X, l_Y, l_Z] != null) RemoveInvalidSpot(m_AllInvalidTiles[l_X, l_Y, l_Z]);
                    m_AllInvalidTiles[l_X, l_Y, l_Z] = null;
                    m_BoundingBoxTiles[l_X, l_Y, l_Z] = false;
                    if (m_BoundingBoxTilesUsed[l_X, l_Y, l_Z] != null) PoolManager.Instance.PoolObject(m_BoundingBoxTilesUsed[l_X, l_Y, l_Z]);
                    m_BoundingBoxTilesUsed[l_X, l_Y, l_Z] = null;
                }
            }
        }

        // Shadow objects were already pooled by RemoveAllShadowFloor on repeat calls; on the first
        // call the arrays are new and empty.
        for (int l_X = 0; l_X < m_GridX; l_X++)
        {
            for (int l_Z = 0; l_Z < m_GridZ; l_Z++)
            {
                m_AllShadowTiles[l_X, l_Z] = 0;
                m_AllShadowTilesUsed[l_X, l_Z] = null;
            }
        }
    }

    public static Vector3 CellToWorldPos(Cell i_Cell)
    {
        return CellToWorldPos(i_Cell.x, i_Cell.y, i_Cell.z);
    }

    /// <summary>
    /// Centres the grid on the world origin in x and z. With 20 columns and tile size 30, cell x 0
    /// gives (0 - 10) * 30 + 15 = -285 and cell x 19 gives 285; y is i_Y * 30 + 0.25.
    /// </summary>
    public static Vector3 CellToWorldPos(int i_X, int i_Y, int i_Z)
    {
        return new Vector3(
            (i_X - (m_GridX / 2)) * m_TileSize + m_TileSize / 2f,
            i_Y * m_TileSize + m_OverTrackOffset,
            (i_Z - (m_GridZ / 2)) * m_TileSize + m_TileSize / 2f
        );
    }

    /// <summary>
    /// Inverse of CellToWorldPos in x and z. A world x of -285 gives round((-285 - 15) / 30) + 10 =
    /// 0; any point within half a tile of a centre rounds to that cell. The result can lie outside
    /// the grid, and height is ignored.
    /// </summary>
    public Cell WorldPosToCell(Vector3 i_WorldPos)
    {
        int l_X = Mathf.RoundToInt((i_WorldPos.x - m_TileSize / 2f) / m_TileSize) + (m_GridX / 2);
        int l_Z = Mathf.RoundToInt((i_WorldPos.z - m_TileSize / 2f) / m_TileSize) + (m_GridZ / 2);

        return new Cell(l_X, 0, l_Z);
    }

    /// <summary>
    /// True only when x and z are inside the grid and the cell is free; y is used as given without
    /// a range test, so it must already lie in 0 to m_GridY - 1.
    /// </summary>
    public bool IsCellAvailable(Cell i_cell)
    {
        return
            i_cell.x >= 0 &&
            i_cell.x < m_AllTiles.GetLength(0) &&
            i_cell.z >= 0 &&
            i_cell.z < m_AllTiles.GetLength(2) &&
            m_AllTiles[i_cell.x, i_cell.y, i_cell.z] == false;
    }

    /// <summary>
    /// Tests the piece at its current cell and rotation.
    /// </summary>
    public bool IsPlaceAvailable(List<Cell> i_BlockingCell, BasePiece i_Piece)
    {
        return IsPlaceAvailable(i_BlockingCell, i_Piece, i_Piece.m_Data.m_Cell);
    }

    /// <summary>
    /// Maps the piece's blocking offsets to grid cells around i_testPiece and fails if any one is
    /// occupied or off the grid in x or z. The loop does not stop early, and an empty offset list
    /// returns true.
    /// </summary>
    public bool IsPlaceAvailable(List<Cell> i_BlockingCell, BasePiece i_Piece, Cell i_testPiece)
    {
        bool l_IsPlaceAvailable = true;

        List<Cell> l_CellList = GetCellList(i_testPiece, i_BlockingCell, i_Piece.m_Data.m_Rotation, i_Piece.m_OriginOffsetted);

        foreach (Cell l_CurrentCell in l_CellList)
        {
            if (IsCellAvailable(l_CurrentCell) == false)
            {
                l_IsPlaceAvailable = false;
            }
        }

        return l_IsPlaceAvailable;
    }

    /// <summary>
    /// Marks or frees every cell the piece covers at its current cell and rotation; the cells are
    /// not bounds checked, so the piece must lie inside the grid.
    /// </summary>
    public void SetPlaceUse(bool i_Use, List<Cell> i_BlockingCell, BasePiece i_Piece)
    {
        List<Cell> l_CellList = GetCellList(i_Piece.m_Data.m_Cell, i_BlockingCell, i_Piece.m_Data.m_Rotation, i_Piece.m_OriginOffsetted);

        foreach (Cell l_CurrentCell in l_CellList)
        {
            SetTileToType(l_CurrentCell.x, l_CurrentCell.y, l_CurrentCell.z, i_Use);
        }
    }

    /// <summary>
    /// Places a pooled blocked marker on each covered cell that is occupied and has none yet, or
    /// removes existing markers when i_Use is false. Cells off the grid in x or z are skipped.
    /// </summary>
    public void SetPlaceInvalid(bool i_Use, List<Cell> i_BlockingCell, BasePiece i_Piece)
    {
        List<Cell> l_CellList = GetCellList(i_Piece.m_Data.m_Cell, i_BlockingCell, i_Piece.m_Data.m_Rotation, i_Piece.m_OriginOffsetted);

        foreach (Cell l_CurrentCell in l_CellList)
        {
            if(l_CurrentCell.x >= 0 && l_CurrentCell.x < m_AllTiles.GetLength(0) &&
               l_CurrentCell.z >= 0 && l_CurrentCell.z < m_AllTiles.GetLength(2))
            {
                if (i_Use && m_AllInvalidTiles[l_CurrentCell.x, l_CurrentCell.y, l_CurrentCell.z] == null && m_AllTiles[l_CurrentCell.x, l_CurrentCell.y, l_CurrentCell.z])
                {
                    GameObject l_InvalidSpot = CreateInvalidSpot(l_CurrentCell);

                    m_AllInvalidTiles[l_CurrentCell.x, l_CurrentCell.y, l_CurrentCell.z] = l_InvalidSpot;
                }
                else if (!i_Use && m_AllInvalidTiles[l_CurrentCell.x, l_CurrentCell.y, l_CurrentCell.z] != null)
                {
                    RemoveInvalidSpot(m_AllInvalidTiles[l_CurrentCell.x, l_CurrentCell.y, l_CurrentCell.z]);
                    m_AllInvalidTiles[l_CurrentCell.x, l_CurrentCell.y, l_CurrentCell.z] = null;
                }
            }
        }
    }

    /// <summary>
    /// Rotates each blocking offset about the origin cell, in 90 degree steps, and adds the result.
    /// At 90, offset (1, 0, 2) from origin (5, 0, 5) gives x 5 + 2 = 7 and z 5 - 1 = 4, or z 5 when
    /// i_OriginOffsetted is set. A rotation other than 0, 90, 180 or 270 adds no cell for that
    /// offset.
    /// </summary>
    public List<Cell> GetCellList(Cell i_OriginCell, List<Cell> i_BlockingCell, int i_Rotation, bool i_OriginOffsetted)
    {
        List<Cell> l_CellList = new List<Cell>();

        foreach (Cell l_CurrentBlockingCell in i_BlockingCell)
        {
            Cell l_CurrentCell = new Cell();
            switch (i_Rotation)
            {
                case 0:
                    l_CurrentCell.x = i_OriginCell.x + l_CurrentBlockingCell.x;
                    l_CurrentCell.y = i_OriginCell.y + l_CurrentBlockingCell.y;
                    l_CurrentCell.z = i_OriginCell.z + l_CurrentBlockingCell.z;
                    l_CellList.Add(l_CurrentCell);
                    break;
                case 90:
                    l_CurrentCell.x = i_OriginCell.x + l_CurrentBlockingCell.z;
                    l_CurrentCell.y = i_OriginCell.y + l_CurrentBlockingCell.y;
                    l_CurrentCell.z = i_OriginCell.z - l_CurrentBlockingCell.x;
                    // The offsetted pivot moves the turned footprint back by one cell on each axis
                    // that the rotation negates.
                    if (i_OriginOffsetted) { l_CurrentCell.z = l_CurrentCell.z + 1; }
                    l_CellList.Add(l_CurrentCell);
                    break;
                case 180:
                    l_CurrentCell.x = i_OriginCell.x - l_CurrentBlockingCell.x;
                    l_CurrentCell.y = i_OriginCell.y + l_CurrentBlockingCell.y;
                    l_CurrentCell.z = i_OriginCell.z - l_CurrentBlockingCell.z;
                    if (i_OriginOffsetted) { l_CurrentCell.x = l_CurrentCell.x + 1; l_CurrentCell.z = l_CurrentCell.z + 1; }
                    l_CellList.Add(l_CurrentCell);
                    break;
                case 270:
                    l_CurrentCell.x = i_OriginCell.x - l_CurrentBlockingCell.z;
                    l_CurrentCell.y = i_OriginCell.y + l_CurrentBlockingCell.y;
                    l_CurrentCell.z = i_OriginCell.z + l_CurrentBlockingCell.x;
                    if (i_OriginOffsetted) { l_CurrentCell.x = l_CurrentCell.x + 1; }
                    l_CellList.Add(l_CurrentCell);
                    break;
            }
        }

        return l_CellList;
    }

    /// <summary>
    /// Lays a floor tile under each distinct column the pieces cover, reusing tiles already in
    /// m_TileUsed before taking new ones from the pool. i_Piece must hold at least one piece, since
    /// the first entry is read without a check.
    /// </summary>
    public void ShowHighlight(List<BasePiece> i_Piece)
    {
        if (m_TileUsed.Count > 0 && m_BasePieceHighlight != i_Piece[0])
        {
            HideHighlight();
        }
        m_BasePieceHighlight = i_Piece[0];
        int l_Index = 0;
        m_HighLightCell.Clear();
        List<Cell> l_PieceCellList = new List<Cell>();
        for (int k = 0; k < i_Piece.Count; k++)
            l_PieceCellList.AddRange(Singleton<GridController>.Instance.GetCellList(i_Piece[k].m_Data.m_Cell, i_Piece[k].m_PieceConstruct.m_BlockingCell, i_Piece[k].m_Data.m_Rotation, i_Piece[k].m_OriginOffsetted));
        for (int j = 0; j < l_PieceCellList.Count; j++)
        {
            Vector3 l_CurrentPos = CellToWorldPos(l_PieceCellList[j]);
            l_CurrentPos.y = m_FxHeight;
            bool isAppend = false;
            // Compares against the tiles placed in this call only, so a column shared by two cells
            // gets one tile; setting k ends the search.
            for (int k = 0; k < l_Index; k++)
            {
               if (m_TileUsed[k].transform.position == l_CurrentPos)
                {
                    isAppend = true;
                    k = m_TileUsed.Count;
                }
            }
            if (isAppend == false)
            {
                if (l_Index >= m_TileUsed.Count)
                {
                    GameObject l_FloorTile = PoolManager.Instance.GetObjectForType("FloorTile", false);
                    l_FloorTile.transform.SetParent(transform);
                    l_FloorTile.transform.position = l_CurrentPos;
                    l_FloorTile.transform.SetLayerRecursive(13);
                    m_TileUsed.Add(l_FloorTile);
                    l_Index++;
                }
                else
                {
                    m_TileUsed[l_Index].transform.position = l_CurrentPos;
                    m_TileUsed[l_Index].transform.SetLayerRecursive(13);
                    l_Index++;
                }
                m_HighLightCell.Add(new Cell(l_PieceCellList[j].x, 0, l_PieceCellList[j].z));
            }
        }
        // Reused tiles left over from a larger earlier highlight stay in the list but are moved to
        // layer 9 rather than pooled.
        if (l_Index < m_TileUsed.Count)
            {
                for (int j = l_Index; j < m_TileUsed.Count; j++)
                    m_TileUsed[j].transform.SetLayerRecursive(9);
            }
        // Shadows and the bounding box are refreshed only when a single piece is highlighted.
        if (i_Piece.Count == 1)
        {
            SetShadowListTile();
            ShowBoundingBoxHighlight(i_Piece[0]);
        }
    }
  
    /// <summary>
    /// Returns every highlight tile to the pool, forgets the highlighted piece, then redraws
    /// shadows with nothing excluded and clears the bounding box by passing null.
    /// </summary>
    public void HideHighlight()
    {
        if (m_TileUsed != null)
        {
            while (m_TileUsed.Count > 0)
            {
                GameObject l_CurrentTile = m_TileUsed[0];
                PoolManager.Instance.PoolObject(l_CurrentTile);
                m_TileUsed.RemoveAt(0);
            }
            m_TileUsed = new List<GameObject>();
        }
        m_BasePieceHighlight = null;
        m_HighLightCell.Clear();
        SetShadowListTile();
        ShowBoundingBoxHighlight(null);
    }
    /// <summary>
    /// Passes the integer in m_PlacedTrigger to SetTrigger on the first Animator found in each
    /// highlight tile, so every tile needs one.
    /// </summary>
    public void AnimateHighLingTile()
    {
        for (int i = 0; i < m_TileUsed.Count; i++)
        {
            m_TileUsed[i].GetComponentInChildren<Animator>().SetTrigger(m_PlacedTrigger);
        }
    }
    /// <summary>
    /// Takes a blocked marker from the pool and raises it half a tile above the cell's position.
    /// </summary>
    public GameObject CreateInvalidSpot(Cell i_cell)
    {
        GameObject blocker = PoolManager.Instance.GetObjectForType("BlockedTile", false);
        Vector3 pos = CellToWorldPos(i_cell);
        pos.y += m_TileSize / 2;
        blocker.transform.SetParent(transform);
        blocker.transform.position = pos;
        return blocker;
    }

    public void RemoveInvalidSpot(GameObject i_blocker)
    {
        PoolManager.Instance.PoolObject(i_blocker);
    }

    /// <summary>
    /// Adds one to the column counter for each covered cell inside the grid, so overlapping pieces
    /// stack. Two pieces over column (3, 4) leave it at 2, and removing one leaves 1, which keeps
    /// the shadow shown. Cells outside the grid are ignored.
    /// </summary>
    public void AddShadowFloor(List<BasePiece> i_Piece)
    {
        List<Cell> l_PieceCellList = new List<Cell>();
        for (int k =0; k < i_Piece.Count;k++)
            l_PieceCellList.AddRange(Singleton<GridController>.Instance.GetCellList(i_Piece[k].m_Data.m_Cell, i_Piece[k].m_PieceConstruct.m_BlockingCell, i_Piece[k].m_Data.m_Rotation, i_Piece[k].m_OriginOffsetted));
        for (int j = 0; j < l_PieceCellList.Count; j++)
        {
            if (l_PieceCellList[j].x >= 0 &&
                l_PieceCellList[j].x < m_GridX &&
                l_PieceCellList[j].z >= 0 &&
                l_PieceCellList[j].z < m_GridZ)
            {
                m_AllShadowTiles[l_PieceCellList[j].x, l_PieceCellList[j].z]++;
            }
        }
        SetShadowListTile();
    }
    /// <summary>
    /// Undoes AddShadowFloor for the same pieces; it must be given the pieces at the same cells and
    /// rotations, or the counters drift.
    /// </summary>
    public void RemoveShadowFloor(List<BasePiece> i_Piece)
    {
        List<Cell> l_PieceCellList = new List<Cell>();
        for (int k = 0; k < i_Piece.Count; k++)
            l_PieceCellList.AddRange(Singleton<GridController>.Instance.GetCellList(i_Piece[k].m_Data.m_Cell, i_Piece[k].m_PieceConstruct.m_BlockingCell, i_Piece[k].m_Data.m_Rotation, i_Piece[k].m_OriginOffsetted));
        for (int j= 0; j < l_PieceCellList.Count; j++)
        {
            if (l_PieceCellList[j].x >= 0 &&
                l_PieceCellList[j].x < m_GridX &&
                l_PieceCellList[j].z >= 0 &&
                l_PieceCellList[j].z < m_GridZ)
            {
                m_AllShadowTiles[l_PieceCellList[j].x, l_PieceCellList[j].z]--;
            }
        }
        SetShadowListTile();
    }
    /// <summary>
    /// Zeroes every counter and pools any drawn shadow; does nothing before the shadow arrays
    /// exist.
    /// </summary>
    public void RemoveAllShadowFloor()
    {
        if (m_AllShadowTiles != null)
        {
            for (int l_X = 0; l_X < m_GridX; l_X++)
            {
                for (int l_Z = 0; l_Z < m_GridZ; l_Z++)
                {
                    m_AllShadowTiles[l_X, l_Z] = 0;

                    if (m_AllShadowTilesUsed[l_X, l_Z] != null)
                    {
                        PoolManager.Instance.PoolObject(m_AllShadowTilesUsed[l_X, l_Z]);
                        m_AllShadowTilesUsed[l_X, l_Z] = null;
                    }
                }
            }
        }
    }
    /// <summary>
    /// Brings the shadow objects in line with the counters. A column is drawn when its counter is
    /// above zero and it is not under the current highlight, and its object is pooled when the
    /// counter is zero or the highlight covers it.
    /// </summary>
    public void SetShadowListTile()
    {
        if (m_IsEditor)
        {
            for (int l_X = 0; l_X < m_GridX; l_X++)
            {
                for (int l_Z = 0; l_Z < m_GridZ; l_Z++)
                {
                    bool l_visible = false;
                    // Linear search of the highlighted columns; setting k past the end stops it at
                    // the first match.
                    for (int k = 0; k < m_HighLightCell.Count; k++)
                        if (l_X == m_HighLightCell[k].x && l_Z == m_HighLightCell[k].z)
                        {
                            l_visible = true;
                            k = m_HighLightCell.Count;
                        }
                    if (m_AllShadowTiles[l_X, l_Z] > 0 && l_visible == false)
                    {
                        if (m_AllShadowTilesUsed[l_X, l_Z] == null)
                        {
                            GameObject l_FloorTile = PoolManager.Instance.GetObjectForType("ShadowFloorTile", false);
                            Vector3 l_CurrentPos = CellToWorldPos(new Cell(l_X, 0, l_Z));
                            l_CurrentPos.y = m_FxHeight;
                            l_FloorTile.transform.SetParent(transform);
                            l_FloorTile.transform.position = l_CurrentPos;
                            m_AllShadowTilesUsed[l_X, l_Z] = l_FloorTile;
                        }
                    }
                    else
                    {
                        if (m_AllShadowTiles[l_X, l_Z] == 0 || l_visible == true)
                        {

                            if (m_AllShadowTilesUsed[l_X, l_Z] != null)
                            {
                                PoolManager.Instance.PoolObject(m_AllShadowTilesUsed[l_X, l_Z]);
                                m_AllShadowTilesUsed[l_X, l_Z] = null;
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Clears all bounding-box flags, then flags the cells returned for the piece by CircuitManager
    /// when it is a CircuitPiece. Finally it creates or pools objects so they match the flags.
    /// Passing null, or a piece of another type, removes every bounding-box object.
    /// </summary>
    public void ShowBoundingBoxHighlight(BasePiece i_Piece)
    {
        if (m_IsEditor)
        {
            for (int l_X = 0; l_X < m_GridX; l_X++)
            {
                for (int l_Y = 0; l_Y < m_GridY; l_Y++)
                {
                    for (int l_Z = 0; l_Z < m_GridZ; l_Z++)
                    {
                        m_BoundingBoxTiles[l_X, l_Y, l_Z] = false;
                    }
                }
            }
            // Uses Unity's object-to-bool test on the cast, which is false for null and for pieces
            // of another type.
            if (i_Piece as CircuitPiece)
            {
                List<Cell> l_BoundingBoxCellList = CircuitManager.Instance.GetCircuitPieceCellUsedNeighbors(i_Piece as CircuitPiece);

                for (int l_BBC = 0; l_BBC < l_BoundingBoxCellList.Count; l_BBC++)
                {
                    // The returned cells are used as indices unchecked, so each must lie inside
                    // the grid.
                    m_BoundingBoxTiles[l_BoundingBoxCellList[l_BBC].x, l_BoundingBoxCellList[l_BBC].y, l_BoundingBoxCellList[l_BBC].z] = true;
                }
            }

            for (int l_X = 0; l_X < m_GridX; l_X++)
            {
                for (int l_Y = 0; l_Y < m_GridY; l_Y++)
                {
                    for (int l_Z = 0; l_Z < m_GridZ; l_Z++)
                    {
                        if (m_BoundingBoxTiles[l_X, l_Y, l_Z])
                        {
                            if (m_BoundingBoxTilesUsed[l_X, l_Y, l_Z] == null)
                            {
                                GameObject l_BoundingBoxTile = PoolManager.Instance.GetObjectForType("BoundingBoxTile", false);
                                Vector3 l_CurrentPos = CellToWorldPos(new Cell(l_X, l_Y, l_Z));
                                l_BoundingBoxTile.transform.SetParent(transform);
                                l_BoundingBoxTile.transform.position = l_CurrentPos;
                                m_BoundingBoxTilesUsed[l_X, l_Y, l_Z] = l_BoundingBoxTile;
                            }
                        }
                        else if (!m_BoundingBoxTiles[l_X, l_Y, l_Z])
                        {
                            if (m_BoundingBoxTilesUsed[l_X, l_Y, l_Z] != null)
                            {
                                PoolManager.Instance.PoolObject(m_BoundingBoxTilesUsed[l_X, l_Y, l_Z]);
                                m_BoundingBoxTilesUsed[l_X, l_Y, l_Z] = null;
                            }
                        }
                    }
                }
            }
        }
    }
}
