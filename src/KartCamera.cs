/*
 * Drives a chase camera that leaves its kart parent on start and, on every unpaused LateUpdate,
 * runs a three-state machine, places and turns the camera, and counts down the peril-animation
 * idle timer. The boost states blend target FOV and offset toward boost values until their timer
 * runs out. FollowCircuit then takes targets from the current piece's CircuitPieceCameraData.
 * ChangePieceCallback and BoostFXCallback feed in piece data and boost timing. Current FOV,
 * offsets and rotation offset ease toward those targets each frame, while SetCameraState drives a
 * separate Animator with triggers.
 */
using UnityEngine;
using DRAVATRO;

public class KartCamera : MonoBehaviour
{
	public enum CameraState
	{
		PowerUpBoost,
		CurveBoost,
		FollowCircuit
	};
	
	public enum AnimatorState
	{
		Idle,
		Blower,
		UpsideDown,
		Ram,
		Jump,
		Magnet,
		Bubble,
		Bump
	};
	
	StateMachine		m_SM;
	/// <summary>
	/// Set in Start, so it stays null until a camera has started, and the camera that started last
	/// wins.
	/// </summary>
	static KartCamera	m_Instance;
	
	public static KartCamera Instance
	{
		get{return m_Instance;}
	}
	/// <summary>
	/// The camera's rotation relative to the kart at start; SetCameraRotation applies it last on
	/// every frame.
	/// </summary>
	Quaternion			m_OriginalRotation;
	
	// Global Camera Variable
	Transform			m_Vehicle;
	Kart					m_VehicleScript;
	Camera				m_Camera;
	float				m_OriginFOV;
	float				m_CurrentFOV;
	float				m_WantedFOV;
	/// <summary>
	/// One rate for the FOV, offset, rotation-offset and lane-offset lerps; it is reset on state
	/// entry and on piece change.
	/// </summary>
	float				m_LerpSpeed;
	float				m_AngularLerpSpeed = 3;
	
	Vector3				m_CurrentLaneOffset = Vector3.zero;
	Vector3				m_WantedLaneOffset;
	[Header("Lane Offset Value")]
	public float		m_LaneMiddleOffset = 0.5f;
	public float		m_LaneMiddleOffsetMultiplier = 1.0f;
	/// <summary>
	/// Makes the lane offset flip only once per stretch without lane data, rather than every frame.
	/// </summary>
	bool					m_FlipWantedOffset;
	
	Vector3				m_OriginOffset;
	Vector3				m_WantedOffset;
	Vector3				m_CurrentOffset;
	
	Quaternion			m_OriginRotationOffset;
	Quaternion			m_WantedRotationOffset;
	Quaternion			m_CurrentRotationOffset;
	
	// Circuit Camera Variable
	CircuitPiece			m_CurrentPiece;
	CircuitPieceCameraData	m_CurrentCameraData;
	[Header("Follow Circuit Value")]
	public float		m_LerpFollowSpeed = 3;
	
	// Boost Camera Variable
	float				m_BoostTimer;
	float				m_BoostRatio;
	[Header("Power Up Boost Value")]
	public float		m_PowerUpBoostFOV = 105;
	public Vector3		m_PowerUpBoostOffset = new Vector3(0f, 3.5f, -7f);
	public float		m_LerpPowerUpBoost = 3;
	[Header("Curve Boost Value")]
	public float		m_CurveBoostFOV = 105;
	public Vector3		m_CurveBoostOffset = new Vector3(0f, 3.5f, -7f);
	public float		m_LerpCurveBoost = 3;
	
	// Camera side value
	[Header("Camera Turn Offset Value")]
	public float		m_SideOffsetIncrement = 2.0f;
	public float		m_SideOffset = 3;
	
	// Camera wanted Y
	float 				m_TargetSideOffset;
	[Header("Camera Wanted Y value")]
	public float		m_TimeToLerp = 2.0f;
	float				m_TimeLerpDone = 0f;
	/// <summary>
	/// Scales both the positional offset and the lane offset when the camera is placed.
	/// </summary>
	float				m_CameraDistanceModifier = 1;
	
	
	private Animator m_PerilAnimator;
	#region Controller Access
	
