/*
 * Drives the circuit editor camera in orthographic or perspective mode. Drag and tap events from
 * FingerInput are subscribed only after the loading window closes. Dragging pointers are tracked
 * in m_Pointers: one pointer pans over the ground and two or more rotate and pinch-zoom. UI
 * controls call Move, SetZoomDelta and SetZoomPercent. A state machine with the single Normal
 * state routes FixedUpdate to smoothing and bounds handling and LateUpdate to touch handling. The
 * camera position is kept inside a box that is interpolated between a min-zoom box and a max-zoom
 * box by the current zoom fraction.
 */
using DRAVATRO;
using UnityEngine;
using UnityEngine.EventSystems;
using System;
using TMPro;
using System.Collections.Generic;
using UnityStandardAssets.CrossPlatformInput;

public class CircuitEditorCamera : Singleton<CircuitEditorCamera> {

    public enum CameraType
    {
        Ortographic,
        Perspective
    }
    public CameraType m_CameraType;

    [Header("Follow")]
    public Transform m_Target;
    public Vector3 m_Offset;
    public GameObject m_DummyRaycastY;
    public Vector3 m_OrientationRaycast;
    public LayerMask m_MaskRaycast;
    [Header("Input")]
    public FingerInput m_Input;
    public float m_Height;
    private PhysicsRaycaster m_Raycaster;
    [Header("Mask")]
    public LayerMask m_DragMask;
    public LayerMask m_NormalMask;

    /// <summary>
    /// When false, drags are ignored and any tracked pointers are dropped on the next LateUpdate.
    /// </summary>
    private bool m_UseTouchInput = true;

    /// <summary>
    /// Pointers currently dragging over ground; their count selects between panning (one) and
    /// rotate/pinch (two or more).
    /// </summary>
    private List<PointerEventData> m_Pointers = new List<PointerEventData>();
    private List<RaycastResult> m_RaycastResults = new List<RaycastResult>();
    [Header("Camera Interface Movements")]
    public float m_UIMoveSpeed = 5f;
    public float m_UIZoomSpeed = 5f;
    [Header("Movement")]
    public float m_ZoomSpeed = 0.5f;
    public float m_ZoomMin = 10f;
    public float m_ZoomMax = 50f;
    public float m_InitialZoom = 25f;
    public float m_ImpulseForce = 0.95f;
    public int m_ImpulseSpeed = 4;

    [Header("Zoom Perspective")]
    public float m_ZoomMinPerspective = 10f;
    public float m_ZoomMaxPerspective = 50f;
    public float m_InitialZoomPerspective = 25f;
    [HideInInspector]
    public float m_CurrentZoom = 10f;

    private float m_SizeVelocity;
    /// <summary>
    /// Ground point hit by the camera's forward ray; Rotate orbits around it.
    /// </summary>
    private Vector3 m_CameraCentralPoint;

    public float m_SmoothTime = 0.3f;
    public float m_Zoom = 4f;

    private bool m_Moving;
    private float m_PreviousDistance;
    /// <summary>
    /// World point under the panning finger on the previous frame, shifted by however far the
    /// camera itself moved.
    /// </summary>
    private Vector3 m_PreviousPoint;

    [Header("Cameras")]
    public float m_OutsideVisible = 10f;
    public float m_OutsideVisiblePerspectiveMin = 20f;
    public float m_OutsideVisiblePerspectiveMax = 20f;
    public Vector2 m_OffsetVisible = Vector2.zero;
    public float m_OffsetVisiblePerspectiveMin = -7.5f;
    public float m_OffsetVisiblePerspectiveMax = -40f;
    public List<Camera> m_Cameras;
    /// <summary>
    /// Allowed camera region for the current zoom, interpolated each tick between m_MinBounds (zoom
    /// fraction 0) and m_MaxBounds (zoom fraction 1).
    /// </summary>
    private Bounds m_CurrentBounds = new Bounds();
    private Bounds m_MinBounds = new Bounds();
    private Bounds m_MaxBounds = new Bounds();
    private Transform m_Transform;

