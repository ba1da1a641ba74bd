/*
 * Editor-side placement behaviour for track pieces. It swaps materials to highlight a piece, lifts
 * the meshes while a piece is active, and registers or unregisters the piece with CircuitManager
 * after each base placement step. The first Init builds static standard and highlight materials
 * from the first piece's first mesh, and all later pieces share them. FinishMoving keeps a single
 * start piece in the circuit. CheckElevation picks the grid layer where the piece's anchors touch
 * the most existing anchors, sets the piece's saved cell height to it and spawns connection
 * markers.
 */
using System.Collections.Generic;
using UnityEngine;

public class CircuitPieceConstruct : PieceConstruct
{
    [HideInInspector]
    public static Material m_StandardMaterial;
    public static Material m_HighlightMaterial;


    [Header("Editor values")]
    public AnimationCurve m_Offset = new AnimationCurve();
    public float m_OffsetDistance = 1.5f;
    public float m_CurveBezierModifier = 0.2f;
    
    public override void Start()
    {
        base.Start();

        // Falls back to the CircuitPiece on the same object when no piece was assigned.
        if(m_Piece == null)
        {
            m_Piece = GetComponent<CircuitPiece>();
        }

        Init();        
    }

    public void Init()
    {
        // The materials are static, so this runs once for all pieces; the highlight is a copy of
        // the standard material with _ColorPower set to 1.5.
        if (m_StandardMaterial == null) //static
        {
            m_StandardMaterial = (m_Piece as CircuitPiece).m_PieceMeshList[0].sharedMaterial;
            m_HighlightMaterial = new Material(m_StandardMaterial);

            m_HighlightMaterial.SetFloat("_ColorPower", 1.5f);            
        }

        // Leaves every piece on the standard material after setup.
        HighlightPiece(false);
    }

    public override void HighlightPiece(bool i_Active)
    {
        for (int i = 0; i < (m_Piece as CircuitPiece).m_PieceMeshList.Count; i++)
        {
            if (i_Active)
            {
                (m_Piece as CircuitPiece).m_PieceMeshList[i].material = m_HighlightMaterial;
            }
            else
            {
                (m_Piece as CircuitPiece).m_PieceMeshList[i].material = m_StandardMaterial;
            }
        }
    }

    public override void SetPieceActive(bool i_Active)
    {
        Vector3 localPos = Vector3.zero;

        for(int i = 0; i< (m_Piece as CircuitPiece).m_PieceMeshList.Count; i++)
        {
            localPos = (m_Piece as CircuitPiece).m_PieceMeshList[i].transform.localPosition;

            // Active pieces have their meshes raised to a local y of 0.1; inactive ones go back to
            // 0. Any other local y is overwritten.
            if (i_Active)            
                localPos.y = 0.1f;            
            else            
                localPos.y = 0.0f;            

            (m_Piece as CircuitPiece).m_PieceMeshList[i].transform.localPosition = localPos;
        }

    }

    public override void PlacePieceAtTile(Cell i_cell, bool i_Multiple = false)
    {
        base.PlacePieceAtTile(i_cell, i_Multiple);

        // Registration happens after the base placement, passing the m_Placed state as it stands
        // then.
        CircuitManager.Instance.AddCircuitPiece(m_Piece as CircuitPiece, m_Placed);
    }

    public override void RemovePieceAtTile(bool i_Multiple = false)
    {
        base.RemovePieceAtTile(i_Multiple);

        CircuitManager.Instance.RemoveCircuitPiece(m_Piece as CircuitPiece);
        CircuitManager.Instance.CheckInvalidHavePlace();
    }

    public override void FinishMoving(bool i_Multiple = false)
    {
        base.FinishMoving(i_Multiple);

        // When a start piece finishes moving, the first other start piece found is unregistered
        // from the grid and manager and destroyed, so only one remains.
        if ((m_Piece as CircuitPiece).m_IsStart)
        {
            for(int i = 0; i < CircuitManager.Instance.CircuitPieces.Count; i ++)
            {
                //start block is already placed, remove this one
                if(CircuitManager.Instance.CircuitPieces[i] != (m_Piece as CircuitPiece) &&
                    CircuitManager.Instance.CircuitPieces[i].m_IsStart)
                {
                    CircuitPiece found = CircuitManager.Instance.CircuitPieces[i];
                    found.m_PieceConstruct.RemovePieceAtTile();
                    CircuitManager.Instance.RemoveCircuitPiece(found);
                    Destroy(found.gameObject);
                    GridController.Instance.ShowBoundingBoxHighlight(m_Piece); // reset the Box Bounding highlight
                    // Forcing i to Count stops the loop after one removal; RemoveCircuitPiece has
                    // just shortened the list being walked.
                    i = CircuitManager.Instance.CircuitPieces.Count;
                }
            }
        }        
    }

    public override bool CheckIfValidNow()
    {
        bool valid = base.CheckIfValidNow();

        // Only a valid check registers the piece with the manager, along with its current m_Placed
        // value.
        if (valid)
            CircuitManager.Instance.AddCircuitPiece(m_Piece as CircuitPiece, m_Placed);

        return valid;
    }

