/*
 * Turns a Unity ScrollRect into a paged carousel that snaps its content so one child panel sits at
 * the center of this rect. Panels are the content's direct children with an active LayoutElement.
 * Update works out which panel is nearest, commits it once the scroll has slowed below a speed
 * threshold, and lerps the content toward that panel's centered position. The drag callbacks only
 * set flags (dragging, reposition, out of bounds), and Update reads them to choose between
 * following the finger and snapping. Page dots, arrow visibility, a scroll sound and
 * m_OnPanelChanged are all driven from the panel index.
 */
using DRAVATRO.Audio;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections.Generic;

namespace DRAVATRO.UI
{
    public class ScrollRectHelper : ScrollSelectables, IDragHandler
    {
        /// <summary>
        /// Picks one row of the three value arrays below in Awake, setting how fast the content
        /// must slow before it snaps, how quickly it lerps and how much velocity each Move keeps.
        /// </summary>
        public enum Focus
        {
            NoFocus,
            SlowFocus,
            FastFocus
        }

        /// <summary>
        /// Invoked from Update when a finished drag settles on a panel other than the one it
        /// started on; SetPanel, GoToNext and GoToPrevious do not invoke it.
        /// </summary>
        public System.Action<int, int>  m_OnPanelChanged;   // Old then New

        /// <summary>
        /// Seconds since OnBeginDrag under which a small drag still counts as a flick to the
        /// neighbouring panel in GetCurrentPanel.
        /// </summary>
        private const float             m_WaitBeforePageSwap        = 0.15f;

        [Header("Scroll Rect Helper")]
        public Focus                    m_ScrollType;

        [Header("Optimize")]
        [Tooltip("This will reduce the number of redraws for the whole UI.")]
        public bool                     m_AddCanvas;       

        [Tooltip("When checked the panels will be recalculated every frame, otherwise call ForceUpdate()")]
        public bool                     m_RuntimeUpdate;

        [Header("Dots")]
        public GameObject               m_Dot = null;
        public Sprite                   m_SelectedDot   = null;
        public Sprite                   m_UnselectedDot = null;

        [Header("Arrows")]
        public GameObject               m_LeftArrow  = null;
        public GameObject               m_RightArrow = null;

        [Header("Sounds")]
        [Attribute.Enum(typeof(AudioID_Global), true, AudioID_Global.NONE)]
        public string m_ScrollSound;

        [Tooltip("If timer < TimerThreshold, percentage distance at which the current panel will change to the next panel. Otherwise 50%.")]
        [Range(0.0f, 1.0f)]
        public float m_PercentagePageSwap       = 0.02f;

        /// <summary>
        /// Stays true until the first frame a drag is seen, and while true Update keeps pinning the
        /// content to the current panel whatever the velocity.
        /// </summary>
        private bool                    m_InitialClip = true;
        private bool                    m_UpdateOnce;
        /// <summary>
        /// Only the three drag callbacks honour this; SetPanel and the Go methods still move the
        /// content while locked.
        /// </summary>
        private bool                    m_Lock;
        /// <summary>
        /// While false, Move jumps straight to the target; a non-instant SetPanel or any drag sets
        /// it, after which movement is lerped.
        /// </summary>
        private bool                    m_Initialized;
        private int                     m_LastElementCount = -1;
        private float                   m_ScrollingSpeed    = 5.0f;
        private float                   m_VelocityMultiplier = 1.0f;
        /// <summary>
        /// Each array holds the squared-velocity threshold, the lerp speed and the per-Move
        /// velocity multiplier, in that order.
        /// </summary>
        private readonly float[]        m_NoFocusValues     = { 0.0f, 0.0f, 0.00f };
        /// <summary>
        /// A threshold of 10000 on sqrMagnitude means the content snaps once its speed drops below
        /// 100 units per second.
        /// </summary>
        private readonly float[]        m_SlowFocusValues   = { 10000.0f, 2.0f, 1.00f };
        /// <summary>
        /// An infinite threshold makes every frame count as slow, so FastFocus always snaps and
        /// each Move keeps only 20% of the velocity.
        /// </summary>
        private readonly float[]        m_FastFocusValues   = { Mathf.Infinity, 6.5f, 0.20f };