    private bool m_DoImpulse = false;
    private float m_TotalImpulse = 0f;
    private Vector3 m_ImpulseDirection;

    public Camera MainCam
    {
        // Null when no cameras are assigned.
        get{ return (m_Cameras.Count > 0) ? m_Cameras[0] : null; }
    }

    private Vector2 m_CenterPosition;
    private Vector2 m_LastRotationPosition;
    private float m_Rotation;
    private Vector3 m_Cross;
    private bool m_Rotating;

    #region States
    public enum States{
        Normal,
    }
    private StateMachine m_SM = new StateMachine();
    #endregion

    private List<float> m_LastMovementMagnitudes = new List<float>();
    private float m_TimerMagnitude = 0.7f;
    public override void Awake()
    {
        base.Awake(); 
        m_Transform = transform;
        // The input handlers are hooked up only in LoadingWindowClosed, so drags during loading
        // are not seen.
        LoadingWindow.m_CloseCallback += LoadingWindowClosed;

        m_Raycaster = GetComponent<PhysicsRaycaster>();

        // In perspective mode the zoom value is the camera height, so an initial zoom of 25 places
        // every camera at (-55, 25, -80).
        if(m_CameraType == CameraType.Perspective)
        {
            m_CurrentZoom = m_InitialZoomPerspective;
            foreach (Camera l_Cam in m_Cameras)
            {
                l_Cam.transform.position = new Vector3(-55,m_CurrentZoom,-80);
                l_Cam.orthographic = false;
                l_Cam.fieldOfView = 40;
                l_Cam.nearClipPlane = 5;
                l_Cam.farClipPlane = 1000;
            }
        }else
        {
            m_CurrentZoom = m_InitialZoom;

            foreach (Camera l_Cam in m_Cameras)
            {
                // In orthographic mode the zoom value is the orthographic size itself.
                l_Cam.orthographicSize = m_CurrentZoom;
            }
        }
        InitiateStateMachine();
        m_CenterPosition = new Vector2(Screen.width / 2, Screen.height / 2);
    }
    private void LoadingWindowClosed()
    {
        m_Input.BeginDrag_Evt += DragStart;
        m_Input.EndDrag_Evt += DragEnd;
        m_Input.Down_Evt += PointerDown;
        m_Input.Tap_Evt += PointerDown;
    }

    private void InitiateStateMachine()
    {
        m_SM.AddState((int)States.Normal);



        m_SM.AddCallback((int)States.Normal, StateMachine.CallbackType.FIXED_UPDATE, FixedUpdateTransition);
        m_SM.AddCallback((int)States.Normal, StateMachine.CallbackType.LATE_UPDATE,LateUpdateNormal);
        m_SM.SetState((int)States.Normal);
    }
    void Start()
    {
        SetBounds();
    }

