/*
 * Scroll view for the piece palette that also forwards drags to the PiecePanel under the pointer.
 * OnPointerDown records the panel under the press. OnBeginDrag ends any drag on the previous
 * panel, looks up the panel again and starts its drag; OnDrag forwards to it, and OnEndDrag
 * forwards to it and then clears it. Unless m_IsMultiTouch is set, CheckMultiTouch rejects
 * pointers with id 1 or higher, so only the first touch or the mouse (negative ids) drives
 * scrolling.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using DRAVATRO.UI;

public class CircuitPieceScroll : ScrollRectHelper, IPointerDownHandler
{
    private PiecePanel m_Panel;
    public const float MaxTapDistance = 100f;
    public const float MaxTapTime = 0.2f;
    public bool m_IsMultiTouch = false;

    public void OnPointerDown(PointerEventData i_Data)
    {
        m_Panel = i_Data.pointerPressRaycast.gameObject.GetComponentInParent<PiecePanel>();
    }

    public override void OnBeginDrag(PointerEventData i_Data)
    {
        if(!CheckMultiTouch(i_Data))
        {
            return;
        }
        base.OnBeginDrag(i_Data);

        if (m_Panel != null)
        {
            m_Panel.DragEnd(i_Data);
        }

        m_Panel = i_Data.pointerPressRaycast.gameObject.GetComponentInParent<PiecePanel>();
        if (m_Panel != null)
        {
            m_Panel.DragStart(i_Data);
        }
    }

    public override void OnDrag(PointerEventData i_Data)
    {
        if (!CheckMultiTouch(i_Data))
        {
            return;
        }
        base.OnDrag(i_Data);

        if (m_Panel != null)
        {
            m_Panel.Drag(i_Data);
        }
    }

    public override void OnEndDrag(PointerEventData i_Data)
    {
        if (!CheckMultiTouch(i_Data))
        {
            return;
        }
        base.OnEndDrag(i_Data);

        if (m_Panel != null)
        {
            m_Panel.DragEnd(i_Data);
        }

        m_Panel = null;
    }

    public bool CheckMultiTouch(PointerEventData i_EventData)
    {
        // By operator precedence this reads as (!multi && id < 1) || multi. With m_IsMultiTouch
        // every pointer passes; otherwise only ids below 1 do.
        if (!m_IsMultiTouch && i_EventData.pointerId < 1 || m_IsMultiTouch)
        {
            return true;
        }

        return false;
    }
}