        private bool                    m_Dragging;
        /// <summary>
        /// Set by OnEndDrag and cleared when Update commits the panel the drag landed on.
        /// </summary>
        private bool                    m_Reposition;
        /// <summary>
        /// Set when the content ends a drag or settles past its scroll limits; it stops snapping
        /// and clamping so the ScrollRect can bounce back on its own, until the next drag or
        /// SetPanel.
        /// </summary>
        private bool                    m_WasOutOfBounds;
        private float                   m_VelocityThreshold;

        public   int CurrentPanel { get { return m_CurrentPanel; } }
        /// <summary>
        /// Captured in OnBeginDrag so the panel-changed callback can report where the drag started.
        /// </summary>
        private  int m_PreviousPanel  = 0;
        private  int m_CurrentPanel   = 0;
        /// <summary>
        /// Panel the scroll currently points at, which may differ from m_CurrentPanel until it is
        /// committed; OnBeginDrag sets it to -1 so the first comparison after a drag starts plays
        /// no sound.
        /// </summary>
        private  int m_NextPanel      = 0;

        //Using timer to control next screen when swapping screens.
        private float                   m_TimerDrag         = 0;
        /// <summary>
        /// World-space center of this rect, the point each panel is snapped to.
        /// </summary>
        private Vector3                 m_MaskCenterPos     = Vector3.zero;
        private Vector3                 m_MaskWorldSize     = Vector3.zero;
        /// <summary>
        /// Content position that puts m_CurrentPanel at the mask center; Move lerps toward it.
        /// </summary>
        private Vector3                 m_TargetScrollPosition;

        private ScrollRect              m_ScrollRect        = null;
        private EventSelectable         m_LeftEvent         = null;
        private EventSelectable         m_RightEvent        = null;
        
        /// <summary>
        /// Image components of the page dots; entry 0 is m_Dot itself and the rest are its clones.
        /// </summary>
        private List<Image>             m_DotsList          = new List<Image>();
        private List<RectTransform>     m_Panels            = new List<RectTransform>();

        public ScrollRect               ScrollRect          { get { return m_ScrollRect; } }

        void Awake()
        {
            // RequireComponent on the base class keeps a ScrollRect on this object, so the
            // listener can be added here.
            m_ScrollRect = GetComponent<ScrollRect>();
            m_ScrollRect.onValueChanged.AddListener(OnValueChanged);

            if (m_LeftArrow != null && m_RightArrow != null)
            {
                // Each arrow's EventSelectable is looked up only when both arrows are assigned.
                m_LeftEvent  = m_LeftArrow.GetComponent<EventSelectable>();
                m_RightEvent = m_RightArrow.GetComponent<EventSelectable>();
            }

            // With NoFocus the threshold is 0, so sqrMagnitude is never below it. Update then
            // never commits or snaps after a drag, and only the dots and sound follow the scroll.
            switch (m_ScrollType)
            {
                case Focus.NoFocus:
                    m_VelocityThreshold         = m_NoFocusValues[0];
                    m_ScrollingSpeed            = m_NoFocusValues[1];
                    m_VelocityMultiplier        = m_NoFocusValues[2];
                    break;
                case Focus.SlowFocus:
                    m_VelocityThreshold         = m_SlowFocusValues[0];
                    m_ScrollingSpeed            = m_SlowFocusValues[1];
                    m_VelocityMultiplier        = m_SlowFocusValues[2];
                    break;
                case Focus.FastFocus:
                    m_VelocityThreshold         = m_FastFocusValues[0];
                    m_ScrollingSpeed            = m_FastFocusValues[1];
                    m_VelocityMultiplier        = m_FastFocusValues[2];
                    break;
            }

            // A nested Canvas keeps rebuilds of this subtree apart from the parent canvas, and its
            // own GraphicRaycaster lets the graphics under it still receive pointer events.
            if (m_AddCanvas)
            {
                var canvas = gameObject.AddComponent<Canvas>();
                canvas.overridePixelPerfect     = true;
                canvas.pixelPerfect             = false;
                gameObject.AddComponent<GraphicRaycaster>();
            }
        }

        protected virtual void Start()
        {
            // The mask values are read once here, so moving or resizing this rect later leaves
            // snapping aimed at the old center.
            var maskRect            = (RectTransform)transform;
            m_MaskCenterPos         = transform.position + (Vector3)maskRect.rect.center;
            m_MaskWorldSize         = maskRect.rect.size;
            m_MaskWorldSize.Scale(maskRect.lossyScale);

            CreatePanels();
            // Applies any panel stored by an early SetPanel call, now that panels exist; the
            // default i_Instant of true makes it a jump.
            SetPanelInternal(m_CurrentPanel);
        }