    /// <summary>
    /// Rebuilt at start and after each Rotate. In orthographic mode, a 100-unit grid with
    /// m_OutsideVisible 10 and m_ZoomMin 10 gives a min box 100 wide. With m_ZoomMax 50 the max box
    /// is 60 wide, and on a 16:9 screen its Z size is 100 + (10 - 50) * 1.78, about 28.9.
    /// </summary>
    void SetBounds()
    {
        float l_MaxX = GridController.m_TileSize * GridController.m_GridX;
        float l_MaxZ = GridController.m_TileSize * GridController.m_GridZ;

        float l_MinBoundsSizeX;
        float l_MinBoundsSizeZ;
        float l_MaxBoundsSizeX;
        float l_MaxBoundsSizeZ;
        if (m_CameraType == CameraType.Ortographic)
        {
            l_MinBoundsSizeX = l_MaxX + m_OutsideVisible - m_ZoomMin;
            l_MinBoundsSizeZ = l_MaxZ + (m_OutsideVisible - m_ZoomMin) * ((float)Screen.width / (float)Screen.height);
            l_MaxBoundsSizeX = l_MaxX + m_OutsideVisible - m_ZoomMax;
            l_MaxBoundsSizeZ = l_MaxZ + (m_OutsideVisible - m_ZoomMax) * ((float)Screen.width / (float)Screen.height);
            m_MinBounds = new Bounds(new Vector3(m_OffsetVisible.x, m_Transform.position.y, m_OffsetVisible.y), new Vector3(l_MinBoundsSizeX, 0, l_MinBoundsSizeZ));
            m_MaxBounds = new Bounds(new Vector3(m_OffsetVisible.x / 50, m_Transform.position.y, m_OffsetVisible.y / 50), new Vector3(l_MaxBoundsSizeX, 0, l_MaxBoundsSizeZ));
        }
        else
        {
            Vector3 l_OffsetMin = Vector3.zero;
            Vector3 l_OffsetMax = Vector3.zero;
            // Horizontal view direction, so the perspective boxes are shifted along where the
            // camera looks rather than along a fixed world axis.
            Vector3 l_Forwards = transform.forward;
            l_Forwards.y = 0;
            l_Forwards = l_Forwards.normalized;
            l_OffsetMin.x = m_OffsetVisiblePerspectiveMin * l_Forwards.x;
            l_OffsetMin.z = m_OffsetVisiblePerspectiveMin * l_Forwards.z;
            l_OffsetMax.x = m_OffsetVisiblePerspectiveMax * l_Forwards.x;
            l_OffsetMax.z = m_OffsetVisiblePerspectiveMax * l_Forwards.z;
            l_MinBoundsSizeX = l_MaxX + m_OutsideVisiblePerspectiveMin - (m_ZoomMinPerspective / 10);
            l_MinBoundsSizeZ = l_MaxZ + ((m_OutsideVisiblePerspectiveMin) - (m_ZoomMinPerspective / 10)) * ((float)Screen.width / (float)Screen.height);
            l_MaxBoundsSizeX = l_MaxX + m_OutsideVisiblePerspectiveMax - m_ZoomMaxPerspective/4;
            l_MaxBoundsSizeZ = l_MaxZ + ((m_OutsideVisiblePerspectiveMax) - (m_ZoomMaxPerspective / 4)) * ((float)Screen.width / (float)Screen.height);
            // Both perspective boxes are centred vertically in the zoom range and span it, so with
            // a range of 10 to 50 the centre y is 30 and the height 40, covering every allowed
            // camera height. The max box is shifted twice its offset and shrunk to 70%; the min
            // box uses half its offset and grows by 5%.
            m_MinBounds = new Bounds(new Vector3(l_OffsetMin.x / 2, m_ZoomMinPerspective+(m_ZoomMaxPerspective-m_ZoomMinPerspective)/2, l_OffsetMin.z / 2), new Vector3((l_MinBoundsSizeX)*1.05f, m_ZoomMaxPerspective - m_ZoomMinPerspective, (l_MinBoundsSizeZ) * 1.05f));
            m_MaxBounds = new Bounds(new Vector3(l_OffsetMax.x * 2, m_ZoomMinPerspective+(m_ZoomMaxPerspective-m_ZoomMinPerspective)/2, l_OffsetMax.z * 2), new Vector3((l_MaxBoundsSizeX)*.7f, m_ZoomMaxPerspective - m_ZoomMinPerspective, (l_MaxBoundsSizeZ) *.7f));
        }
        // Copy rather than alias, because Bounds is a struct and the current box is then changed
        // on its own.
        m_CurrentBounds = new Bounds(m_MinBounds.center, m_MinBounds.size);
    }

