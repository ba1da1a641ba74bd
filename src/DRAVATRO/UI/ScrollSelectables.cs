/*
 * Base handler for scroll views holding selectable items: a drag that ends close to where it began
 * is treated as a tap and passed on as a pointer-up to the current EventSelectable.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace DRAVATRO.UI
{
    [RequireComponent(typeof(ScrollRect))]
    public class ScrollSelectables : MonoBehaviour, IBeginDragHandler, IEndDragHandler
    {
        [Header("ScrollSelectables")]
        public float m_MaxDistance = 150.0f;

        Vector2 m_StartPos;

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            m_StartPos = eventData.position;
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
            // The distance is squared, so the default 150 treats moves under about 12.2 pixels as
            // a tap.
            float distance = Vector2.SqrMagnitude(m_StartPos - eventData.position);
            if (distance < m_MaxDistance)
            {
                // Clearing dragging before forwarding lets the selectable handle the release as a
                // plain press.
                eventData.dragging = false;
                if (EventSelectable.m_CurrentSelectable != null)
                    EventSelectable.m_CurrentSelectable.OnPointerUp(eventData);
            }
        }
    }
}
