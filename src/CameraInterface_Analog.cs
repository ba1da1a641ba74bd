/*
 * Turns a held pointer into a camera pan direction and moves an on-screen knob to follow it.
 * OnPointerDown stores the pointer's event data and OnPointerUp clears it. While that data is set,
 * each Update measures the pointer's offset from the control's screen centre and turns it into a
 * vector no longer than 1 for CircuitEditorCamera.Move. It also places the knob at the pointer,
 * kept within m_CircleSize of its rest position. With no pointer held, the knob goes back to the
 * position Start recorded.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using DRAVATRO;

public class CameraInterface_Analog : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    public RectTransform m_Knob;
    private Vector2 m_OriginalPos;
    private Vector2 m_ScreenPos;
    [Tooltip("There will be no input inside this range")]
    public float m_MinDist = 25f;
    [Tooltip("This is the maximum range for calculations")]
    public float m_MaxDist = 300f;
    private PointerEventData m_PointerData;

    float m_CircleSize = 115f;

    private RectTransform m_Transform;

    void Start()
    {
        m_Transform = transform as RectTransform;

        // The control's screen centre is worked out for a canvas 768 units tall centred on screen:
        // half the canvas width in canvas units (768 × aspect / 2), plus the local offset, scaled
        // to pixels. On 1920×1080 with localPosition.x = -500 this gives (682.67 - 500) × 1.40625
        // ≈ 256.9 px.
        m_ScreenPos.x = (768f * Screen.width / Screen.height / 2f + m_Transform.localPosition.x) * (Screen.height / 768f);
        m_ScreenPos.y = Screen.height / 2f + (m_Transform.localPosition.y * (Screen.height / 768f));

        // The rest position is captured once here, and Update puts the knob back to it whenever no
        // pointer is held.
        m_OriginalPos = m_Knob.anchoredPosition;
    }

    void Update()
    {
        if(m_PointerData != null)
        {
            // The pixel offset is divided by the canvas scale, so the distances below are canvas
            // units whatever the screen height.
            Vector2 pos = (m_PointerData.position - m_ScreenPos) / (Screen.height / 768f);

            // Per axis, distances under m_MinDist give 0 and m_MaxDist or beyond give 1, sign
            // kept; with 25 and 300, a 162.5 unit offset gives 0.5.
            pos.x = Mathf.Clamp01((Mathf.Abs(pos.x) - m_MinDist) / (m_MaxDist - m_MinDist)) * Mathf.Sign(pos.x);
            pos.y = Mathf.Clamp01((Mathf.Abs(pos.y) - m_MinDist) / (m_MaxDist - m_MinDist)) * Mathf.Sign(pos.y);
            // ClampMagnitude caps diagonals at length 1.
            pos = Vector3.ClampMagnitude(pos, 1f);

            Singleton<CircuitEditorCamera>.Instance.Move(pos);

            Vector2 knobPos;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(m_Transform, m_PointerData.position, Singleton<WindowManager>.Instance.UICamera, out knobPos);

            // The knob stays on or inside a circle of radius m_CircleSize (115) around its rest
            // spot. MoveTowards from the rest position by that radius puts it on the circle edge,
            // in the pointer's direction.
            if(Vector2.Distance(knobPos, m_OriginalPos) > m_CircleSize)
            {
                knobPos = Vector2.MoveTowards(m_OriginalPos, knobPos, m_CircleSize);
            }

            m_Knob.anchoredPosition = knobPos;
        }
        else
        {
            m_Knob.anchoredPosition = m_OriginalPos;
        }
    }

    public void OnPointerDown(PointerEventData i_EventData)
    {
        // Update reads this same event object every frame to follow the pointer until OnPointerUp
        // clears it.
        m_PointerData = i_EventData;
    }

    public void OnPointerUp(PointerEventData i_EventData)
    {
        m_PointerData = null;
    }
}