    /// <summary>
    /// Only sets the target; FixedUpdateTransition smooths the cameras toward it.
    /// </summary>
    public void SetCurrentZoomToRaceHeight()
    {
        if (m_CameraType == CameraType.Ortographic)
        {
            m_CurrentZoom = m_Zoom;
        }
        else
        {
            m_CurrentZoom = m_Height;
        }
    }
    
    public void SetZoomPercent(float i_Percent)
    {
        // Always uses the perspective range, and Mathf.Lerp clamps the percent, so 0.5 with a
        // range of 10 to 50 gives 30.
        m_CurrentZoom = Mathf.Lerp(m_ZoomMinPerspective, m_ZoomMaxPerspective, i_Percent);
        SetZoom();
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
        LoadingWindow.m_CloseCallback -= LoadingWindowClosed;
        // Removing a handler that was never added is a no-op, so this is fine even if the loading
        // window never closed.
        m_Input.BeginDrag_Evt -= DragStart;
        m_Input.EndDrag_Evt -= DragEnd;
        m_Input.Down_Evt -= PointerDown;
        m_Input.Tap_Evt -= PointerDown;
    }
    public void ReleaseInputs()
    {
        // Stops panning and pinching; the raycaster keeps whatever mask it last had.
        m_Pointers.Clear();
    }
    public void Move(Vector2 i_Move)
    {
        // Input is rotated by a fixed 45 degrees about Y, whatever the camera yaw, so (1, 0) at
        // speed 5 moves about (3.54, 0, -3.54).
        Vector3 l_Target = Quaternion.Euler(0, 45, 0) * new Vector3(i_Move.x, 0, i_Move.y) * m_UIMoveSpeed;
        Vector3 l_Res = m_Transform.position + l_Target;
        
        if (!m_CurrentBounds.Contains(l_Res))
        {
            l_Res = m_CurrentBounds.ClosestPoint(l_Res);
        }
        m_Transform.position = l_Res;
        // The ground point is sampled after moving, so Rotate pivots around the point now in view.
        SetCameraTarget();
    }

    public void SetCameraTarget()
    {
        RaycastHit l_Hit;
        // Limited to twice m_ZoomMax; when nothing on the drag mask is hit, the previous pivot is
        // kept.
        if (Physics.Raycast(m_Transform.position, m_Transform.forward, out l_Hit, m_ZoomMax*2f, m_DragMask))
        {
            m_CameraCentralPoint = l_Hit.point;
        }
    }

    public void SetZoomDelta(float i_Delta)
    {

        // Scaled by frame time so that a control calling this every frame zooms at a steady rate,
        // then clamped to the perspective range.
        float l_Zoomamount = i_Delta * m_ZoomSpeed * Time.deltaTime;
        m_CurrentZoom = Mathf.Clamp(m_CurrentZoom + l_Zoomamount, m_ZoomMinPerspective, m_ZoomMaxPerspective);
        SetZoom();
    }
    public void SetZoom()
    {
        CircuitEditorWindow window = DRAVATRO.Singleton<WindowManager>.Instance.GetWindow(WindowID.ID.CircuitEditorWindow) as CircuitEditorWindow;
        if (window != null)
        {
            // Normalised to 0..1; a zoom of 30 in a range of 10 to 50 puts the slider at 0.5.
            float l_SliderPoint = (m_CurrentZoom - m_ZoomMinPerspective) / (m_ZoomMaxPerspective - m_ZoomMinPerspective);
            window.SetSliderPosition(l_SliderPoint);
        }
        Vector3 l_Target = m_Transform.position;
        l_Target.y = m_CurrentZoom;

        Vector3 l_Forwards = m_Transform.forward;
        l_Forwards.y = 0;
        l_Forwards = l_Forwards.normalized;
        // The camera slides along its flattened forward by 0.7 times the height change: dropping
        // from 30 to 20 moves it 7 units forward, so the view keeps roughly the same ground in
        // front.
        l_Target = l_Target + l_Forwards * -(l_Target.y - transform.transform.position.y) * .7f;
        if (m_Transform.position.y > l_Target.y)
        {
            HandleZoomSound(true);
        }
        else if (m_Transform.position.y < l_Target.y)
        {
            HandleZoomSound(false);
        }
        m_Transform.position = l_Target;

        // GetZoom reads the position set just above in perspective mode, so the bounds match the
        // new height before clamping.
        m_CurrentBounds.center = Vector3.Lerp(m_MinBounds.center, m_MaxBounds.center, GetZoom());
        m_CurrentBounds.size = Vector3.Lerp(m_MinBounds.size, m_MaxBounds.size, GetZoom());

        if (!m_CurrentBounds.Contains(m_Transform.position))
        {
            m_Transform.position = m_CurrentBounds.ClosestPoint(m_Transform.position);
        }

        SetCameraTarget();
    }