	private const string CAMERA_PERIL_CONTROLLER_PATH = "Assets/Art/Character/chaCamera/chaCamera.controller";
	
	[DRAVATRO.Attribute.ControllerParameter(CAMERA_PERIL_CONTROLLER_PATH)]
	[Header("Camera Peril State")]
	public int m_PerilBlower;
	[DRAVATRO.Attribute.ControllerParameter(CAMERA_PERIL_CONTROLLER_PATH)]
	public int m_UpsideDownState;
	[DRAVATRO.Attribute.ControllerParameter(CAMERA_PERIL_CONTROLLER_PATH)]
	public int m_IdleState;
	[DRAVATRO.Attribute.ControllerParameter(CAMERA_PERIL_CONTROLLER_PATH)]
	public int m_RamState;
	[DRAVATRO.Attribute.ControllerParameter(CAMERA_PERIL_CONTROLLER_PATH)]
	public int m_JumpState;
	[DRAVATRO.Attribute.ControllerParameter(CAMERA_PERIL_CONTROLLER_PATH)]
	public int m_PerilMagnet;
	[DRAVATRO.Attribute.ControllerParameter(CAMERA_PERIL_CONTROLLER_PATH)]
	public int m_PerilBubble;
	[DRAVATRO.Attribute.ControllerParameter(CAMERA_PERIL_CONTROLLER_PATH)]
	public int m_PerilBump;
	[DRAVATRO.Attribute.ControllerParameter(CAMERA_PERIL_CONTROLLER_PATH)]
	public string m_SideFloat;
	
	#endregion
	/// <summary>
	/// Seconds left before SetCameraState(Idle) is forced; 0 or less means no pending return.
	/// </summary>
	float	m_ReturnToIdleState;
	
	void Start()
	{
		m_Instance = this;
		
		m_PerilAnimator = GetComponent<Animator>();
		
		// Init Offset
		m_OriginRotationOffset = m_WantedRotationOffset = m_CurrentRotationOffset = Quaternion.identity;
		// Read while still parented, so the local position is the offset from the kart.
		m_OriginOffset = m_WantedOffset = m_CurrentOffset = transform.localPosition;
		
		// Setup camera
		m_Vehicle = transform.parent;
		m_VehicleScript = m_Vehicle.GetComponent<Kart>();
		// Unparented so that only this script moves the camera; the parent must be read before
		// this line.
		transform.SetParent(null);
		m_OriginalRotation = Quaternion.Inverse(m_Vehicle.rotation) * transform.rotation;
		m_LerpSpeed = m_LerpPowerUpBoost;
		
		m_Camera = gameObject.GetComponentInChildren<Camera>();
		m_OriginFOV = m_CurrentFOV = m_WantedFOV = m_Camera.fieldOfView;
		
		InitStateMachine();
	}
	
	void LateUpdate()
	{
		// While paused, nothing is updated, so the camera holds its last pose.
		if (!CircuitManager.Instance.isGamePaused)
		{
			// The state machine sets the wanted values before PlaceCamera eases toward them.
			m_SM.OnLateUpdate();
			PlaceCamera();
			SetCameraRotation();
			CheckReturnToIdleState();
		}
	}
	
	void PlaceCamera()
	{
		CameraLaneOffset();
		
		// Should the camera be positioned with the new movement.
		//
		if (m_CurrentCameraData != null && m_CurrentCameraData.m_WantedCamera_Y != 0)
		{
			// Derive the timing on which the camera should be adjusted.
			// 
			m_TimeLerpDone += Time.deltaTime;
			// Reset by ChangePieceCallback. With m_TimeToLerp 2, after 0.5 s the factor is 0.25,
			// and it reaches 1 after 2 s.
			float l_lerpTime = Mathf.Clamp(m_TimeLerpDone / m_TimeToLerp, 0, 1);
			
			// LookRotation and remove the pitch.
			Quaternion lRot = Quaternion.Euler(0, m_Vehicle.eulerAngles.y, 0);
			
			// Change the Y position to the wanted position.
			m_WantedOffset.y = m_CurrentCameraData.transform.position.y + m_CurrentCameraData.m_WantedCamera_Y - m_Vehicle.position.y;
			
			// Change the Y position w/ lerping.
			m_CurrentOffset.y = Mathf.Lerp(m_CurrentOffset.y, m_WantedOffset.y, l_lerpTime);
			
			// Change the camera's position to the new wanted position.
			transform.position = m_Vehicle.position + lRot * m_CurrentOffset * m_CameraDistanceModifier + m_CurrentLaneOffset * m_CameraDistanceModifier;
		}
		else
		{
			CameraFollowVehicle();
		}
		
		LerpWantedFOV();
	}
	