        protected void Update()
        {
            // Panels and dots are rebuilt every frame with m_RuntimeUpdate, otherwise only after
            // ForceUpdate.
            if (m_RuntimeUpdate || m_UpdateOnce)
            { 
                CreatePanels(); 
            }

            if (m_Panels.Count == 0)
            { 
                return; 
            }

            //Looking in wich panel we are
            if (!m_Dragging)
            {
                var lastPanel  = m_NextPanel;
                // Kept in lastPanel so the sound plays only when the pointed-at panel really
                // changes.
                m_NextPanel = GetCurrentPanel(m_CurrentPanel);

                // While the scroll is still fast, only dots and sound follow it; the panel is
                // committed once it slows below the threshold.
                if (m_ScrollRect.velocity.sqrMagnitude < m_VelocityThreshold)
                {
                    if (m_Reposition)
                    {
                        // Committing happens only once per drag, because m_Reposition is cleared
                        // right after.
                        m_CurrentPanel  = m_NextPanel;
                        if (m_PreviousPanel != m_CurrentPanel && m_OnPanelChanged != null)
                        {
                            //This change is sure if the panel really changes.
                            m_OnPanelChanged(m_PreviousPanel, m_CurrentPanel);
                        }
                        m_Reposition    = false;


                        // Check if we are out of the bounds
                        if (IsOutOfBounds())
                        { 
                            // Once past the limits, later commits and snapping wait for the
                            // ScrollRect's elastic return.
                            m_WasOutOfBounds    = true; 
                        }

                        if (m_WasOutOfBounds == false)
                        {
                            // Play feedback AFTER setting the new panel
                            if (m_NextPanel != lastPanel && lastPanel != -1)
                            {
                                Singleton<AudioManager>.Instance.Play(m_ScrollSound, null);
                            }

                            // Update Dots
                            UpdateDots(m_NextPanel);
                        }
                    }
                }
                else
                { 
                    // Fast scrolling after a drag still updates dots and plays the page sound as
                    // panels pass the center.
                    if (m_WasOutOfBounds == false)
                    {
                        if(m_NextPanel != lastPanel && lastPanel != -1)
                        {
                            Singleton<AudioManager>.Instance.Play(m_ScrollSound, null);
                        }
                        UpdateDots(m_NextPanel);
                    }
                }
            }
            else
            {
                // The first drag ends the initial pinning done by the m_InitialClip branch below.
                m_InitialClip = false;
            }

            //Lerping to the desired position, if needed
            SetPanelPercentage(m_CurrentPanel);
            // This keeps counting between drags; only OnBeginDrag resets it, so the flick window
            // covers the first 0.15 s of each drag.
            m_TimerDrag += Time.deltaTime;

            if (!m_WasOutOfBounds && !m_Dragging)
            {
                // Snapping waits for the slow-down threshold so an inertia scroll is not cut
                // short.
                if (m_ScrollRect.velocity.sqrMagnitude < m_VelocityThreshold)
                {
                    Move(!m_Initialized);
                }
            }

            // Keeps the start panel centered before any drag, even in NoFocus mode where the
            // branch above never moves.
            if(!m_WasOutOfBounds && !m_Dragging && m_InitialClip)
            {
                Move(!m_Initialized);
            }
        }

        /// <summary>
        /// With i_Instant the rebuild and a full Update run now instead of on the next frame.
        /// </summary>
        public void ForceUpdate(bool i_Instant)
        {
            m_UpdateOnce    = true;
            
            if (i_Instant)
            {
                Update();
            }
        }

        public void Lock(bool i_Lock)
        {
            m_Lock = i_Lock;
        }

        public void GoToPrevious(bool i_Instant = false)
        {
            SetPanel(m_CurrentPanel - 1, i_Instant);
        }

        public void GoToNext(bool i_Instant = false)
        {
            SetPanel(m_CurrentPanel + 1, i_Instant);
        }

        /// <summary>
        /// Out-of-range indices are clamped in SetPanelInternal, so GoToNext on the last panel
        /// stays there.
        /// </summary>
        public void SetPanel(int i_Panel, bool i_Instant = false)
        {
            // Leaving m_Initialized untouched on instant calls keeps later automatic moves instant
            // until the first animated one.
            if (!i_Instant)
                m_Initialized = true;

            m_WasOutOfBounds = false;
            SetPanelInternal(i_Panel, i_Instant);
        }

