/*
 * Turns a short drag back into a press: if the pointer ends close to where the drag began, the
 * drag flag is cleared and the current selectable gets a pointer-up.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using DRAVATRO.UI;

public class ButtonScrollHelper : MonoBehaviour, IBeginDragHandler, IEndDragHandler
{
    public float m_MaxDistance = 150.0f;

    private Vector2 m_StartPos;
    public void OnBeginDrag(PointerEventData eventData)
    {
        m_StartPos = eventData.position;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        // Compares the squared distance, so a 10-unit move gives 100, which is under the default
        // 150 and counts as a press.
        if(Vector2.SqrMagnitude(m_StartPos - eventData.position) < m_MaxDistance)
        {
            eventData.dragging = false;
            if(EventSelectable.m_CurrentSelectable != null)
            {
                EventSelectable.m_CurrentSelectable.OnPointerUp(eventData);
            }
        }
    }
}