	void CameraFollowVehicle()
	{
		if (m_Vehicle != null)
		{
			Quaternion lRot = m_Vehicle.rotation;
			if (m_CurrentCameraData != null && m_CurrentCameraData.m_LookAtRotation)
			{
				float l_LerpRatio = 1;
				// Example: lane position 0.25 gives 0.5, 0.75 gives 0.5 and 0.5 gives 1, while 0
				// or 1 gives 0. The camera follows the kart's rotation at the lane edges and faces
				// the piece's right axis in the middle.
				if (m_VehicleScript.Actor.m_LanePosition < 0.5f)
				{
					l_LerpRatio = (float)m_VehicleScript.Actor.m_LanePosition * 2;
				}
				if (m_VehicleScript.Actor.m_LanePosition > 0.5f)
				{
					l_LerpRatio = Mathf.Abs(1 - (float)m_VehicleScript.Actor.m_LanePosition) * 2;
				}
				l_LerpRatio = Mathf.Clamp(l_LerpRatio, 0, 1);
				
				// Inverted pieces look along the piece's opposite right axis.
				if (m_CurrentPiece.m_Inverted)
				{
					lRot = Quaternion.Lerp(m_Vehicle.rotation, Quaternion.LookRotation(-m_CurrentPiece.transform.right), l_LerpRatio);
				}
				else
				{
					lRot = Quaternion.Lerp(m_Vehicle.rotation, Quaternion.LookRotation(m_CurrentPiece.transform.right), l_LerpRatio);
				}
			}
			transform.position = m_Vehicle.position + lRot * m_CurrentOffset * m_CameraDistanceModifier + m_CurrentLaneOffset * m_CameraDistanceModifier;
		}
	}
	
	void LerpWantedFOV()
	{
		// The factor is rate times frame time, for example 3 × 0.016 = 0.048 a frame; Mathf.Lerp
		// caps it at 1.
		m_CurrentFOV = Mathf.Lerp(m_CurrentFOV, m_WantedFOV, m_LerpSpeed * Time.deltaTime);
		// In the space tunnel, offsets and rotation offset hold still while the FOV keeps easing.
		if (!m_VehicleScript.m_IsInSpaceTunnel)
		{
			m_CurrentOffset = Vector3.Lerp(m_CurrentOffset, m_WantedOffset, m_LerpSpeed * Time.deltaTime);
			m_CurrentRotationOffset = Quaternion.Lerp(m_CurrentRotationOffset, m_WantedRotationOffset, m_LerpSpeed * Time.deltaTime);
		}
		m_Camera.fieldOfView = m_CurrentFOV;
	}
	
	void SetCameraRotation()
	{
		if (m_Vehicle != null)
		{
			Quaternion l_WantedRotation;
			// A wanted Y height takes priority over look-at, which takes priority over plain kart
			// rotation.
			if (m_CurrentCameraData != null && m_CurrentCameraData.m_WantedCamera_Y != 0)
			{
				l_WantedRotation = Quaternion.Euler(0, m_Vehicle.eulerAngles.y, 0);
			}
			else if (m_CurrentCameraData != null && m_CurrentCameraData.m_LookAtRotation)
			{
				// Keeps the kart's pitch and roll but turns the yaw toward the kart.
				Quaternion l_ToQuaternion = Quaternion.LookRotation(m_Vehicle.transform.position - transform.position);
				l_WantedRotation = Quaternion.Euler(m_Vehicle.eulerAngles.x, l_ToQuaternion.eulerAngles.y, m_Vehicle.eulerAngles.z);
			}
			else
			{
				l_WantedRotation = m_Vehicle.rotation;
			}
			
			// Kart-based rotation first, then the eased piece or boost tilt, then the start-time
			// relative rotation.
			transform.rotation = l_WantedRotation * m_CurrentRotationOffset * m_OriginalRotation;
		}
	}
	