        private void Move(bool i_Instant = false)
        {
            // The lerp factor is the speed times the frame time, for example 6.5 * 0.016 ≈ 0.1, so
            // about a tenth of the remaining gap closes each frame; unscaled time keeps it moving
            // while the game is paused.
            m_ScrollRect.content.position   = Vector3.Lerp(m_ScrollRect.content.position, m_TargetScrollPosition, i_Instant ? 1.0f : m_ScrollingSpeed * Time.unscaledDeltaTime);
            // Scaling velocity here damps the ScrollRect's inertia toward zero while snapping;
            // NoFocus zeroes it at once.
            m_ScrollRect.velocity          *= m_VelocityMultiplier;
        }

        #region Support Methods
        private void CreatePanels()
        {
            // Only direct children of the content with a LayoutElement that does not ignore layout
            // become panels, in sibling order.
            m_Panels.Clear();
            var layoutElements  = new List<LayoutElement>();

            var children        = m_ScrollRect.content.transform;
            int childCount      = children.transform.childCount;
            for (int i = 0; i < childCount; i++)
            {
                var layout = children.GetChild(i).GetComponent<LayoutElement>();
                if (layout != null && layout.ignoreLayout == false)
                {
                    layoutElements.Add(layout);
                    m_Panels.Add(layout.GetComponent<RectTransform>());
                }
            }

            if (m_Dot != null)
            {
                // Removes dots beyond the new panel count from the end, for example going from 5
                // panels to 3 drops entries 4 and 3.
                for (int i = m_DotsList.Count - 1; i >= layoutElements.Count; i--)
                {
                    // The first dot is the template, kept for a later rebuild.
                    if (i > 0)
                        Destroy(m_DotsList[i].gameObject);
                    m_DotsList.RemoveAt(i);
                }
                // Active/Instantiate the rest of Dots
                for (int i = m_DotsList.Count; i < layoutElements.Count; i++)
                {
                    // The first dot reuses m_Dot and later ones are cloned next to it under the
                    // same parent, so sibling order matches panel order.
                    var dot = (i == 0) ? m_Dot : Instantiate(m_Dot, m_Dot.transform.parent);
                    m_DotsList.Add(dot.GetComponent<Image>());
                }

                UpdateDots(m_CurrentPanel);
            }

            // Stored for CanRebuildDots to compare against the next count.
            m_LastElementCount = layoutElements.Count;
            m_UpdateOnce = false;
        }

        private void ClearDots(int i_NumberElements)
        {
            // Trims the dot list to i_NumberElements entries the same way CreatePanels does,
            // keeping the m_Dot object itself.
            if (m_DotsList.Count > i_NumberElements)
            {
                for (int i = m_DotsList.Count - 1; i >= i_NumberElements; i--)
                {
                    // The first dot is the template, kept for a later rebuild.
                    if (i > 0)
                        Destroy(m_DotsList[i].gameObject);
                    m_DotsList.RemoveAt(i);
                }
            }
        }

        private bool CanRebuildDots(int i_ElementCount)
        {
            // True only when a dot template exists, the element count differs from the last
            // CreatePanels run and there are at least two elements.
            if (m_Dot != null && m_LastElementCount != i_ElementCount && i_ElementCount > 1)
            {
                return true;
            }
            return false;
        }

