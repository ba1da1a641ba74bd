/*
 * Base behaviour for pieces placed on the grid. Awake caches the transform, creates fresh save
 * data and works out whether the piece needs a half-tile origin offset. Start gives the object a
 * unique numbered name and stores the part before the number as the save name. SetPosition hands
 * placement to PieceConstruct in editor-like states; in any other state it positions the piece,
 * marks it static and registers it with CircuitManager. Subclasses supply layer and static
 * handling.
 */
using UnityEngine;
using DRAVATRO;
using TMPro;
using System;

public abstract class BasePiece : MonoBehaviour
{
    [HideInInspector]
    public PieceSave m_Data;
    public PieceConstruct m_PieceConstruct;

    public int m_Width = 1;
    public int m_Height = 1;
    [HideInInspector]
    public bool m_OriginOffsetted;

    private static int m_Count = 0;
    [HideInInspector]
	public Transform m_Transform;

	public virtual void Awake()
	{
        m_Transform = transform;
        m_Data = new PieceSave();
        // True only when both sizes are even: a width of 2 compares 1 with 1.0, while a width of 1
        // compares 0 with 0.5.
        m_OriginOffsetted = Mathf.RoundToInt(m_Width/2) == m_Width/2f && Mathf.RoundToInt(m_Height/2) == m_Height/2f;
		this.SetLayer(13);
    }
	public virtual void Start()
    {
        // The shared counter makes names unique, for example "Ramp" becomes "Ramp;3", and the save
        // name keeps only the text before the first semicolon.
        name = name + ";" + m_Count++;
        m_Data.m_PieceName = name.Substring(0, name.IndexOf(";"));
        DestroyImmediate(GetComponent<IconInfo>());
    }
    public void SetPosition(Cell i_Cell)
    {
        if(Gameflow.Instance.CurrentState == Gameflow.GameState.CircuitEditor || Gameflow.Instance.CurrentState == Gameflow.GameState.GameStart || Gameflow.Instance.CurrentState == Gameflow.GameState.CustomCircuit)
        {
            this.gameObject.GetComponent<PieceConstruct>().PlacePieceAtTile(i_Cell,false);
        }else
        {
            Vector3 Pos = OffsetPosition(i_Cell);
            this.m_Transform.position = Pos;
            this.gameObject.isStatic = true;
            // The piece is registered only if it is a CircuitPiece or a DecorPiece; any other
            // subclass is positioned but not registered.
            if(this as CircuitPiece)
            {
                CircuitManager.Instance.AddCircuitPiece(this as CircuitPiece,true);
            }else if(this as DecorPiece)
            {
                CircuitManager.Instance.AddDecorPiece(this as DecorPiece,true);
            }
        }

        this.SetLayer(13);
    }

    public Vector3 OffsetPosition(Cell i_Cell)
    {
        Vector3 pos = GridController.CellToWorldPos(i_Cell);
        if(m_OriginOffsetted)
        {
            pos.x += GridController.m_TileSize / 2.0f;
            pos.z += GridController.m_TileSize / 2.0f;
        }
        return pos;
    }

    public void SetRotation(int i_Rotation)
    {
        m_Transform.localEulerAngles = new Vector3(0,i_Rotation,0);
    }

	public abstract void SetLayer(int i_Layer);
    public abstract void SetStatic(bool i_Static);

}