	void GetPieceCamValue(CircuitPiece i_CircuitPiece, CircuitPieceCameraData i_CircuitCameraData)
	{
		// With no piece or no camera data, every target goes back to its start value.
		if (i_CircuitCameraData == null || i_CircuitPiece == null)
		{
			m_WantedFOV = m_OriginFOV;
			m_WantedOffset = m_OriginOffset;
			m_WantedRotationOffset = m_OriginRotationOffset;
			m_LaneMiddleOffsetMultiplier = 1.0f;
		}
		else
		{
			// Example: origin FOV 60, modifier 10 and speed ratio 0.5 give 65, or 55 on an
			// inverted piece whose data lacks m_SameSettingForReverse.
			float l_SpeedRatioDouble = Mathf.Clamp(m_VehicleScript.GetSpeedRatio(true), 0.0f, 1.0f);
			if (i_CircuitPiece.m_Inverted && !i_CircuitCameraData.m_SameSettingForReverse)
			{
				m_WantedFOV = m_OriginFOV - i_CircuitCameraData.m_FOVModifier * l_SpeedRatioDouble;
				m_WantedOffset = m_OriginOffset - i_CircuitCameraData.m_OffsetModifier * l_SpeedRatioDouble;
				// Reversed pieces lean toward the inverse of the data's rotation.
				m_WantedRotationOffset = Quaternion.Lerp(Quaternion.identity, Quaternion.Inverse(i_CircuitCameraData.m_RotationModifier), l_SpeedRatioDouble);
			}
			else
			{
				m_WantedFOV = m_OriginFOV + i_CircuitCameraData.m_FOVModifier * l_SpeedRatioDouble;
				m_WantedOffset = m_OriginOffset + i_CircuitCameraData.m_OffsetModifier * l_SpeedRatioDouble;
				m_WantedRotationOffset = Quaternion.Lerp(Quaternion.identity, i_CircuitCameraData.m_RotationModifier, l_SpeedRatioDouble);
			}
			
			m_LaneMiddleOffsetMultiplier = i_CircuitCameraData.m_LaneOffsetMultiplier;
		}
	}
	
	void CameraLaneOffset()
	{
		// The midpoint of both lanes at the kart's lane position, minus the kart position, points
		// from the kart to the road's middle. It is then scaled by m_LaneMiddleOffset ×
		// multiplier.
		if (m_VehicleScript != null && !m_VehicleScript.InDash())
		{
			Dreamteck.Splines.SplineComputer l_Lane = m_VehicleScript.Actor.m_CurrentLane;
			Dreamteck.Splines.SplineComputer l_OtherLane = m_VehicleScript.Actor.m_CurrentPiece.GetOtherLane(m_VehicleScript.Actor.m_CurrentLane);
			if (m_VehicleScript.Actor.m_LaneDirection)
			{
				m_WantedLaneOffset = (l_OtherLane.EvaluatePosition(m_VehicleScript.Actor.m_LanePosition) + l_Lane.EvaluatePosition(m_VehicleScript.Actor.m_LanePosition)) / 2 - m_Vehicle.position;
			}
			else
			{
				// Lanes run the other way, so the spline is sampled at 1 - position.
				m_WantedLaneOffset = (l_OtherLane.EvaluatePosition(1 - m_VehicleScript.Actor.m_LanePosition) + l_Lane.EvaluatePosition(1 - m_VehicleScript.Actor.m_LanePosition)) / 2 - m_Vehicle.position;
			}
			
			m_WantedLaneOffset *= m_LaneMiddleOffset * m_LaneMiddleOffsetMultiplier;
			m_FlipWantedOffset = false;
		}
		else if(!m_FlipWantedOffset)
		{
			m_FlipWantedOffset = true;
			// During a dash, the last wanted offset is negated once and then held.
			m_WantedLaneOffset = -m_WantedLaneOffset;
		}
		
		// Eases m_AngularLerpSpeed times faster than the FOV and offsets (3× by default).
		m_CurrentLaneOffset = Vector3.Lerp(m_CurrentLaneOffset, m_WantedLaneOffset, m_LerpSpeed * m_AngularLerpSpeed * Time.deltaTime);
	}
	