        // i_FirstRef - Just so that we dont execute too many recursions when panels are bellow the percentage
        private int GetCurrentPanel(int i_PanelRef, bool i_FirstRef = true)
        {
            // Returns the panel the scroll points at, starting from i_PanelRef and measuring how
            // far that panel sits from the mask center as a fraction of the gap to its neighbour.
            float pos           = 0.0f;
            float panelSize     = 0.0f;
            float panelSizeNext = 0.0f;
            float percentage    = 0.0f;

            if (m_Panels.Count == 0)
            {
                return 0;
            }
            
            if (m_ScrollRect.horizontal)
            {
                // A positive pos means the reference panel sits right of center, so the content
                // has moved toward earlier panels.
                pos = m_Panels[i_PanelRef].position.x - m_MaskCenterPos.x;
                // While over-scrolled past either end, the first or last panel is returned
                // directly.
                if (m_ScrollRect.horizontalNormalizedPosition < 0.0f)
                {
                    return 0;
                }                 
                if (m_ScrollRect.horizontalNormalizedPosition > 1.0f)
                {
                    return m_Panels.Count - 1;
                }
            }
            else if (m_ScrollRect.vertical)
            {
                // Negated so that a positive pos again points toward earlier panels, with index 0
                // at the top.
                pos = -(m_Panels[i_PanelRef].position.y - m_MaskCenterPos.y);
                if (m_ScrollRect.verticalNormalizedPosition < 0.0f)
                {
                    return m_Panels.Count - 1;       // Inverted
                }
                // The 1.01 margin gives the top end a little slack before it counts as
                // over-scrolled.
                if (m_ScrollRect.verticalNormalizedPosition > 1.01f)
                {
                    return 0;
                }
            }

            // Gaps are clamped at the ends, so at panel 0 panelSize is 0 and the early return
            // keeps panel 0.
            panelSize       = Vector3.Distance(m_Panels[i_PanelRef].position,
                                               m_Panels[Mathf.Clamp(i_PanelRef - 1, 0, m_Panels.Count - 1)].position);
            panelSizeNext   = Vector3.Distance(m_Panels[i_PanelRef].position,
                                               m_Panels[Mathf.Clamp(i_PanelRef + 1, 0, m_Panels.Count - 1)].position);

            // Here we pass to the if or other
            if (pos >= 0.0f)
            {
                // Panel that goes to the left
                if (panelSize == 0.0f) // Empty Panel
                {
                    return i_PanelRef;
                }
                percentage = Mathf.Abs(pos) / panelSize;
            }
            else 
            {
                // Panel that goes to the right
                if (panelSizeNext == 0.0f) // Empty Panel
                {
                    return i_PanelRef;
                }
                percentage = Mathf.Abs(pos) / panelSizeNext;
            }

            // Further than one gap away means the neighbour is closer, so the search recurses from
            // it with i_FirstRef false. For example, panel 2 at 350 with gaps of 300 moves on to
            // panel 1 at 50.
            if (percentage > 1.0f)
            {
                // You can skip up to 1 panel
                return GetCurrentPanel(i_PanelRef - (int)Mathf.Sign(pos), false);
            }

            // A short, quick drag just past m_PercentagePageSwap counts as a page turn. For
            // example, with pos 30 and a gap of 300, 0.1 > 0.02 inside 0.15 s gives panel 2 - 1 =
            // 1; later the same pull keeps panel 2.
            if (i_FirstRef && percentage > m_PercentagePageSwap && m_TimerDrag < m_WaitBeforePageSwap || percentage > 2.5f)
            {
                return Mathf.Clamp(i_PanelRef - (int)Mathf.Sign(pos) * Mathf.CeilToInt(percentage),  0, m_Panels.Count - 1);
            }
            return i_PanelRef;
        }

        private void SetPanelPercentage(int i_Panel)
        {
            //Updates the new position for scroll to move.
            if (i_Panel < m_Panels.Count)
            {
                // Indices past the panel count leave the previous target in place.
                m_TargetScrollPosition = GetPos(i_Panel);
            }
        }

        private void SetPanelInternal(int i_Panel, bool i_Instant = true)
        {
            //Force updates from the code
            if (m_ScrollRect != null && m_Panels.Count > 0)
            {
                // The clamp keeps any requested index inside the panel range; clearing velocity
                // stops inertia from pulling the content away again.
                m_NextPanel              = Mathf.Clamp(i_Panel, 0, m_Panels.Count-1);
                m_CurrentPanel          = m_NextPanel;
                SetPanelPercentage(m_CurrentPanel);
                m_ScrollRect.velocity   = Vector3.zero;
                Move(i_Instant);
                UpdateDots(m_CurrentPanel);
            }
            else
            {
                // Without panels the index is only stored, and Start applies it after
                // CreatePanels.
                m_CurrentPanel = i_Panel;
            }
        }

        private Vector3 GetPos(int i_Index)
        {
            // The content is shifted by the gap between the panel and the mask center on each
            // scrolling axis, which lines that panel up with the center.
            var panelPos   = m_Panels[i_Index].position;
            var targetPos  = m_ScrollRect.content.transform.position; 

            // Calculate targetPosition
            if (m_ScrollRect.vertical)
                targetPos.y += m_MaskCenterPos.y - panelPos.y;
            if (m_ScrollRect.horizontal)
                targetPos.x += m_MaskCenterPos.x - panelPos.x;

            return targetPos;
        }

        private void UpdateDots(int i_Panel)
        {
            if (m_Dot != null)
            {
                for (int i = 0; i < m_DotsList.Count; i++)
                {
                    // Every dot other than i_Panel gets the unselected sprite, so an index of -1
                    // or past the end shows none selected.
                    m_DotsList[i].sprite = (i == i_Panel) ? m_SelectedDot : m_UnselectedDot;
                }
            }
        }