    public void Rotate(float i_angle)
    {
        // Bounds are rebuilt because the perspective offsets depend on the forward direction; this
        // resets the current box to the min box until the next zoom update.
        m_Transform.RotateAround(m_CameraCentralPoint, Vector3.up, i_angle);
        SetBounds();
    }

    public void HandleZoomSound(bool i_ZoomIn)
    {
        if (i_ZoomIn)
        {
        }
        else
        {
        }
    }
    /// <summary>
    /// 0 at minimum zoom and 1 at maximum. Orthographic mode uses the target zoom, while
    /// perspective uses the actual camera height, so it follows the smoothed motion.
    /// </summary>
    public float GetZoom()
    {
        if (m_CameraType == CameraType.Ortographic)
        {
            return (m_CurrentZoom - m_ZoomMin) / (m_ZoomMax - m_ZoomMin);
        }
        else
        {
            return (m_Transform.position.y - m_ZoomMinPerspective) / (m_ZoomMaxPerspective - m_ZoomMinPerspective);
        }
    }

    private void PointerDown(PointerEventData i_Data)
    {
        // Acts only when no piece is held under the pointer; it stops any impulse, hides the HUD
        // and highlight, and deselects the active piece. Taps are routed here too.
        if (CircuitPieceHud.Exists() && GridController.Exists() && PieceConstruct.m_MouseDownPiece == null)
        {
            m_DoImpulse = false;
            CircuitPieceHud.Instance.HideHud(true, false);
            GridController.Instance.HideHighlight();
            if (PieceConstruct.m_PieceConstructActive != null)
                PieceConstruct.m_PieceConstructActive.SetPieceActive(false);
            PieceConstruct.m_PieceConstructActive = null;
        }

    }

    public void DragStart(PointerEventData i_Data)
    {
        if (!m_UseTouchInput)
            return;
        m_TimerMagnitude = 0;
        // Restricted to the drag mask while dragging, so raycasts hit the ground layer; DragEnd
        // restores the normal mask once every pointer is released.
        m_Raycaster.eventMask = m_DragMask;
        m_RaycastResults.Clear();
        m_Raycaster.Raycast(i_Data, m_RaycastResults);
        // Takes the first hit as the pointer's raycast; with no ground under the pointer there is
        // nothing to pan against, so the pointer is not tracked.
        if (m_RaycastResults.Count == 0) return;
        // Stored so GetWorldPos can use this hit without raycasting again.
        i_Data.pointerCurrentRaycast = m_RaycastResults[0];
        m_Pointers.Add(i_Data);
        if (m_Pointers.Count == 1)
        {
        }
        else
        {
            // A second pointer stops panning, so returning to one pointer re-anchors
            // m_PreviousPoint instead of jumping.
            m_Moving = false;
        }
    }

