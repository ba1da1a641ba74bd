/*
 * Maps a horizontal drag across a tap area to the editor camera's zoom, easing the knob toward the
 * pointer. OnEnable places the knob from the camera's current zoom. OnPointerDown latches only the
 * first pointer, and OnPointerUp releases it only for that same pointer. LateUpdate then moves the
 * knob's 0..1 fraction along m_TapBounds toward the pointer's fraction and passes the new fraction
 * to SetZoomPercent.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using DRAVATRO;

public class CameraInterface_Slider : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    public float m_MinLerp = 5f;
    public float m_MaxLerp = 25f;
    public Bounds m_TapBounds = new Bounds();
    public RectTransform m_Knob;
    private PointerEventData m_PointerData;

    private RectTransform m_Transform;

    private void Awake()
    {
        m_Transform = transform as RectTransform;
    }

    private void OnEnable()
    {
        // The zoom value scales every axis of the bounds size, so the knob sits at min + size ×
        // zoom.
        m_Knob.localPosition = m_TapBounds.min + m_TapBounds.size * Singleton<CircuitEditorCamera>.Instance.GetZoom();
    }

    public void OnPointerDown(PointerEventData i_Data)
    {
        if (m_PointerData == null)
        {
            m_PointerData = i_Data;
        }
    }

    public void OnPointerUp(PointerEventData i_Data)
    {
        if (i_Data == m_PointerData)
            m_PointerData = null;
    }

    void LateUpdate()
    {
        if (m_PointerData != null)
        {
            Vector2 knobPos;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(m_Transform, m_PointerData.position, Singleton<WindowManager>.Instance.UICamera, out knobPos);

            // The pointer's x is mapped to 0..1 across the bounds width, with the rect's local
            // origin as the middle. With a width of 400, x = -100 gives 0.25.
            float t = Mathf.Clamp01((knobPos.x + m_TapBounds.size.x / 2f) / m_TapBounds.size.x);
            float kp = Mathf.Clamp01((m_Knob.localPosition.x + m_TapBounds.size.x / 2f) / m_TapBounds.size.x);
            
            // A smaller gap gives a faster rate. With the defaults, a gap of 0 gives 25 and a
            // full-width gap gives 5, so the knob speeds up as it nears the pointer.
            float lerp = Mathf.Lerp(m_MaxLerp, m_MinLerp, Mathf.Abs(t - kp));
            
            // Rate × deltaTime is the share of the remaining gap covered this frame, about 0.42 at
            // rate 25 and 60 fps. Mathf.Lerp clamps t, so a long frame at most lands exactly on
            // the target.
            kp = Mathf.Lerp(kp, t, lerp * Time.deltaTime);
            m_Knob.localPosition = m_TapBounds.min + m_TapBounds.size * kp;
            
            Singleton<CircuitEditorCamera>.Instance.SetZoomPercent(kp);
        }
    }

    void OnDrawGizmos()
    {
        Gizmos.matrix = transform.localToWorldMatrix;
        Gizmos.color = Color.red;
        Gizmos.DrawWireCube(m_TapBounds.center, m_TapBounds.size);
    }
}
