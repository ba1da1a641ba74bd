/*
 * Keeps a context menu over the selected editor piece, with one menu for circuit pieces and one
 * for decor, offering rotate and remove. ShowHud moves the highlight onto the new target and
 * activates the matching menu. While a target is set, Update calls PlaceHud every frame to pin the
 * menu just above the highest on-screen point of the piece's cells. HideHud deactivates both
 * menus, optionally deselecting the target and playing the close sound. OnClick_Remove destroys
 * the target and clears it.
 */
using System.Collections.Generic;
using UnityEngine;
using DRAVATRO;
using DRAVATRO.Audio;

public class CircuitPieceHud : Singleton<CircuitPieceHud>
{
    public GameObject m_Hud_Circuit;
    public GameObject m_Hud_Decor;

    private PieceConstruct m_TargetPiece;
    private List<Cell> m_TargetBounds;

    private Camera m_GameCamera;
    private Camera m_HudCamera;

    void Start()
    {
        m_GameCamera = Singleton<CircuitEditorCamera>.Instance.GetComponent<Camera>();
        m_HudCamera = Singleton<WindowManager>.Instance.UICamera;
        
        // Both menus start hidden. With no target yet and playSound false, nothing else happens
        // here.
        HideHud(true, false);
    }

    void Update()
    {
        if (m_TargetPiece != null)
        {
            PlaceHud();
        }
    }

    void PlaceHud()
    {
        if (m_TargetPiece != null && Singleton<GridController>.Exists() && m_TargetPiece.m_Piece != null && m_TargetPiece.m_Piece.m_Data != null && m_TargetPiece.m_BlockingCell != null)
        {
            // Uses the cells the piece occupies. When it holds none, GridController builds the
            // list from the piece's data cell, blocking cell, rotation and offset origin.
            m_TargetBounds = m_TargetPiece.CellUsed;
            if(m_TargetBounds.Count == 0)
            {
                m_TargetBounds = Singleton<GridController>.Instance.GetCellList(m_TargetPiece.m_Piece.m_Data.m_Cell, m_TargetPiece.m_BlockingCell, m_TargetPiece.m_Piece.m_Data.m_Rotation, m_TargetPiece.m_Piece.m_OriginOffsetted);
            }

            int cellCount = 0;
            float topMost = 0f;

            Vector3 worldTopBoundPoint = Vector3.zero;
            Vector3 worldMidPoint = Vector3.zero;
            Vector3 screenCenterPoint = Vector3.zero;

            Vector3 hudScreenPos;
            Vector3 hudWorldPos;

            if (m_GameCamera != null)
            {
                var dummy = m_TargetPiece.transform.position + m_GameCamera.transform.forward * 100f;
                dummy.y = 300f;

                foreach (Cell cell in m_TargetBounds)
                {
                    cellCount++;
                    worldTopBoundPoint = GridController.CellToWorldPos(cell);
                    worldMidPoint += worldTopBoundPoint;
                    // Each cell centre is raised 25 world units before projection, and the highest
                    // projected y is kept in topMost.
                    worldTopBoundPoint.y += 25f;

                    var screenPoint = m_GameCamera.WorldToScreenPoint(worldTopBoundPoint);
                    if(screenPoint.y > topMost)
                    {
                        topMost = screenPoint.y;
                    }
                }

                // The average of the unraised cell centres, i.e. the middle of the footprint.
                worldMidPoint /= cellCount;

                screenCenterPoint = m_GameCamera.WorldToScreenPoint(worldMidPoint);
                // Horizontal position comes from the footprint middle and vertical is 60 px above
                // the topmost cell, so cells topping out at screen y 400 put the menu at 460.
                screenCenterPoint.y = topMost + 60f;

                if (m_HudCamera != null)
                {
                    // The screen point is converted through the UI camera, and z is replaced with
                    // this object's z so the menu stays on the HUD plane.
                    hudScreenPos = m_HudCamera.ScreenToWorldPoint(screenCenterPoint);
                    hudWorldPos = hudScreenPos;
                    hudWorldPos.z = transform.position.z;
                    
                    if (m_TargetPiece is CircuitPieceConstruct)
                    {
                        if (m_Hud_Circuit != null)
                        {
                            m_Hud_Circuit.transform.position = hudWorldPos;
                        }
                    }
                    else if (m_TargetPiece is DecorPieceConstruct)
                    {
                        if (m_Hud_Decor != null)
                        {
                            m_Hud_Decor.transform.position = hudWorldPos;
                        }
                    }
                }
            }
        }
    }

    public void ShowHud(PieceConstruct i_TargetPiece)
    {
        // Only the highlight is cleared on the previous target; Deselect is called only from
        // HideHud.
        if(m_TargetPiece != null)
        {
            m_TargetPiece.HighlightPiece(false);
        }

        m_TargetPiece = i_TargetPiece;
        m_TargetPiece.HighlightPiece(true);

        if (m_TargetPiece is CircuitPieceConstruct)
        {
            m_Hud_Decor.SetActive(false);
            m_Hud_Circuit.SetActive(true);
        }
        else if(m_TargetPiece is DecorPieceConstruct)
        {
            m_Hud_Circuit.SetActive(false);
            m_Hud_Decor.SetActive(true);
        }

        // Positions the menu right away instead of waiting for the next Update.
        if (m_TargetPiece != null)
        {
            PlaceHud();
        }

        Singleton<AudioManager>.Instance.m_CustomAudioHandler.Play(AudioID_Global.ui_leveleditor_intermenu_in);
    }

    public void HideHud(bool cancelHighlight, bool playSound)
    {
        if(m_TargetPiece != null && cancelHighlight)
        {
            m_TargetPiece.Deselect();
            m_TargetPiece.HighlightPiece(false);
        }
        // The close sound plays once for each menu that was active, and only when playSound is
        // set.
        if (m_Hud_Circuit.activeSelf && playSound)
        {
            Singleton<AudioManager>.Instance.m_CustomAudioHandler.Play(AudioID_Global.ui_leveleditor_intermenu_out);
        }
        if(m_Hud_Decor.activeSelf && playSound)
        {
            Singleton<AudioManager>.Instance.m_CustomAudioHandler.Play(AudioID_Global.ui_leveleditor_intermenu_out);
        }
        m_Hud_Circuit.SetActive(false);
        m_Hud_Decor.SetActive(false);
    }

    public void OnClick_Rotate()
    {
        if (m_TargetPiece != null)
        {
            m_TargetPiece.Rotate();

            Singleton<AudioManager>.Instance.m_CustomAudioHandler.Play(AudioID_Global.ui_leveleditor_piece_rotate);
        }
    }

    public void OnClick_Remove()
    {
        if (m_TargetPiece != null)
        {
            // The highlights are cleared and the piece is removed from its tile before the object
            // is destroyed. m_TargetPiece is nulled first, so the HideHud call below skips
            // Deselect on the destroyed piece.
            Singleton<GridController>.Instance.HideHighlight();
            m_TargetPiece.HighlightPiece(false);
            m_TargetPiece.RemovePieceAtTile(false);

            GameObject.Destroy(m_TargetPiece.gameObject);
            m_TargetPiece = null;

            Singleton<AudioManager>.Instance.m_CustomAudioHandler.Play(AudioID_Global.ui_leveleditor_piece_removed);

            HideHud(true, true);
        }
    }
}