    public void DragEnd(PointerEventData i_Data)
    {
        int l_PreviousCount = m_Pointers.Count;
        if (m_Pointers.Contains(i_Data))
        {
            m_Pointers.Remove(i_Data);
        }
        

        m_TotalImpulse = 0;
        foreach (float m_LastMovementMagnitude in m_LastMovementMagnitudes)
        {
            m_TotalImpulse += m_LastMovementMagnitude;
        }

        // The summed recent magnitudes are capped to 0..20.
        m_TotalImpulse = Mathf.Clamp(m_TotalImpulse,0,20f);

        m_LastMovementMagnitudes.Clear();
        m_DoImpulse = true;
        m_TimerMagnitude = 0;

        int l_CurrentCount = m_Pointers.Count;

        // Panning continues only if exactly one pointer was tracked before and after. Going from 2
        // to 1 leaves m_Moving false, so the remaining finger is re-anchored next frame.
        if (l_CurrentCount == 1 && l_PreviousCount == 1)
        {
            m_Moving = true;
        }
        else
            m_Moving = false;
        if (m_Pointers.Count == 0)
        {
            m_Raycaster.eventMask = m_NormalMask;
        }
    }

    private void FixedUpdateTransition()
    {
        if (m_CameraType == CameraType.Ortographic)
        {
            foreach (Camera l_Cam in m_Cameras)
            {
                // The velocity field is shared by all cameras. Time.deltaTime here is the fixed
                // timestep.
                l_Cam.orthographicSize = Mathf.SmoothDamp(l_Cam.orthographicSize, m_CurrentZoom, ref m_SizeVelocity, m_SmoothTime * 1.5f);
            }
        }
        else
        {
            Vector3 l_Target = m_Transform.position;
            l_Target.y = m_CurrentZoom;

            Vector3 l_Forwards = m_Transform.forward;
            l_Forwards.y = 0;
            l_Forwards = l_Forwards.normalized;
            // The same target SetZoom computes, but the cameras lerp toward it at three times the
            // fixed timestep per tick instead of snapping.
            l_Target = l_Target + l_Forwards * -(l_Target.y - transform.transform.position.y) * .7f;
            foreach (Camera l_Cam in m_Cameras)
            {
                l_Cam.transform.position = Vector3.Lerp(l_Cam.transform.position, l_Target, Time.deltaTime * 3f);
            }
        }
        m_CurrentBounds.center = Vector3.Lerp(m_MinBounds.center, m_MaxBounds.center, GetZoom());
        m_CurrentBounds.size = Vector3.Lerp(m_MinBounds.size, m_MaxBounds.size, GetZoom());

        
        if (!m_CurrentBounds.Contains(m_Transform.position))
        {
            // Pulls the camera back at 3 units per second. While it is more than 0.1 away, the
            // tick ends here and the zoom resync below is skipped.
            m_Transform.position = Vector3.MoveTowards(m_Transform.position, m_CurrentBounds.ClosestPoint(m_Transform.position), Time.deltaTime * 3f);
            if (Vector3.Distance(m_Transform.position, m_CurrentBounds.ClosestPoint(m_Transform.position)) > 0.1f)
            {
                return;
            }
        }
        // While dragging, the target zoom follows the actual size or height, so smoothing does not
        // fight the pinch.
        if (m_Pointers.Count > 0)
        {
            if (m_CameraType == CameraType.Ortographic)
            {
                m_CurrentZoom = m_Transform.GetComponent<Camera>().orthographicSize;
            }
            else
            {
                m_CurrentZoom = m_Transform.position.y;
            }
        }
    }