    /// <summary>
    /// Scan all the vertical grid cells to check if the current piece can have a neighbour and is not in a block position
    /// That way, it always try to stay connected to the circuit
    /// </summary>
    public override void CheckElevation()
    {

        bool firstFound = false;
        int countPiecePosition = 0;

        int maxPiecePosition = 0;

        List<Vector3> currentFitResult = new List<Vector3>();
        List<Vector3> finalFitResult = new List<Vector3>();

        int firstPossibleFit = 0;
        int maxConnections = 0;

        // Each layer inside m_MinY..m_MaxY that the grid reports free at the piece's saved x and z
        // is a candidate; the first one found is kept as a fallback.
        for (int y = 0; y < GridController.m_GridY; y++)
        {
            if (y >= m_MinY && y <= m_MaxY && GridController.Instance.IsPlaceAvailable(m_BlockingCell, m_Piece, new Cell((m_Piece as CircuitPiece).m_Data.m_Cell.x, y, (m_Piece as CircuitPiece).m_Data.m_Cell.z)))
            {
                if (!firstFound)
                {
                    firstFound = true;
                    firstPossibleFit = y;
                }
               
                countPiecePosition = 0;
                currentFitResult = new List<Vector3>();

                //count how many neighbours pieces we have
                for (int pieceChildID = 0; pieceChildID < (m_Piece as CircuitPiece).m_PieceChild.Count; pieceChildID++)
                {
                    Vector3 startPos = (m_Piece as CircuitPiece).m_PieceChild[pieceChildID].m_StartTransform.position;
                    Vector3 endPos = (m_Piece as CircuitPiece).m_PieceChild[pieceChildID].m_EndTransform.position;

                    // The anchors keep their world x and z but take the height they would have at
                    // layer y. For example, a local y of 0.5 at layer 2 with a tile size of 4
                    // gives 8.5.
                    startPos.y = (m_Piece as CircuitPiece).m_PieceChild[pieceChildID].m_StartTransform.localPosition.y + y * GridController.m_TileSize;
                    endPos.y = (m_Piece as CircuitPiece).m_PieceChild[pieceChildID].m_EndTransform.localPosition.y + y * GridController.m_TileSize;

                    var currentPieceList = CircuitManager.Instance.CircuitPieces;
                    for (int i = 0; i < currentPieceList.Count; i++)
                    {
                        if (currentPieceList[i] != (m_Piece as CircuitPiece))
                        {
                            for (int pieceOtherChildID = 0; pieceOtherChildID < currentPieceList[i].m_PieceChild.Count; pieceOtherChildID++)
                            {
                                Vector3 otherStartPos = currentPieceList[i].m_PieceChild[pieceOtherChildID].m_StartTransform.position;
                                Vector3 otherEndPos = currentPieceList[i].m_PieceChild[pieceOtherChildID].m_EndTransform.position;

                                // Any anchor pair under one unit apart counts one contact per
                                // other child, and the marker goes at that child's start anchor in
                                // preference to its end anchor.
                                if (Vector3.Distance(otherStartPos, startPos) < 1.0f ||
                                   Vector3.Distance(otherStartPos, endPos) < 1.0f ||
                                   Vector3.Distance(otherEndPos, startPos) < 1.0f ||
                                   Vector3.Distance(otherEndPos, endPos) < 1.0f)
                                {
                                    countPiecePosition++;
                                    if (Vector3.Distance(otherStartPos, startPos) < 1.0f ||
                                        Vector3.Distance(otherStartPos, endPos) < 1.0f)
                                        currentFitResult.Add(otherStartPos);
                                    else
                                        if (Vector3.Distance(otherEndPos, startPos) < 1.0f ||
                                        Vector3.Distance(otherEndPos, endPos) < 1.0f)
                                        currentFitResult.Add(otherEndPos);


                                    // Checked as contacts accumulate and with a strict
                                    // greater-than, so ties keep the lower layer. Each layer
                                    // starts a new list, so finalFitResult keeps the winning
                                    // layer's list.
                                    if (countPiecePosition > maxConnections)
                                    {
                                        maxConnections = countPiecePosition;
                                        finalFitResult = currentFitResult;
                                        maxPiecePosition = y;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        // The best-connected layer wins; without contacts the lowest free layer is used; with no
        // free layer the height stays unchanged.
        if(maxConnections > 0)
        {
            (m_Piece as CircuitPiece).m_Data.m_Cell.y = maxPiecePosition;
            AddFitFx(finalFitResult);
        }
        else
        if(firstFound)
        {
            (m_Piece as CircuitPiece).m_Data.m_Cell.y = firstPossibleFit;
        }
    }

    /// <summary>
    /// Takes one pooled marker per contact point.
    /// </summary>
    public void AddFitFx(List<Vector3> i_FitList)
    {
        for(int i = 0; i < i_FitList.Count; i ++)
        {
            GameObject connectObject = PoolManager.Instance.GetObjectForType("PieceConnectTile");
            connectObject.transform.position = i_FitList[i];

            // Measures how far x/30 and z/30 each lie from the nearest whole number. The marker
            // keeps 0 degrees when x is further off and otherwise turns 90 degrees about Y; for
            // example, x 45 and z 60 give 0.5 against 0, so 0 degrees.
            float x = Mathf.Abs(i_FitList[i].x / 30.0f - Mathf.Round(i_FitList[i].x / 30.0f));
            float z = Mathf.Abs(i_FitList[i].z / 30.0f - Mathf.Round(i_FitList[i].z / 30.0f));
            if (x > z)
                connectObject.transform.localEulerAngles = Vector3.zero;
            else
                connectObject.transform.localEulerAngles = new Vector3(0.0f, 90.0f, 0.0f);
        }
    }
}
