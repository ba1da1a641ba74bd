/*
 * Vertical throttle: while a pointer is held, the knob eases toward the finger within m_TapBounds,
 * and after release it eases back to zero. Each LateUpdate turns the knob height into a 0..1 ratio
 * that drives three light animators, the callbacks added by Register, and the scroll of
 * m_Material's line texture. Only the first pointer down is tracked, while any pointer up clears
 * it and calls the release callbacks.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class Trigger : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    [Header("Input")]
    public  Bounds          m_TapBounds;
    public  RectTransform   m_Knob;
    public  float           m_FollowFingerLerp = 15.0f;
    public  float           m_ReturnToZeroLerp = 25.0f;

    [Header("Lights")]
    public Animator m_MinSpeedLight;
    public Animator m_MedSpeedLight;
    public Animator m_MaxSpeedLight;

    [Header("Lines")]
    public Material m_Material;

    public float m_MinValue;
    public float m_MaxValue;
    private Camera    m_UICam;
    private PointerEventData m_PointerData;
    private RectTransform m_Transform;

    private Action<float>    m_UpdatePosition;  // Send new triggering value
    private Action           m_OnTriggerReleased;

    void Awake()
    {
        m_Transform = (RectTransform)transform;
        m_UICam = DRAVATRO.Singleton<DRAVATRO.WindowManager>.Instance.UICamera;
        m_Knob.localPosition = m_TapBounds.min + (m_TapBounds.size * 0.0f);
    }

    public void Register(float i_StartValue, Action<float> i_Callback, Action i_ReleaseTriggerCallback)
    {
        // The knob position scales the whole bounds size, so an i_StartValue of 0 puts it at min
        // and 1 puts it at max.
        m_Knob.localPosition = m_TapBounds.min + (m_TapBounds.size * i_StartValue);
        m_UpdatePosition += i_Callback;
        m_OnTriggerReleased += i_ReleaseTriggerCallback;
    }

    public void Unregister(Action<float> i_Callback, Action i_ReleaseTriggerCallback)
    {
        m_UpdatePosition -= i_Callback;
        m_OnTriggerReleased -= i_ReleaseTriggerCallback;
    }

    public void OnPointerDown(PointerEventData i_Data)
    {
        if(m_PointerData == null)
        {
            m_PointerData = i_Data;
        }
    }

    public void OnPointerUp(PointerEventData i_Data)
    {
        m_PointerData = null;
        if (m_OnTriggerReleased != null)
        {
            m_OnTriggerReleased();
        }
    }

    private void LateUpdate()
    {
        float triggerRatio = 0.0f;

        if (m_PointerData != null)
        {
            //Pointer is down, take pointer raw position and convert it to relative in the rectTransform
            Vector2 pointerPos;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(m_Transform, m_PointerData.position, m_UICam, out pointerPos);

            //Convert input pointer relative position to a [0;1] value matching slider value
            float triggerDestination = Mathf.Clamp01((pointerPos.y + (m_TapBounds.size.y / 2.0f)) / m_TapBounds.size.y);
            // The ratio is read back from the knob's y, which matches only when the bounds are
            // centered at y 0; with size.y 400, a knob at y 0 reads 0.5. At 60 fps with
            // m_FollowFingerLerp 15 the step factor is 0.25, so aiming at 1 moves the ratio to
            // 0.625 this frame.
            triggerRatio = Mathf.Clamp01((m_Knob.localPosition.y + (m_TapBounds.size.y / 2.0f)) / m_TapBounds.size.y);

            //Lerp toward destination
            triggerRatio = Mathf.Lerp(triggerRatio, triggerDestination, m_FollowFingerLerp * Time.deltaTime);

            //Set the knob to the triggering value
            m_Knob.localPosition = m_TapBounds.min + (m_TapBounds.size * triggerRatio);
        }
        else
        {
            //Pointer is up, lerp back to 0
            triggerRatio = Mathf.Clamp01((m_Knob.localPosition.y + (m_TapBounds.size.y / 2.0f)) / m_TapBounds.size.y);
            // At 60 fps with m_ReturnToZeroLerp 25 the factor is about 0.42, so a ratio of 0.1
            // drops to about 0.058.
            triggerRatio = Mathf.Lerp(triggerRatio, 0.0f, m_ReturnToZeroLerp * Time.deltaTime);

            // The lerp only shrinks the ratio by a factor each frame, so small values are snapped
            // to zero to let the knob settle and the lights turn off.
            if (triggerRatio < 0.07f)
                triggerRatio = 0.0f;

            //Set the knob to the triggering value
            m_Knob.localPosition = m_TapBounds.min + (m_TapBounds.size * triggerRatio);
        }

        // Above 0.99 all three lights are on, above 0.5 the medium and minimum ones, above 0 only
        // the minimum one, and at 0 none; the triggers are set every frame.
        if (triggerRatio > 0.99f) {
            m_MaxSpeedLight.SetTrigger ("ON");
            m_MedSpeedLight.SetTrigger ("ON");
            m_MinSpeedLight.SetTrigger ("ON");
        }
        else if (triggerRatio > 0.5f)
        {            
            m_MaxSpeedLight.SetTrigger ("OFF");
            m_MedSpeedLight.SetTrigger ("ON");
            m_MinSpeedLight.SetTrigger ("ON");
        }
        else if (triggerRatio > 0.0f) {
            m_MaxSpeedLight.SetTrigger ("OFF");
            m_MedSpeedLight.SetTrigger ("OFF");
            m_MinSpeedLight.SetTrigger ("ON");
        }
        else {
            m_MaxSpeedLight.SetTrigger ("OFF");
            m_MedSpeedLight.SetTrigger ("OFF");
            m_MinSpeedLight.SetTrigger ("OFF");
        }
            
        
        if (m_UpdatePosition != null)
        {
            m_UpdatePosition(triggerRatio);
        }

        // Scrolls the line texture vertically, from m_MinValue at ratio 0 to m_MaxValue at ratio
        // 1.
        m_Material.SetTextureOffset("_LineTex", new Vector2(0.0f, Mathf.Lerp(m_MinValue, m_MaxValue, triggerRatio)));
    }

    /// <summary>
    /// Drops the tracked pointer without calling the release callbacks, so the knob then eases back
    /// to zero.
    /// </summary>
    public void Stop()
    {
        m_PointerData = null;
    }

    private void OnDestroy()
    {
        // Resets the offset written each frame, so m_Material does not keep the last value after
        // this control is gone.
        m_Material.SetTextureOffset("_LineTex", Vector2.zero);
    }

    private void OnDrawGizmos()
    {
        Gizmos.matrix = transform.localToWorldMatrix; 
        Gizmos.color = Color.red;
        Gizmos.DrawWireCube(m_TapBounds.center, m_TapBounds.size);
    }
}