	void SetBoostCamera(float i_BoostFOV, Vector3 i_BoostOffset)
	{
		float l_SpeedRatioDouble = Mathf.Clamp(m_VehicleScript.GetSpeedRatio(true), 0.0f, 1.0f);
		// Example: origin 60, boost 105, ratio 1 and speed ratio 0.5 give 82.5. The offset is
		// added to the origin, not blended toward it.
		m_WantedFOV = m_OriginFOV + (i_BoostFOV - m_OriginFOV) * m_BoostRatio * l_SpeedRatioDouble;
		m_WantedOffset = m_OriginOffset + i_BoostOffset * m_BoostRatio * l_SpeedRatioDouble;
	}
	
	public void BoostFXCallback(float i_Time, float i_Ratio, bool i_CurveBoost)
	{
		m_BoostTimer = i_Time;
		m_BoostRatio = i_Ratio;
		
		if (i_CurveBoost)
		{
			m_SM.SetState((int)CameraState.CurveBoost);
		}
		else
		{
			m_SM.SetState((int)CameraState.PowerUpBoost);
		}
	}
	
	public void ChangePieceCallback(CircuitPiece i_CircuitPiece)
	{
		// Restarts the wanted-Y ease for the new piece.
		m_TimeLerpDone = 0;
		m_CurrentPiece = i_CircuitPiece;
		m_CurrentCameraData = null;
		if (m_CurrentPiece != null)
		{
			m_CurrentCameraData = i_CircuitPiece.GetComponent<CircuitPieceCameraData>();
		}
		
		// Boost states apply new piece data only once EnterFollowCircuit runs.
		if (m_SM.CurrentState == (int)CameraState.FollowCircuit)
		{
			if (m_CurrentCameraData != null)
			{
				m_LerpSpeed = m_CurrentCameraData.m_LerpSpeed;
			}
			GetPieceCamValue(m_CurrentPiece, m_CurrentCameraData);
		}
	}
	
	void InitStateMachine()
	{
		m_SM = new StateMachine();
		
		// Power Up Boost State
		m_SM.AddState((int)CameraState.PowerUpBoost);
		m_SM.AddCallback((int)CameraState.PowerUpBoost, StateMachine.CallbackType.LOAD, EnterPowerUpBoost);
		m_SM.AddCallback((int)CameraState.PowerUpBoost, StateMachine.CallbackType.LATE_UPDATE, UpdatePowerUpBoost);
		
		// Curve Boost State
		m_SM.AddState((int)CameraState.CurveBoost);
		m_SM.AddCallback((int)CameraState.CurveBoost, StateMachine.CallbackType.LOAD, EnterCurveBoost);
		m_SM.AddCallback((int)CameraState.CurveBoost, StateMachine.CallbackType.LATE_UPDATE, UpdateCurveBoost);
		
		// Follow Circuit State
		m_SM.AddState((int)CameraState.FollowCircuit);
		m_SM.AddCallback((int)CameraState.FollowCircuit, StateMachine.CallbackType.LOAD, EnterFollowCircuit);
		m_SM.AddCallback((int)CameraState.FollowCircuit, StateMachine.CallbackType.LATE_UPDATE, FollowCircuit);
		
		// m_BoostTimer and m_BoostRatio start at 0, so the first update aims at the origin values
		// and then switches to FollowCircuit.
		m_SM.SetState((int)CameraState.PowerUpBoost);
	}
	
	void EnterPowerUpBoost()
	{
		m_LerpSpeed = m_LerpPowerUpBoost;
	}
	
	void UpdatePowerUpBoost()
	{
		SetBoostCamera(m_PowerUpBoostFOV, m_PowerUpBoostOffset);
		
		m_BoostTimer -= Time.deltaTime;
		if (m_BoostTimer <= 0)
		{
			m_SM.SetState((int)CameraState.FollowCircuit);
		}
	}
	