        /// <summary>
        /// Called from OnValueChanged, so arrow state follows every scroll change.
        /// </summary>
        private void UpdateArrows()
        {
            if (m_LeftArrow != null && m_RightArrow != null)
            {
                // Update Arrows
                if (m_Panels.Count > 0)
                {
                    float maxSizeMask, leftDist, rightDist;
                    if (m_ScrollRect.horizontal)
                    {
                        leftDist    = Mathf.Abs(m_Panels[0].position.x - m_MaskCenterPos.x);
                        rightDist   = Mathf.Abs(m_Panels[m_Panels.Count - 1].position.x - m_MaskCenterPos.x);
                        // An end panel whose center is more than half the mask away lies outside
                        // the view. For example, with a mask 800 wide the left arrow shows once
                        // panel 0 is over 400 from the center.
                        maxSizeMask = m_MaskWorldSize.x / 2;
                    }
                    else
                    {
                        leftDist    = Mathf.Abs(m_Panels[0].position.y - m_MaskCenterPos.y);
                        rightDist   = Mathf.Abs(m_Panels[m_Panels.Count - 1].position.y - m_MaskCenterPos.y);
                        maxSizeMask = m_MaskWorldSize.y / 2;
                    }

                    // When an EventSelectable is present only that component is toggled and the
                    // arrow stays visible; otherwise the whole arrow object is shown or hidden.
                    if (m_LeftEvent != null)
                    { m_LeftEvent.enabled = leftDist > maxSizeMask; } 
                    else
                    { m_LeftArrow.SetActive(leftDist > maxSizeMask); }
                    if (m_RightEvent != null)
                    { m_RightEvent.enabled = rightDist > maxSizeMask; }
                    else
                    { m_RightArrow.SetActive(rightDist > maxSizeMask); }
                }
            }
        }

        private bool IsOutOfBounds()
        {
            // Normalized positions leave 0..1 only during elastic overscroll, on either axis.
            if (m_ScrollRect.horizontalNormalizedPosition<0.0f || m_ScrollRect.horizontalNormalizedPosition>1.0f
                || m_ScrollRect.verticalNormalizedPosition<0.0f || m_ScrollRect.verticalNormalizedPosition>1.0f)
            {
                return true;
            }
            return false;
        }

        #endregion

        // Drag Interface
        public override void OnBeginDrag(PointerEventData i_Data)
        {
            if (m_Lock)
                return;

            // Restarts the flick window used by GetCurrentPanel.
            m_TimerDrag         = 0.0f;
            m_WasOutOfBounds    = false;

            // Sound
            m_PreviousPanel     = m_CurrentPanel;
            m_NextPanel         = -1;

            m_Dragging          =  true;
            // Any drag switches later snapping from instant to lerped.
            m_Initialized       =  true;
        }

        public virtual void OnDrag(PointerEventData i_Data)
        {
            if (m_Lock)
                return;

            var lastPanel = m_NextPanel;
            // Passing false turns off the quick-flick rule while the finger is down, so the dots
            // track whichever panel has crossed the center.
            m_NextPanel = GetCurrentPanel(m_CurrentPanel, false);
            if (m_NextPanel != lastPanel && lastPanel != -1)
            {
                Singleton<AudioManager>.Instance.Play(m_ScrollSound, null);
            }

            UpdateDots(m_NextPanel);
        }

        public override void OnEndDrag(PointerEventData i_Data)
        {
            if (m_Lock)
                return;

            m_Dragging          = false;
            // Update commits the new panel once the velocity drops below the threshold.
            m_Reposition        = true;

            if (IsOutOfBounds())
            { m_WasOutOfBounds  = true; }
        }

        private void OnValueChanged(Vector2 i_Position)
        {
            // It subscribes to the ScrollRect onValueChanged for correcting position if it has changed by other external force
            if (!m_Dragging && !m_WasOutOfBounds && !m_Reposition)
            {
                // When nothing else is moving the content, the position is clamped back into 0..1,
                // so outside pushes cannot leave it over-scrolled.
                i_Position.x = Mathf.Clamp(i_Position.x, 0, 1);
                i_Position.y = Mathf.Clamp(i_Position.y, 0, 1);
                m_ScrollRect.normalizedPosition = i_Position;
            }
            UpdateArrows();
        }
    }
}