    private void LateUpdateNormal()
    {

        if (!m_UseTouchInput && m_Pointers.Count > 0)
        {
            m_Pointers.Clear();
        }

        // Drops the oldest recorded magnitude roughly every 0.8 seconds.
        if (m_TimerMagnitude <= 0 && m_LastMovementMagnitudes.Count>0)
        {
            m_LastMovementMagnitudes.RemoveAt(0);
            m_TimerMagnitude = 0.8f + m_TimerMagnitude;
        }
        if (m_DoImpulse && m_TotalImpulse>0)
        {
            if (m_TimerMagnitude <= 0)
            {
                m_ImpulseDirection.y = 0;
                m_TimerMagnitude = 0.1f;
            }
            m_TimerMagnitude -= Time.deltaTime;
            // The impulse decays 3% per frame, so 20 falls to about 14.7 after 10 frames.
            m_TotalImpulse = m_TotalImpulse*0.97f;
        }

        m_TimerMagnitude -= Time.deltaTime;
        if (m_Pointers.Count == 1)
        {
            UnityEngine.Vector3 l_CurrentPoint = GetWorldPos(m_Pointers[0]);
            if (m_Moving)
            {
                Vector3 l_LastTargetPoint = m_Transform.position;
                Vector3 l_PointOffset = l_CurrentPoint;
                // The camera moves by how far the ground point under the finger shifted, so that
                // point stays under the finger: if the point goes from x 10 to x 12, the camera
                // moves 2 units in -x.
                Vector3 l_ResPoint = l_LastTargetPoint + (m_PreviousPoint - l_PointOffset);
                if (!m_CurrentBounds.Contains(l_ResPoint))
                {
                    l_ResPoint = m_CurrentBounds.ClosestPoint(l_ResPoint);
                }
                l_ResPoint.y = m_Transform.position.y;
                m_Transform.position = l_ResPoint;
                // Shifting by the camera's actual movement, which is reduced if clamped, predicts
                // where a still finger will hit next frame, so it causes no further motion.
                m_PreviousPoint = l_PointOffset + (l_ResPoint - l_LastTargetPoint);

            }
            else
            {
                m_Moving = true;
                m_PreviousPoint = l_CurrentPoint;
            }
        }
        else if (m_Pointers.Count >= 2)
        {
            DetectTouchMovement.Calculate();
            if (Mathf.Abs(DetectTouchMovement.turnAngleDelta) > 0)
            {
                Rotate(DetectTouchMovement.turnAngleDelta);
            }

            if (Mathf.Abs(DetectTouchMovement.pinchDistanceDelta) > 0)
            {
                // Negated and not scaled by time, unlike SetZoomDelta: a positive pinch delta
                // lowers the zoom.
                float l_Zoomamount = -DetectTouchMovement.pinchDistanceDelta * m_ZoomSpeed;
                m_CurrentZoom = Mathf.Clamp(m_CurrentZoom + l_Zoomamount, m_ZoomMinPerspective, m_ZoomMaxPerspective);
                SetZoom();
            }
        }
        else
        {
            m_Rotating = false;
        }
    } 

    private void FixedUpdate()
    {
        // The frame callbacks are forwarded to the state machine, so only the current state's
        // handlers run.
        m_SM.OnFixedUpdate();
    }

    private void LateUpdate()
    {
        m_SM.OnLateUpdate();
    }

    private Vector3 GetWorldPos(PointerEventData i_EventData)
    {
        // Raycasts again with this camera's raycaster when the stored hit came from another
        // module, and uses the first result.
        if (i_EventData.pointerCurrentRaycast.module != m_Raycaster)
        {
            m_RaycastResults.Clear();
            m_Raycaster.Raycast(i_EventData, m_RaycastResults);
            return m_RaycastResults[0].worldPosition;
        }

        return i_EventData.pointerCurrentRaycast.worldPosition;
    }

    void OnDrawGizmos()
    {
        // Gray is the current box, white the min-zoom box and black the max-zoom box.
        Gizmos.color = Color.gray;
        Gizmos.DrawWireCube(m_CurrentBounds.center, m_CurrentBounds.size); ;
        Gizmos.color = Color.white;
        Gizmos.DrawWireCube(m_MinBounds.center, m_MinBounds.size);
        Gizmos.color = Color.black;
        Gizmos.DrawWireCube(m_MaxBounds.center, m_MaxBounds.size);
        if (m_Target != null)
        {
            Gizmos.DrawRay(m_Target.position, m_OrientationRaycast);
        }
    }
}