	void EnterCurveBoost()
	{
		m_LerpSpeed = m_LerpCurveBoost;
	}
	
	void UpdateCurveBoost()
	{
		SetBoostCamera(m_CurveBoostFOV, m_CurveBoostOffset);
		
		m_BoostTimer -= Time.deltaTime;
		if (m_BoostTimer <= 0)
		{
			m_SM.SetState((int)CameraState.FollowCircuit);
		}
	}
	
	void EnterFollowCircuit()
	{
		// The default rate is replaced when the piece has its own camera data.
		m_LerpSpeed = m_LerpFollowSpeed;
		
		if (m_CurrentCameraData != null)
		{
			m_LerpSpeed = m_CurrentCameraData.m_LerpSpeed;
		}
		GetPieceCamValue(m_CurrentPiece, m_CurrentCameraData);
	}
	
	void FollowCircuit()
	{
		// Run every frame because the targets depend on current speed.
		GetPieceCamValue(m_CurrentPiece, m_CurrentCameraData);
	}
	
	#region Callback
	
	public void SetCameraState(AnimatorState i_State, float i_Side = 0.0f, float i_ReturnToIdle = 0.0f)
	{
		switch (i_State)
		{
			case AnimatorState.Blower:
				{
					m_PerilAnimator.SetTrigger(m_PerilBlower);
				}
				break;
			case AnimatorState.Bubble:
				{
					m_PerilAnimator.SetTrigger(m_PerilBubble);
				}
				break;
			case AnimatorState.Bump:
				{
					m_PerilAnimator.SetTrigger(m_PerilBump);
				}
				break;
			case AnimatorState.Idle:
				{
					m_PerilAnimator.ResetTrigger(m_PerilBlower);
					m_PerilAnimator.ResetTrigger(m_PerilBubble);
					m_PerilAnimator.ResetTrigger(m_PerilBump);
					m_PerilAnimator.ResetTrigger(m_JumpState);
					m_PerilAnimator.ResetTrigger(m_PerilMagnet);
					m_PerilAnimator.ResetTrigger(m_RamState);
					m_PerilAnimator.ResetTrigger(m_UpsideDownState);
					m_PerilAnimator.SetTrigger(m_IdleState);
				}
				break;
			case AnimatorState.Jump:
				{
					m_PerilAnimator.SetTrigger(m_JumpState);
				}
				break;
			case AnimatorState.Magnet:
				{
					m_PerilAnimator.SetTrigger(m_PerilMagnet);
				}
				break;
			case AnimatorState.Ram:
				{
					m_PerilAnimator.SetTrigger(m_RamState);
				}
				break;
			case AnimatorState.UpsideDown:
				{
					m_PerilAnimator.SetTrigger(m_UpsideDownState);
				}
				break;
		}
		
		// Any peril state cancels a pending side reset and sets the side value now.
		if (i_State != AnimatorState.Idle)
		{
			CancelInvoke("RevertSideCam");
			m_PerilAnimator.SetFloat(m_SideFloat, i_Side);
		}
		else
		{
			// Idle resets the side value to 0 after 0.25 s.
			Invoke("RevertSideCam", 0.25f);
		}
		// CheckReturnToIdleState passes the default 0 when it forces Idle, which stops the
		// countdown.
		m_ReturnToIdleState = i_ReturnToIdle;
	}
	
	void RevertSideCam()
	{
		m_PerilAnimator.SetFloat(m_SideFloat, 0);
	}
	#endregion
	
	void CheckReturnToIdleState()
	{
		// Counts down only while positive and fires Idle once, on the frame it crosses zero.
		if (m_ReturnToIdleState > 0)
		{
			m_ReturnToIdleState -= Time.deltaTime;
			if (m_ReturnToIdleState <= 0)
			{
				SetCameraState(AnimatorState.Idle);
			}
		}
	}
	
	public void SetNearPlane(float i_Value)
	{
		m_Camera.nearClipPlane = i_Value;
	}
	
	public void SetCameraDistanceModifier(float i_Value)
	{
		// Takes effect on the next placement, in both PlaceCamera branches.
		m_CameraDistanceModifier = i_Value;
	}
}
