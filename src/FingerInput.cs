using UnityEngine.EventSystems;
using System;
using UnityEngine;

/// <summary>
/// This class is used to detect multiple user interactions with the touchscreen. <BR />
/// 
/// This class can detect Tap input. (Touch and release the finger without any movement. <BR />
/// 
/// This class can detect Drag input. (Move the finger across the screen after a touch. <BR />
/// Detection of the different states: <BR />
/// - BeginDrag: First step to detect a drag. <BR />
/// - Drag     : If the finger move across the screen, this state update from the left part to the right part. <BR />
/// - EndDrag  : Last step to detect a drag, it is detect after a release.
/// </summary>
public class FingerInput : MonoBehaviour,
    IPointerDownHandler, IPointerUpHandler, IPointerClickHandler,
    IBeginDragHandler, IDragHandler, IEndDragHandler
{
    /// <summary>
    /// Compared against the squared distance, so 100 allows about 10 pixels of movement.
    /// </summary>
    public const float  MaxTapDistance  = 100.0f;
    /// <summary>
    /// Measured with scaled Time.time. With the time scale at 0, the elapsed time stays 0 and this
    /// check always passes.
    /// </summary>
    public const float  MaxTapTime      = 0.2f;

    //---------------------------------------------
    // EVENTS

    // Event used to retrieve a tap on the touchscreen
    public Action<PointerEventData> Tap_Evt;

    // Event used to retrieve the touch on the touchscreen
    public Action<PointerEventData> Down_Evt;

    // Event used to retrieve a release on the touchscreen
    public Action<PointerEventData> Up_Evt;

    // Event used to retrieve the start of a drag
    public Action<PointerEventData> BeginDrag_Evt;

    // Event used to retrieve the movement of a drag
    public Action<PointerEventData> Drag_Evt;

    // Event used to retrieve the end of a drag
    public Action<PointerEventData> EndDrag_Evt;

    // Event used to detect finger on button
    public Action<PointerEventData> Press_Evt;
    //---------------------------------------------


    //Store if we allow the Multi Touch input on that script instance.
    public bool m_IsMultiTouch;

    //Store the position where the pointer was down
    private Vector2  m_DownPosition;

    //Store the time where the pointer was down
    private float    m_DownTime;

    //Store if the pointer is down or nnot
    private bool     m_PointerDown;

    //Cache the latest PointerEventData
    private PointerEventData m_PointerData;

    /// <summary>
    /// Press_Evt fires every frame while a pointer is down. It always passes the data from the
    /// latest accepted down.
    /// </summary>
    private void Update()
    {
        // If the pointer is down then call the PressEvent based on the latest PointerEventData
        if(m_PointerDown && Press_Evt != null)
        {
            Press_Evt(m_PointerData);
        }
    }

    /// <summary>
    /// Method called by UGUI when the user's finger touches the screen.
    /// </summary>
    /// <param name="i_EventData">A reference on the actual data</param>
    public void OnPointerDown(PointerEventData i_EventData)
    {
        if(!CheckMultiTouch(i_EventData))
        {
            return;
        }

        // In multi-touch mode, a second finger overwrites the first one's down time and position.
        m_DownTime = Time.time;
        m_DownPosition = i_EventData.position;
        m_PointerDown = true;
        m_PointerData = i_EventData;

        // Is someone listening for this event? 
        if (Down_Evt != null)
        {
            Down_Evt(i_EventData);
        }
    }

    /// <summary>
    /// Method called by UGUI when the user's finger stop touching the screen.
    /// </summary>
    /// <param name="i_EventData">A reference on the actual data</param>
    public void OnPointerUp(PointerEventData i_EventData)
    {
        if (!CheckMultiTouch(i_EventData))
        {
            return;
        }
        // m_DownPosition and m_DownTime are kept here, so the click that follows can still measure
        // the tap against them.
        m_PointerDown = false;
        m_PointerData = null;
        // Is someone listening for this event? 
        if (Up_Evt != null)
        {
            Up_Evt(i_EventData);
        }
    }

    /// <summary>
    /// Method called by UGUI on a click and check if it is a Tap.
    /// </summary>
    /// <param name="i_EventData">A reference on the actual data</param>
    public void OnPointerClick(PointerEventData i_EventData)
    {
        if(!CheckMultiTouch(i_EventData))
        {
            return;
        }

        // Both limits are inclusive. For example, a release 6 px right and 8 px up gives 100,
        // which still counts as a tap.
        if ((i_EventData.position - m_DownPosition).sqrMagnitude <= MaxTapDistance // If the delta position is small
            && (Time.time - m_DownTime) <= MaxTapTime)                             // And if the amount of time pressing the screen is small
        {
            // Then it's a tap
            // Is someone listening for this event? 
            if (Tap_Evt != null)
            {
                Tap_Evt(i_EventData);
            }
        }
    }

    /// <summary>
    /// Method called by UGUI when the user's finger start a drag on the touchscreen.
    /// </summary>
    /// <param name="i_EventData">A reference on the actual data</param>
    public void OnBeginDrag(PointerEventData i_EventData)
    {
        if (!CheckMultiTouch(i_EventData))
        {
            return;
        }
        // Is someone listening for this event? 
        if (BeginDrag_Evt != null)
        {
            BeginDrag_Evt(i_EventData);
        }
    }

    /// <summary>
    /// Method called by UGUI when the user's finger move across the touchscreen.
    /// </summary>
    /// <param name="i_EventData">A reference on the actual data</param>
    public void OnDrag(PointerEventData i_EventData)
    {
        if (!CheckMultiTouch(i_EventData))
        {
            return;
        }
        // Is someone listening for this event? 
        if (Drag_Evt != null)
        {
            Drag_Evt(i_EventData);
        }
    }

    /// <summary>
    /// Method called by UGUI when the user's finger stop moving across the touchscreen.
    /// </summary>
    /// <param name="i_EventData">A reference on the actual data</param>
    public void OnEndDrag(PointerEventData i_EventData)
    {
        if (!CheckMultiTouch(i_EventData))
        {
            return;
        }
        // Is someone listening for this event? 
        if (EndDrag_Evt != null)
        {
            EndDrag_Evt(i_EventData);
        }
    }

    /// <summary>
    /// Get if the input data is valid based on our Multitouch state.
    /// This ensure that most of UI isn't responding to multiple inputs at the same time
    /// </summary>
    /// <param name="i_EventData">PointerEventData to retrieve the pointer</param>
    /// <returns>True if we can process the event data, false if its been taken already</returns>
    public bool CheckMultiTouch(PointerEventData i_EventData)
    {
        // In single-touch mode only pointer ids below 1 pass. That is the first touch (id 0) and
        // mouse pointers, which use negative ids.
        if(m_IsMultiTouch || (!m_IsMultiTouch && i_EventData.pointerId < 1))
        {
            return true;
        }
        return false;
    }
}
