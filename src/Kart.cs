/*
 * Drives one racing kart along a circuit. A state machine with None, Input, Dash and WipeOut
 * states runs the per-frame movement, and Update ticks the drift, wipe-out, curve-boost,
 * speed-multiplier and power-up controllers before it. Speed is eased from an original value to a
 * target over a timer that SetSpeed computes; the resulting distance is handed to a CircuitActor,
 * whose returned position info is copied onto the transform. Hazard handlers stop the kart, lock
 * input for a time and clear the flag that piece-change challenges read. Setup runs in this order:
 * Awake, SpeedMultiplier, which creates the controller that Update and SetSpeed dereference, then
 * SetupVisual, then SetupInCircuit, which enters the Input state.
 */
using UnityEngine;
using DRAVATRO;
using DRAVATRO.Audio;
using UnityEngine.UI;
using System.Collections.Generic;
using static Circuit;
using System;
using DRAVATRO.Attribute;

/// <summary>
/// Needs a BoxCollider on the same GameObject, because Awake and ExitWipeOut read its bounds.
/// </summary>
public class Kart : MonoBehaviour
{
	/// <summary>
	/// Values are cast to int and used as state machine ids. None has no callbacks, so nothing runs
	/// per frame in it.
	/// </summary>
	public enum State
	{
		None,
		Input,
		Dash,
		WipeOut,
	}

	/// <summary>
	/// Asset path given to the ControllerParameter attribute on the animator parameter fields
	/// below.
	/// </summary>
	const string CONTROLLER_PATH = "Assets/Resources/Controllers/chaKart01a_InGame.controller";
	/// <summary>
	/// Index into m_FxController.m_SkidMilestone; IsInDrift compares the wipe-out value against the
	/// milestone at this index.
	/// </summary>
	const int DRIFT_START = 1;

	#region Movement Values
	[Header("Movement")]
	public float m_AccelerationTime = 0.2f;
	/// <summary>
	/// SetSpeed scales this by the fraction of m_MaxSpeed being shed. Example: dropping from 12 to
	/// 0 with max 12 takes 12/12*0.35 = 0.35 s.
	/// </summary>
	public float m_DecelerationTime = 0.35f;
	public float m_RotationSpeed = 15.0f;
	public AnimationCurve m_AccelerationCurve;
	public AnimationCurve m_DecelerationCurve;
	/// <summary>
	/// Maps an input percent (0..1) to a fraction of the current max speed in SetSpeed and
	/// OnPowerUpBoostStart.
	/// </summary>
	public AnimationCurve m_SliderCurve;
	/// <summary>
	/// Base top speed and the divisor for every speed ratio. SetMaxSpeed overwrites it as a
	/// multiple of the value captured in Awake.
	/// </summary>
	public float m_MaxSpeed = 12.0f;
	/// <summary>
	/// m_MaxSpeed times the speed multiplier modifier. It is recomputed on each SetSpeed, and
	/// UpdatePosition clamps movement to it.
	/// </summary>
	float m_CurrentMaxSpeed;

	//Design Values
	[Header("Design")]
	public float m_WipeOutTime = 3.0f;
	/// <summary>
	/// Passed to SetInvincible by WipeOutComplete.
	/// </summary>
	public float m_InvincibilityAfterWipeOut = 1.0f;
	public float m_TimeSpendWipeOut_ToLerp = 0.5f;		//Time use to switch from wipeOut camera to normal camera
	/// <summary>
	/// Set once the brake animation and effect have been handled for the current stop. UpdateInput
	/// resets it whenever the target speed is above zero.
	/// </summary>
	bool m_ShownFxBreak = true;
	/// <summary>
	/// Seconds spent in the current wipe-out. It is zeroed in EnterWipeOut and compared against
	/// m_TimeSpendWipeOut_ToLerp.
	/// </summary>
	float m_TimeSpendWipeOut;

	#region Controllers
	/// <summary>
	/// m_Drift receives m_WipeOut's signed value each frame. m_WipeOut is fed the lane drift, and
	/// holding it at 1 or more triggers a wipe-out.
	/// </summary>
	public DriftController m_Drift;
	public WipeOutController m_WipeOut;
	#endregion
	#endregion

	#region Curve Boost Values
	[Header("Curve Boost Values")]
	public CurveBoostController m_CurveBoost;
	#endregion

	#region Specials Values
	//Dash Values
	[Header("Dash Values")]
	[Range(0f, 2f)]
	public float m_DashSpeedRatio = 0.95f;						//Speed of the ease curve use to go from one lane to the other
	/// <summary>
	/// EnterDash interpolates between these two by the speed ratio. Example: ratio 0.5 gives 5 +
	/// 0.5*(25-5) = 15.
	/// </summary>
	public float m_MinDashDistance = 5f;						//Distance for the turn at 0% speed
	public float m_MaxDashDistance = 25f;						//Distance for the turn at 100% speed
	/// <summary>
	/// Length of the forward raycast that UpdateInput uses to detect rear-ending another kart.
	/// </summary>
	public float m_CollisionDistance = 1f;						//Distance for the collision

	//Hit Obstacle Values
	[Header("Hit Obstacle Value")]
	public float m_StopDuration = 1.2f;								//Duration where the kart is stopped when hit an obstacle

	//Soap Peril Values
	[Header("Soap Peril Value")]
	public float m_SoapPerilSpeedPercentActivate = 0.5f;			//Percentage that need to be reach to have the outOfControl trigger
	/// <summary>
	/// Both values go to the speed multiplier controller as the Soap multiplier: half speed for 1.2
	/// s by default.
	/// </summary>
	public float m_SoapPerilDuration = 1.2f;						//Duration of the OutOfControl
	public float m_SoapPerilSpeedMultiplier = 0.5f;					//Speed multiplier for the soap

	//Wipe Out Values
	public float m_TimeInMaxDrift = 1f;								//How many second do we wait when the drift is at max to trigger the wipeOut

	/// <summary>
	/// Passed to the SpeedMultiplierController constructor in SpeedMultiplier().
	/// </summary>
	public float m_EnergizeSpeedModifier = 1.25f;					//Speed modifier when energize is used

	//Shock Peril Value
	[Header("Shock Peril Value")]
	public float m_ShockPerilDuration = 6f;
	#endregion

	#region Collision
	[Header("Collision")]
	public LayerMask m_KartLayer;
	#endregion

	#region Fall Info
	//Fall Infos
	[Header("Fall Infos")]
	[Range(0.0f, 1.0f)]										//Percentage of speed when a kart is heading straigth down.
	public float m_SpeedRatioPointingDown = 0.45f;
	/// <summary>
	/// UpdateInput lerps between the two ratios by how far the surface normal points down, giving
	/// the minimum speed below which the kart falls off.
	/// </summary>
	[Range(0.0f, 1.0f)]										//Percentage of speed when a kart is in the right angle.
	public float m_SpeedRatioAtRightAngle = 0.15f;
	#endregion

	#region Gravity Modifier Values
	[Header("Gravity Modifier")]
	public float m_Gravity = 10f;
	/// <summary>
	/// The gravity modifier is clamped to plus or minus this value and snapped to zero when its
	/// magnitude drops below m_GravityVelMin. It is multiplied by m_GravityFriction once per frame.
	/// </summary>
	public float m_GravityVelClamp = 50.0f;
	public float m_GravityVelMin = 0.25f;
	public float m_GravityFriction = 0.95f;
	#endregion

	#region Drift Acceleration Values
	[Header("Drift Acceleration")]
	public float m_DriftAccel = 10f;
	/// <summary>
	/// Drift velocity builds at m_DriftAccel times the absolute drift per second. It is multiplied
	/// by m_DriftFriction each frame and dropped to zero below m_DriftVelMin.
	/// </summary>
	public float m_DriftVelMin = 0.25f;
	public float m_DriftFriction = 0.9f;
	#endregion

	#region Animations
	/// <summary>
	/// Animator parameter ids passed straight to SetTrigger, SetFloat or SetBool on the visual's
	/// Animator. m_MagnetTrigger is driven with SetBool.
	/// </summary>
	[Header("Animations")]
	[ControllerParameter(CONTROLLER_PATH)]
	public int m_StartTrigger;
	[ControllerParameter(CONTROLLER_PATH)]
	public int m_BreakTrigger;
	[ControllerParameter(CONTROLLER_PATH)]
	public int m_DriftBlend;
	[ControllerParameter(CONTROLLER_PATH)]
	public int m_DirectionBlend;
	[ControllerParameter(CONTROLLER_PATH)]
	public int m_SoapTrigger;
	[ControllerParameter(CONTROLLER_PATH)]
	public int m_DashRight;
	[ControllerParameter(CONTROLLER_PATH)]
	public int m_DashLeft;
	[ControllerParameter(CONTROLLER_PATH)]
	public int m_HurtRight;
	[ControllerParameter(CONTROLLER_PATH)]
	public int m_HurtLeft;
	[ControllerParameter(CONTROLLER_PATH)]
	public int m_HurtBack;
	[ControllerParameter(CONTROLLER_PATH)]
	public int m_HitObstacle;
	[ControllerParameter(CONTROLLER_PATH)]
	public int m_HurtIntensity;
	[ControllerParameter(CONTROLLER_PATH)]
	public int m_MagnetTrigger;
	[ControllerParameter(CONTROLLER_PATH)]
	public int m_JumpInTrigger;
	[ControllerParameter(CONTROLLER_PATH)]
	public int m_JumpOutTrigger;
	#endregion

	#region References
	[Header("References")]
	public WipeOutContainer m_WipeOutContainer;
	public KartFxController m_FxController;
	public KartAudioController m_KartAudio;
	#endregion

	#region Private
	/// <summary>
	/// Built in Awake. CurrentState selects which Enter/Update/Exit callbacks run.
	/// </summary>
	private StateMachine m_SM;

	/// <summary>
	/// Null until SpeedMultiplier() runs. Update, SetSpeed and several hazard handlers dereference
	/// it without checking.
	/// </summary>
	private SpeedMultiplierController m_SpeedMultiplier;
	private PowerUpController m_PowerUp;

	/// <summary>
	/// Seconds the wipe-out value has stayed at 1 or more. It resets to zero as soon as it drops
	/// below 1.
	/// </summary>
	private float m_WipeOutTimer;

	/// <summary>
	/// Optional second actor kept a fixed distance ahead. It moves by the same amount each frame
	/// and is repositioned after a dash or wipe-out.
	/// </summary>
	private CircuitActor m_FuturActor;
	private CircuitActor m_VehicleActor;
	private Goldfish m_Goldfish;
	/// <summary>
	/// Set from the value returned by the actor's StartDash in EnterDash.
	/// </summary>
	private bool m_DashDirectionRight;
	/// <summary>
	/// When another kart bumps one with this flag set, the other kart wipes out.
	/// </summary>
	private bool m_Immovable;
	private bool m_Player;
	/// <summary>
	/// Last position info returned by the actor. Its normal drives the fall-off check.
	/// </summary>
	private PositionInfo m_PosInfo;

	private Transform m_KartVisual;
	private Animator m_KartAnim;

	/// <summary>
	/// Remaining seconds of input lock. Update counts it down only while it is positive, and
	/// IsInputLocked just tests it against zero.
	/// </summary>
	private float m_LockedInputToDo;
	private float m_InvincibilityTime;

	/// <summary>
	/// Elapsed and total duration of the current speed easing. UpdateInput only eases while
	/// m_SpeedTimerFull is above zero.
	/// </summary>
	private float m_SpeedTimer = -1f;
	private float m_SpeedTimerFull = -1f;

	/// <summary>
	/// Last accepted input percent. While input is locked or a SpeedModifier power-up is active, it
	/// replaces whatever percent SetSpeed is given.
	/// </summary>
	private float m_LockedInputPercent;

	/// <summary>
	/// Extra speed from slopes. GetSpeed adds it to m_CurrentSpeed.
	/// </summary>
	private float m_GravityModifier;
	/// <summary>
	/// Extra speed from drifting. UpdatePosition adds it before clamping to the max speed.
	/// </summary>
	private float m_DriftVelocity;

	/// <summary>
	/// Set by MagnetCollision and cleared by MagnetRelease. While either kart is stuck,
	/// kart-to-kart triggers are ignored.
	/// </summary>
	private bool m_MagnetStuck;

	/// <summary>
	/// World-space bounds captured once in Awake. ManageCollisions uses their z size.
	/// </summary>
	private Bounds m_ColliderBounds;
	private BoxCollider m_BoxCollider;

	private float m_FuturActorDistance = 5f;

	/// <summary>
	/// May be null when the visual has no WheelEffect child; SetWheelEffect checks for that.
	/// </summary>
	private WheelEffect m_WheelEffect;

	private bool m_DashEnableZone = true; // Define if we are in a dash enable zone, disabled in special case, like inside a cannon

	/// <summary>
	/// Eased base speed. StopKart zeroes it, and the gravity modifier is not included.
	/// </summary>
	public float m_CurrentSpeed;
	/// <summary>
	/// Speed at the end of the previous UpdateInput, used to detect starting from or stopping at
	/// exactly zero. PerilToy forces it to 0.
	/// </summary>
	private float m_PreviousSpeed;
	/// <summary>
	/// Countdown of UpdatePosition calls before drift values update. After ResetDrift sets it to 2,
	/// the calls see 2, 1 and 0 and skip; the fourth call, at -1, updates the drift.
	/// </summary>
	private int m_SetupDrift = 2;
    #endregion

    #region Debug

    /// <summary>
    /// Invoked with true when a wipe-out starts and with false on a toy peril hit.
    /// </summary>
    public System.Action<bool> m_WipedOutCallback;
	/// <summary>
	/// Invoked with (time, ratio, isCurveBoost): true from OnCurveBoostStart, false from
	/// OnPowerUpBoostStart.
	/// </summary>
	public System.Action<float, float, bool> m_CurveBoostCallback;

	/// <summary>
	/// m_SpeedBoost is true while the gravity modifier is above 15. m_SpeedBoostBlend eases between
	/// 0 and 0.1 and is added to the direction blend.
	/// </summary>
	private bool m_SpeedBoost;
	private float m_SpeedBoostBlend;
	#endregion

	#region Properties

	private CircuitPiece m_LastPiece; // Last circuit piece known
	/// <summary>
	/// Cleared by wipe-outs, toy perils, soap, police and magnet hits, but not by shocks.
	/// </summary>
	private bool m_DidCircuitPieceUnharmed; // True when we didn't pass few piece since player hit incident, triggering the new challenge

	public bool Immovable
	{
		get { return m_Immovable; }
		set { m_Immovable = value; }
	}
	public bool IsPlayer
	{
		get { return m_Player; }
		set { m_Player = value; }
	}

	public Bounds ColliderBounds
	{
		get { return m_ColliderBounds; }
	}

	public PowerUpController PowerUp
	{
		get { return m_PowerUp; }
	}

	public CircuitActor Actor
	{
		get { return m_VehicleActor; }
	}

	public Goldfish Goldfish
	{
		get { return m_Goldfish; }
	}

	public bool DashDirectionRight
	{
		get { return m_DashDirectionRight; }
	}
	
	public Transform KartVisual
	{
		get { return m_KartVisual; }
	}

	/// <summary>
	/// The tunnel code adds 0.9 s here on entry and removes it on exit.
	/// </summary>
	public float LockInputToDo
	{
		get { return m_LockedInputToDo; }
		set { m_LockedInputToDo = value; }
	}

	/// <summary>
	/// OnEnterTunnel sets this to 1 so that SetSpeed keeps full input while locked.
	/// </summary>
	public float LockedInputPercent
	{
		get { return m_LockedInputPercent; }
		set { m_LockedInputPercent = value; }
	}

	public bool MagnetStuck
	{
		get { return m_MagnetStuck; }
	}

	public bool DashEnableZone
	{
		get { return m_DashEnableZone; }
		set { m_DashEnableZone = value; }
	}
	#endregion

	/// <summary>
	/// Creates the power-up controller with this kart's start and finish handlers, builds the state
	/// machine and caches the collider bounds and base max speed.
	/// </summary>
	private void Awake()
	{
		m_PowerUp = new PowerUpController(PowerUpStart, PowerUpFinish);

		InitStateMachine();

		m_ColliderBounds = GetComponent<BoxCollider>().bounds;

		// SetMaxSpeed multiplies this captured value, so repeated calls replace rather than
		// compound. Example: 12 * 1.5 gives 18, and a later call with 1 gives 12 again.
		m_OriginalMaxSpeed = m_MaxSpeed;

		m_SpeedTimer = m_DecelerationTime;
	}

	/// <summary>
	/// Must run before the kart updates in a circuit. SetSpeed(0) can only run after the controller
	/// exists, because it reads the speed modifier from it.
	/// </summary>
	public void SpeedMultiplier()
	{
		m_SpeedMultiplier = new SpeedMultiplierController(this, m_EnergizeSpeedModifier);

		SetSpeed(0);
	}

	/// <summary>
	/// Each callback is appended to the multicast delegate, so earlier registrations are kept.
	/// </summary>
	public void RegisterCurveBoostCallbacks(params System.Action<float, float, bool>[] i_BoostCallbacks)
	{
		for (int i = 0; i < i_BoostCallbacks.Length; ++i)
		{
			m_CurveBoostCallback += i_BoostCallbacks[i];
		}
	}

	/// <summary>
	/// Input has no exit callback. Only Dash and WipeOut run cleanup when they are left.
	/// </summary>
	private void InitStateMachine()
	{
		m_SM = new StateMachine();

		//None
		m_SM.AddState((int)State.None);

		//Input
		m_SM.AddState((int)State.Input);
		m_SM.AddCallback((int)State.Input, StateMachine.CallbackType.LOAD, EnterInput);
		m_SM.AddCallback((int)State.Input, StateMachine.CallbackType.UPDATE, UpdateInput);

		//Dash
		m_SM.AddState((int)State.Dash);
		m_SM.AddCallback((int)State.Dash, StateMachine.CallbackType.LOAD, EnterDash);
		m_SM.AddCallback((int)State.Dash, StateMachine.CallbackType.UPDATE, UpdateDash);
		m_SM.AddCallback((int)State.Dash, StateMachine.CallbackType.UNLOAD, ExitDash);

		//WipeOut
		m_SM.AddState((int)State.WipeOut);
		m_SM.AddCallback((int)State.WipeOut, StateMachine.CallbackType.LOAD, EnterWipeOut);
		m_SM.AddCallback((int)State.WipeOut, StateMachine.CallbackType.UPDATE, UpdateWipeOut);
		m_SM.AddCallback((int)State.WipeOut, StateMachine.CallbackType.UNLOAD, ExitWipeOut);
	}

	/// <summary>
	/// Instantiates the visual under the kart root at a zero local offset, then fetches the
	/// Animator and WheelEffect. It creates the effects, wires the curve boost to the skid
	/// milestones, clones the wipe-out container and seats the goldfish. States use m_KartAnim and
	/// m_Goldfish without null checks, so this must run first.
	/// </summary>
	public void SetupVisual(KartItem i_VehicleVisual, GoldfishData.GoldfishInfo i_Goldfish)
	{
		GameObject visualObject = i_VehicleVisual.InstantiateKart(true);
		m_KartVisual = visualObject.transform;
		m_KartVisual.SetParent(this.transform);
		m_KartVisual.localPosition = Vector3.zero;
		m_KartVisual.localRotation = Quaternion.identity;
		m_KartAnim = m_KartVisual.GetComponent<Animator>();
		m_WheelEffect = m_KartVisual.GetComponentInChildren<WheelEffect>();

		m_FxController.CreateFx();

		m_CurveBoost.Setup(this, m_FxController.m_SkidMilestone, OnCurveBoostStart);
		m_CurveBoost.SetupPowerDrift(m_FxController);

		m_WipeOutContainer = Instantiate(m_WipeOutContainer);
		m_WipeOutContainer.Setup(m_KartVisual, this.transform);

		GameObject goldfish = i_Goldfish.InstantiateGoldfish();
		m_Goldfish = goldfish.GetComponent<Goldfish>();

		m_Goldfish.SetupInKart(m_KartVisual, i_VehicleVisual);
	}

	public void SetAnimTrigger(int i_Trigger)
	{
		m_KartAnim.SetTrigger(i_Trigger);
	}

	/// <summary>
	/// Places the kart using the position info from the actor's Move(23f) and enters Input.
	/// Entering Input resets the drift countdown.
	/// </summary>
	public void SetupInCircuit(Circuit i_Circuit, CircuitActor i_CircuitActor)
	{
		m_VehicleActor = i_CircuitActor;
		m_PosInfo = m_VehicleActor.Move(23f);

		transform.position = m_PosInfo.m_Position;
		transform.rotation = m_PosInfo.GetRotation();

		m_SM.SetState((int)State.Input);
	}

	/// <summary>
	/// Creates a new actor each call, repositioned relative to the vehicle actor. UpdatePosition
	/// then moves it by the same distance as the kart.
	/// </summary>
	public CircuitActor AddFuturActor(float i_Distance)
	{
		m_FuturActorDistance = i_Distance;
		m_FuturActor = new CircuitActor();
		m_FuturActor.Reposition(m_VehicleActor, m_FuturActorDistance);

		return m_FuturActor;
	}

	public void RemoveFuturActor()
	{
		m_FuturActor = null;
	}

	#region Update
	/// <summary>
	/// Does nothing outside a circuit. The controllers tick before the state machine, so they
	/// consume values that the previous frame's UpdatePosition set on them.
	/// </summary>
	void Update()
	{
		if (Singleton<CircuitManager>.Instance.InCircuit() == false)
		{
			return;
		}

		m_Drift.OnUpdate();
		m_WipeOut.OnUpdate();
		m_CurveBoost.OnUpdate();

		m_SpeedMultiplier.OnUpdate();
		m_PowerUp.OnUpdate();

		m_SM.OnUpdate();

		// The timers tick after the state update and can end slightly below zero. Only the sign
		// matters to IsInputLocked and IsInvincible.
		if (IsInputLocked())
		{
			m_LockedInputToDo -= Time.deltaTime;
		}

		if (IsInvincible())
		{
			m_InvincibilityTime -= Time.deltaTime;
		}

		// Pressing W fires a 3 s curve boost with multiplier 0.5 and ratio 1.
		if (Input.GetKeyDown(KeyCode.W))
		{
			OnCurveBoostStart(3f, 0.5f, 1f);
		}

		SetWheelEffect();
	}

	/// <summary>
	/// Physics step work happens only while in a space tunnel, to scale the kart.
	/// </summary>
	void FixedUpdate()
	{
		if (m_IsInSpaceTunnel)
		{
			FixedUpdateInTunnel();
		}
	}
	#endregion

	#region Collision
	/// <summary>
	/// Only kart-to-kart contacts react, and only when neither kart is wiping out or magnet stuck.
	/// Each kart handles its own side when both receive the trigger. The collision vector points
	/// from the closest point on the other collider to this kart's visual.
	/// </summary>
	void OnTriggerEnter(Collider i_Col)
	{
		//Show the emote if we hit someone.
		Kart otherKart = i_Col.GetComponent<Kart>();

		Vector3 collisionVector = (m_KartVisual.position - i_Col.ClosestPointOnBounds(m_KartVisual.position));

		if (otherKart != null)
		{
			bool otherCollision = otherKart.IsInWipeOut();
			bool ourCollision = IsInWipeOut();

			//Did not collide with a wiping kart
			if (!otherCollision && !ourCollision && !otherKart.MagnetStuck && !MagnetStuck)
			{
				// The bump UI and challenge progress apply to the player only, and never after the
				// race finishes.
				if (IsPlayer && Singleton<CircuitManager>.Instance.CircuitState != CircuitManager.GameState.Finish)
				{
					Singleton<CircuitManager>.Instance.CircuitWindow.ShowImmovableDash();
					Singleton<ChallengesManager>.Instance.ProgressChallenge(ChallengesManager.ChallengesType.BumpOpponent, 1f);
				}

				if (IsPlayer)
				{
					m_FxController.ShowBumpFx(i_Col.ClosestPointOnBounds(m_KartVisual.position));
				}

				m_KartAudio.PlaySound(AudioID_Global.fx_bump);
				m_KartAudio.PlaySound(AudioID_Global.veh_bump);

				// Hitting an immovable kart always wipes this one out. An immovable kart itself
				// only plays the bump sounds.
				if (otherKart.Immovable)
				{
					WipeOut(collisionVector, 30.0f, true, true);
					m_FxController.AddVehicleFx(KartFxType.DamageHit, 2f);
				}
				else if (!Immovable)
				{
					// The other kart's offset expressed in this kart's local frame: z is ahead or
					// behind, x is left or right.
					Vector3 posOther = otherKart.transform.position;
					posOther -= transform.position;
					posOther = Quaternion.Inverse(transform.rotation) * posOther; //Since there might some rotation appart from its forward

					//Dash
					//Special case
					if (IsInDrift() || otherKart.IsInDrift())
					{
						if (otherKart.InDash() && InDash())
						{
							CancelDash();
						}
						else if (otherKart.InDash())
						{
							WipeOut(collisionVector, 30.0f, true, true);
							m_FxController.AddVehicleFx(KartFxType.DamageHit, 2f);
						}
						else if (!InDash())
						{
							ManageCollisions(otherKart, collisionVector, posOther);
						}
					}
					else
					{
						//Other in Dash
						if (InDash())
						{
							CancelDash();
						}
						else if (!otherKart.InDash())
						{
							ManageCollisions(otherKart, collisionVector, posOther);
						}
						else
						{
							m_KartAnim.SetTrigger(posOther.x < 0 ? m_HurtRight : m_HurtLeft);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// A head-on hit happens when the other kart is ahead by at most half our collider length.
	/// Example: length 2 and other 0.8 ahead gives 0.4, so we wipe out. Otherwise the hurt-back
	/// animation gets intensity (other speed - ours)/max, e.g. (10-6)/12 ≈ 0.33.
	/// </summary>
	private void ManageCollisions(Kart i_Other, Vector3 i_CollisionVector, Vector3 i_PosOther)
	{
		//Head on
		float posAlign = i_PosOther.z / m_ColliderBounds.size.z;
		if (posAlign > 0 && posAlign <= 0.5f)
		{
			WipeOut(i_CollisionVector, 30.0f, true, true);
			m_FxController.AddVehicleFx(KartFxType.DamageHit, 2f);
		}
		else
		{
			m_KartAnim.SetFloat(m_HurtIntensity, (i_Other.GetSpeed() - GetSpeed()) / m_MaxSpeed);
			m_KartAnim.SetTrigger(m_HurtBack);
		}
	}
	#endregion

	public State GetState()
	{
		return (State)m_SM.CurrentState;
	}

	/// <summary>
	/// Drives the wheel effect with the speed ratio including the gravity modifier.
	/// </summary>
	private void SetWheelEffect()
	{
		if (m_WheelEffect != null)
		{
			m_WheelEffect.MoveEffect(GetSpeedRatio());
		}
	}

	/// <summary>
	/// Start and end values of the speed easing that SetSpeed sets up and UpdateInput lerps
	/// between.
	/// </summary>
	float m_OriginalSpeed;
	float m_TargetSpeed;

	float m_OriginalMaxSpeed;

	public void SetMaxSpeed(float i_Multiplier)
	{
		m_MaxSpeed = m_OriginalMaxSpeed * i_Multiplier;
	}

	/// <summary>
	/// Accepts a new input percent unless input is locked or a SpeedModifier power-up is active; in
	/// that case the stored percent is reused. A negative i_Accelerate snaps the speed to percent
	/// times m_MaxSpeed and skips the slider curve. Otherwise the target is current max times
	/// slider(percent), with an easing time proportional to the gap. Example: max 12, modifier 1,
	/// slider(1)=1, speed 0 gives target 12 over 12/12*0.2 = 0.2 s, or 0.1 s with i_Accelerate 2.
	/// </summary>
	public void SetSpeed(float i_Perc, float i_Accelerate = 1f)
	{
		if (!IsInputLocked() && !m_PowerUp.HasPowerUp(PowerUpType.SpeedModifier))
		{
			m_LockedInputPercent = i_Perc;
		}
		else
		{
			i_Perc = m_LockedInputPercent;
		}

		float speedModifier = m_SpeedMultiplier.GetSpeedModifier();
		m_CurrentMaxSpeed = m_MaxSpeed * speedModifier;

		if (i_Accelerate < 0f)
		{
			m_CurrentSpeed = i_Perc * m_MaxSpeed;
			m_TargetSpeed = m_CurrentSpeed;
			m_OriginalSpeed = m_CurrentSpeed;
		}
		else
		{
			m_TargetSpeed = m_CurrentMaxSpeed * m_SliderCurve.Evaluate(i_Perc);
			m_OriginalSpeed = m_CurrentSpeed;

			// Deceleration is measured against m_MaxSpeed and acceleration against the current
			// max. An equal target gives a zero duration, and UpdateInput then skips the easing.
			if (m_TargetSpeed < m_OriginalSpeed)
				m_SpeedTimerFull = ((m_OriginalSpeed - m_TargetSpeed) / m_MaxSpeed) * m_DecelerationTime;
			else
				m_SpeedTimerFull = ((m_TargetSpeed - m_OriginalSpeed) / m_CurrentMaxSpeed) * m_AccelerationTime;

			m_SpeedTimerFull /= i_Accelerate;

			m_SpeedTimer = 0f;
		}
	}

	public void ReleaseTrigger()
	{
		m_KartAudio.PlaySound(AudioID_Global.veh_engine_liftpedal);
	}
	/// <summary>
	/// Clamped speed, including drift velocity, from the last UpdatePosition.
	/// </summary>
	float m_LastFrameSpeed = 0;
	public float GetSpeedLastFrame()
	{
		return m_LastFrameSpeed;
	}

	public float GetSpeed()
	{
		return m_CurrentSpeed + m_GravityModifier;
	}

	/// <summary>
	/// Not clamped: gravity or boosts can push it above 1, and a negative gravity modifier can push
	/// it below 0.
	/// </summary>
	public float GetSpeedRatio(bool i_IncludeVelocity = true)
	{
		return (m_CurrentSpeed + (i_IncludeVelocity ? m_GravityModifier : 0f)) / m_MaxSpeed;
	}

	/// <summary>
	/// GetDrift reads m_WipeOut and GetSignedDrift reads m_Drift.
	/// </summary>
	public float GetDrift()
	{
		return m_WipeOut.GetValue();
	}

	public float GetSignedDrift()
	{
		return m_Drift.GetValue();
	}

	public bool IsInDrift()
	{
		return m_WipeOut.GetValue() > m_FxController.m_SkidMilestone[DRIFT_START].m_SkidStateMileStone; // first fx skid milestone
	}

	private void ChangeState(int i_State)
	{
		m_SM.SetState(i_State);
	}

	#region States
	/// <summary>
	/// Resets the drift countdown, so drift values skip their first frames after a dash or wipe-out
	/// ends.
	/// </summary>
	private void EnterInput()
	{
		ResetDrift();
	}

	/// <summary>
	/// Each frame in Input: the rear-end check, speed easing, movement, drift-based wipe-out,
	/// falling off, the slope gravity modifier, drift velocity, animation blends, then start and
	/// stop effects and audio.
	/// </summary>
	private void UpdateInput()
	{
		RaycastHit hit;
		// A faster kart hitting a slower one ahead snaps the other to 1.5 times our ratio and us
		// to 0.9 times ours. Example: our speed 10, base max 12: the other goes to 10/12*1.5*12 =
		// 15 and we go to 9, unless a lock substitutes the stored percent.
		if (Physics.Raycast(transform.position, transform.forward, out hit, m_CollisionDistance, (int)m_KartLayer))
		{
			Kart otherKart = hit.collider.GetComponent<Kart>();
			if (!otherKart.IsInWipeOut() && otherKart.GetSpeed() < GetSpeed())
			{
				otherKart.SetSpeed((GetSpeed() / otherKart.m_OriginalMaxSpeed) * 1.5f, -1f);
				SetSpeed((GetSpeed() / m_OriginalMaxSpeed) * 0.9f, -1f);

				m_KartAnim.SetFloat(m_HurtIntensity, (otherKart.GetSpeed() - GetSpeed()) / m_OriginalMaxSpeed * 0.5f);
				m_KartAnim.SetTrigger(m_HitObstacle);
			}
		}

		if (m_SpeedTimerFull > 0f)
		{
			m_SpeedTimer = Mathf.Clamp(m_SpeedTimer + Time.deltaTime, 0f, m_SpeedTimerFull);
			m_CurrentSpeed = Mathf.Lerp(m_OriginalSpeed, m_TargetSpeed, m_SpeedTimer / m_SpeedTimerFull);
		}

		UpdatePosition();

		// signedMaxDrift holds m_WipeOut's value and maxDrift holds m_Drift's value.
		float signedMaxDrift = m_WipeOut.GetValue();
		float maxDrift = m_Drift.GetValue();
		m_FxController.SkidIntensity(m_WipeOut.GetSignedValue());
		m_KartAudio.CheckSkidSound();

		if (IsPlayer && GetSpeedRatio() >= 0.99f && Singleton<CircuitManager>.Instance.CircuitState != CircuitManager.GameState.Finish)
		{
			Singleton<ChallengesManager>.Instance.ProgressChallenge(ChallengesManager.ChallengesType.SecondsFullSpeed, Time.deltaTime);
		}

		// Invincibility or a Magnet power-up suspends the timer without resetting it. Once the
		// value has held at 1 or more for longer than m_TimeInMaxDrift, the kart stops and is
		// thrown forward and to the side opposite the drift sign.
		if (!IsInvincible() && !PowerUp.HasPowerUp(PowerUpType.Magnet))
		{
			//Wipe Out after 1sec in drift
			//WipeOut if signedMaxDrift at 1 for a certain time
			if (signedMaxDrift >= 1f)
			{
				m_WipeOutTimer += Time.deltaTime;
			}
			else
			{
				m_WipeOutTimer = 0f;
			}

			if (m_WipeOutTimer > m_TimeInMaxDrift)
			{
				m_SpeedTimer = 0f;
				m_CurrentSpeed = 0f;

				Vector3 wipeOutDirection = m_KartVisual.forward;

				if (maxDrift > 0)
				{
					wipeOutDirection += -m_KartVisual.right;
				}
				else
				{
					wipeOutDirection += m_KartVisual.right;
				}

				WipeOut(wipeOutDirection, 30.0f, true, true);
			}
		}

		//Fall Out
		float slopeAngle = Vector3.Dot(m_PosInfo.m_Normal, Vector3.down);
		if (slopeAngle > 0)
		{
			float maxFallSpeed = Mathf.Lerp(m_SpeedRatioAtRightAngle, m_SpeedRatioPointingDown, slopeAngle);
			float currentSpeed = m_CurrentSpeed;

			if (currentSpeed < maxFallSpeed * m_MaxSpeed)
			{
				WipeOut(m_PosInfo.m_Normal, 5f, true, true);

				if (IsPlayer)
				{
					KartCamera.Instance.SetCameraState(KartCamera.AnimatorState.UpsideDown);
				}
			}
		}

		//Gravity Modifier
		float dot = ((Vector3.Dot(transform.forward, Vector3.up)) * -1f);
		if (Mathf.Abs(dot) > 0.1f)
		{
			if (dot > 0)
			{
				m_GravityModifier += dot * m_Gravity * Time.deltaTime;
			}
			else if (m_GravityModifier > 0)    //Not 0 cause of float precision, the value will always have the same as the sign
			{
				m_GravityModifier += dot * m_Gravity * Time.deltaTime;
			}
			else
			{
				m_GravityModifier += dot * m_Gravity * (1f - GetSpeedRatio(false)) * Time.deltaTime;
			}
		}
		else if (m_GravityModifier < 0f && GetSpeedRatio(false) > 0.01f)
		{
			m_GravityModifier = 0f;
		}

		// Friction, clamping and the snap apply every frame. Example: -1 shrinks by 0.95 per frame
		// and falls under 0.25 after about 28 frames.
		m_GravityModifier *= m_GravityFriction;
		m_GravityModifier = Mathf.Clamp(m_GravityModifier, -m_GravityVelClamp, m_GravityVelClamp);

		if (Mathf.Abs(m_GravityModifier) < m_GravityVelMin)
		{
			m_GravityModifier = 0f;
		}

		if (m_GravityModifier > 15f)
		{
			m_FxController.SetSpeedBoost(true, IsPlayer);
			m_SpeedBoost = true;
		}
		else
		{
			m_FxController.SetSpeedBoost(false, IsPlayer);
			m_SpeedBoost = false;
		}

		//Drift Acceleration
		if (Mathf.Abs(maxDrift) > 0.1f)
		{
			m_DriftVelocity += m_DriftAccel * Mathf.Abs(maxDrift) * Time.deltaTime;
		}

		m_DriftVelocity *= m_DriftFriction;
		if (m_DriftVelocity < m_DriftVelMin)
		{
			m_DriftVelocity = 0f;
		}

		{
			// Read before this frame's blend update. The blend moves at 0.5 per second, so it
			// takes 0.2 s to go from 0 to its 0.1 cap.
			float crazyRatio = ((m_CurrentSpeed / m_MaxSpeed) + m_SpeedBoostBlend);

			if (m_SpeedBoost)
			{
				if (m_SpeedBoostBlend < 0.1f)
				{
					m_SpeedBoostBlend += Time.deltaTime * 0.5f;
					if (m_SpeedBoostBlend > 0.1f)
					{
						m_SpeedBoostBlend = 0.1f;
					}
				}
			}
			else
			{
				if (m_SpeedBoostBlend > 0f)
				{
					m_SpeedBoostBlend -= Time.deltaTime * 0.5f;
					if (m_SpeedBoostBlend < 0f)
					{
						m_SpeedBoostBlend = 0f;
					}
				}
			}

			m_KartAnim.SetFloat(m_DirectionBlend, crazyRatio);
			m_KartAnim.SetFloat(m_DriftBlend, maxDrift * -1f);
			m_Goldfish.SetDriftBlend(maxDrift);
		}

		// The start effects fire only when speed leaves exactly zero.
		if (m_PreviousSpeed == 0 && m_CurrentSpeed > 0)
		{
			m_KartAnim.SetTrigger(m_StartTrigger);
			m_Goldfish.SetAnim(GoldfishAnim.Start);
			m_FxController.AddVehicleFx(KartFxType.Start, 0.75f);
		}

		// The brake effects play once per stop, and only when the target has dropped to zero while
		// still above half the max speed.
		if (m_TargetSpeed == 0 && !m_ShownFxBreak)
		{
			if (m_CurrentSpeed > m_MaxSpeed / 2)
			{
				m_KartAnim.SetTrigger(m_BreakTrigger);
				m_FxController.AddVehicleFx(KartFxType.Break, 0.75f);
			}

			m_ShownFxBreak = true;
		}

		if (m_TargetSpeed > 0)
		{
			m_ShownFxBreak = false;
		}

		// Engine and grip loop audio start on leaving zero and stop on reaching exactly zero.
		if (m_CurrentSpeed > 0 && m_PreviousSpeed == 0)
		{
			m_KartAudio.PlaySound(AudioID_Global.veh_engine_ignition);
			m_KartAudio.StartEngineLoopSound();

			if (PowerUp.HasPowerUp(PowerUpType.Magnet))
			{
				m_KartAudio.PlaySound(AudioID_Global.veh_grip_loop);
			}
		}

		if (m_CurrentSpeed == 0 && m_PreviousSpeed > 0)
		{
			m_KartAudio.StopEngineLoopSound();
			m_KartAudio.PlaySound(AudioID_Global.veh_engine_stop);

			if (PowerUp.HasPowerUp(PowerUpType.Magnet))
			{
				m_KartAudio.StopSound(AudioID_Global.veh_grip_loop);
			}
		}

		m_PreviousSpeed = m_CurrentSpeed;
	}

	/// <summary>
	/// The clamp limit is the larger of the current max and the speed, so gravity can exceed the
	/// current max but drift velocity cannot add past it. Example: max 12, speed 10, drift 5 gives
	/// 12; speed 14, drift 5 gives 14.
	/// </summary>
	private void UpdatePosition()
	{
		float speed = GetSpeed();

		float maxSpeed = Mathf.Max(m_CurrentMaxSpeed, speed);
		float clampedSpeed = Mathf.Clamp(speed + m_DriftVelocity, -maxSpeed, maxSpeed);
		m_LastFrameSpeed = clampedSpeed;
		float totalSpeed = clampedSpeed * Time.deltaTime;

		if (IsPlayer && Singleton<CircuitManager>.Instance.CircuitState != CircuitManager.GameState.Finish)
		{
			Singleton<ChallengesManager>.Instance.ProgressChallenge(ChallengesManager.ChallengesType.TravelDistance, totalSpeed / 100f);	//In NKM, 100 = a meter.
		}

		m_PosInfo = m_VehicleActor.Move(totalSpeed);

		transform.position = m_PosInfo.m_Position;

		if (m_FuturActor != null)
		{
			m_FuturActor.Move(clampedSpeed * Time.deltaTime);
		}

		if (m_SetupDrift < 0)
		{
			// The sign combines lane direction, the piece's drift direction and whether the kart
			// travels forward or backward.
			float maxDriftDir = (m_VehicleActor.m_LaneDirection ? 1f : -1f) * m_VehicleActor.m_CurrentPiece.m_DriftDirection * Mathf.Sign(clampedSpeed);
			float laneDrift = m_VehicleActor.GetLaneDriftValue();

			//Update Drift Percentages.
			float speedRatio = GetSpeedRatio();

			bool isSpeedUp = m_SpeedMultiplier.HasSpeedMultiplier(SpeedMultiplierType.CurveBoost) || m_PowerUp.HasPowerUp(PowerUpType.SpeedModifier);
			bool hasMagnet = m_PowerUp.HasPowerUp(PowerUpType.Magnet);

			m_WipeOut.SetValue(laneDrift, speedRatio, maxDriftDir, isSpeedUp, hasMagnet);
			m_Drift.SetValue(m_WipeOut.GetSignedValue());
			m_CurveBoost.SetValue(m_WipeOut.GetTargetValue(), maxDriftDir);

		}

		// Rotation eases toward the track rotation by m_RotationSpeed * deltaTime each frame,
		// while position snaps.
		transform.rotation = Quaternion.Lerp(transform.rotation, m_PosInfo.GetRotation(), m_RotationSpeed * Time.deltaTime);

		m_SetupDrift--;
	}

	private void ResetDrift()
	{
		m_SetupDrift = 2;
	}
	#endregion

	#region DashState
	/// <summary>
	/// True in the Dash state or while the actor's position info still reports a dash.
	/// </summary>
	public bool InDash()
	{
		return m_SM.CurrentState == (int)State.Dash || m_VehicleActor.m_PosInfo.m_InDash;
	}

	/// <summary>
	/// A dash starts only from Input, when unlocked, not already dashing, not wiping out and inside
	/// a dash-enabled zone.
	/// </summary>
	public void StartDash()
	{
		if (!IsInputLocked() && !InDash() && m_SM.CurrentState == (int)State.Input && !IsInWipeOut() && m_DashEnableZone)
		{
			ChangeState((int)State.Dash);
			m_KartAudio.PlaySound(AudioID_Global.veh_changelande);
		}
	}

	public void CancelDash()
	{
		if (InDash())
		{
			m_SM.ForceSetState((int)State.Dash);
		}
	}

	/// <summary>
	/// Clears slope and drift velocity, so the lane change starts from base speed. The actor's
	/// StartDash picks the direction and triggers the matching animation.
	/// </summary>
	private void EnterDash()
	{
		m_GravityModifier = 0f;
		m_DriftVelocity = 0f;

		var distance = m_MinDashDistance + GetSpeedRatio() * (m_MaxDashDistance - m_MinDashDistance);
		m_DashDirectionRight = m_VehicleActor.StartDash(distance);
		m_FxController.CreateDashFX(this, DashDirectionRight);
		if (m_DashDirectionRight)
		{
			m_KartAnim.SetTrigger(m_DashRight);
		}
		else
		{
			m_KartAnim.SetTrigger(m_DashLeft);
		}
	}

	/// <summary>
	/// Moves at a fixed m_DashSpeedRatio * m_MaxSpeed regardless of current speed, e.g. 0.95*12 =
	/// 11.4 per second. It returns to Input once the actor reports the dash is over, and ExitDash
	/// then repositions the future actor.
	/// </summary>
	private void UpdateDash()
	{
		float speed = m_DashSpeedRatio * m_MaxSpeed * Time.deltaTime;
		m_PosInfo = m_VehicleActor.Move(speed);

		transform.position = m_PosInfo.m_Position;

		transform.rotation = Quaternion.Lerp(transform.rotation, m_PosInfo.GetRotation(), m_RotationSpeed * Time.deltaTime);

		if (!m_PosInfo.m_InDash)
		{
			ChangeState((int)State.Input);
		}
	}

	private void ExitDash()
	{
		if (m_FuturActor != null)
		{
			m_FuturActor.Reposition(m_VehicleActor, m_FuturActorDistance);
		}
	}
	#endregion

	#region WipeOutState
	/// <summary>
	/// Also checks the pending next state, so a wipe-out requested earlier in the same frame blocks
	/// a second one.
	/// </summary>
	public bool IsInWipeOut()
	{
		return m_SM.CurrentState == (int)State.WipeOut || m_SM.NextState == (int)State.WipeOut;
	}

	/// <summary>
	/// i_CanBeInvincible false lets the wipe-out bypass invincibility. The y component is replaced
	/// before normalising. Example: (1,0,1) becomes (1,0.25,1), normalised then scaled by the
	/// force.
	/// </summary>
	private void WipeOut(Vector3 i_ImpactDirection, float i_Force = 30.0f, bool i_AddYVelocity = true, bool i_CanBeInvincible = true)
	{
		if (IsInWipeOut())
		{
			return;
		}

		if (IsInvincible() && i_CanBeInvincible)
		{
			return;
		}

		ChangeState((int)State.WipeOut);

		//Make it fly sightly
		if (i_AddYVelocity)
		{
			i_ImpactDirection.y = 0.25f;
		}

		m_WipeOutContainer.StartWipeOut(i_ImpactDirection.normalized * i_Force);
		m_KartAudio.PlaySound(AudioID_Global.veh_outofcontrol);
		m_KartAudio.PlaySound(AudioID_Global.fx_outofcontrol);
	}


	/// <summary>
	/// Stops the kart, clears the lock, effects and all controllers, and detaches the goldfish from
	/// the visual. The goldfish end animation is scheduled 0.5 s before m_WipeOutTime, e.g. at 2.5
	/// s for 3 s. Leaving the state goes through WipeOutComplete.
	/// </summary>
	private void EnterWipeOut()
	{
		StopKart();
		m_LockedInputToDo = 0f;
		m_FxController.SkidIntensity(0);
		m_KartAudio.CheckSkidSound();
		m_FxController.RemoveVehicleFx(KartFxType.Shocked);
		m_Drift.Clear();
		m_WipeOut.Clear();
		m_CurveBoost.Clear();
		m_SpeedMultiplier.Clear();
		m_DidCircuitPieceUnharmed = false;

		if (m_WipedOutCallback != null) m_WipedOutCallback(true);

		m_Goldfish.SetAnim(GoldfishAnim.WipeOutStart);
		m_Goldfish.transform.SetParent(transform.parent);

		if (this == Singleton<CircuitManager>.Instance.PlayerKart)
		{
			m_Goldfish.transform.rotation = KartCamera.Instance.transform.rotation;
		}

		Invoke("StartGoldfishWipeOutEndAnim", m_WipeOutTime - 0.5f);

		if (this == Singleton<CircuitManager>.Instance.PlayerKart)
		{
			Singleton<CircuitManager>.Instance.CircuitWindow.HideShockedFx();
		}

		m_FxController.DeactivateAllFx();

		m_TimeSpendWipeOut = 0f;

		if (IsPlayer)
		{
			Singleton<TutorialManager>.Instance.WipeOut();
		}
	}

	/// <summary>
	/// After the threshold, the drift blend moves 10% toward zero each frame, e.g. 1, 0.9, 0.81.
	/// </summary>
	private void UpdateWipeOut()
	{
		m_TimeSpendWipeOut += Time.deltaTime;

		//At the end we "revert" to normal camera so we have to lerp to its value.
		if (m_TimeSpendWipeOut > m_TimeSpendWipeOut_ToLerp)
		{
			float value = m_KartAnim.GetFloat(m_DriftBlend);

			float lerp = Mathf.Lerp(value, 0f, 0.1f);
			m_KartAnim.SetFloat(m_DriftBlend, lerp);
		}
	}

	/// <summary>
	/// The actor's CompleteWipeOut supplies the respawn placement. A pooled spawn effect plays, and
	/// the goldfish is reattached to the visual's "jFish" child with a zero local offset.
	/// </summary>
	private void ExitWipeOut()
	{
		m_WipeOutContainer.Remove();

		m_PosInfo = m_VehicleActor.CompleteWipeOut();
		transform.position = m_PosInfo.m_Position;
		transform.rotation = m_PosInfo.GetRotation();

		Singleton<PoolManager>.Instance.GetObjectForType("fxKartSpawn", transform.position, transform.rotation, false);

		if (m_FuturActor != null)
		{
			m_FuturActor.Reposition(m_VehicleActor, m_FuturActorDistance);
		}

		m_Goldfish.transform.SetParent(m_KartVisual.FindDeepChild("jFish"));
		m_Goldfish.transform.localEulerAngles = Vector3.zero;
		m_Goldfish.transform.localPosition = Vector3.zero;

		if (IsPlayer)
		{
			KartCamera.Instance.SetCameraState(KartCamera.AnimatorState.Idle);
		}

		//When the player switch the same time a kart, swap the lane so the player can be trapped
		if (!IsPlayer && GetComponent<BoxCollider>().bounds.Intersects(Singleton<CircuitManager>.Instance.PlayerKart.GetComponent<BoxCollider>().bounds))
		{
			m_VehicleActor.m_CurrentLane = m_VehicleActor.m_CurrentPiece.GetOtherLane(m_VehicleActor.m_CurrentLane);
		}
	}

	public void StartGoldfishWipeOutEndAnim()
	{
		m_Goldfish.SetAnim(GoldfishAnim.WipeOutEnd);
	}

	/// <summary>
	/// Invincibility is set before returning to Input, so drift and contacts cannot immediately
	/// wipe the kart out again.
	/// </summary>
	public void WipeOutComplete()
	{
		SetInvincible(m_InvincibilityAfterWipeOut);

		ChangeState((int)State.Input);
	}
	#endregion

	#region Locked State
	/// <summary>
	/// Start and finish handlers given to the PowerUpController in Awake; they start and stop the
	/// matching loop sounds.
	/// </summary>
	public void PowerUpStart(PowerUpType i_Type)
	{
		m_KartAudio.PlaySound(AudioID_Global.fx_powerup_general_pickedup);

		switch (i_Type)
		{
			case PowerUpType.Magnet:
				m_KartAudio.PlaySound(AudioID_Global.veh_grip_loop);
				m_KartAudio.PlaySound(AudioID_Global.fx_powerup_magnet_loop);
				break;

			case PowerUpType.SpeedModifier:
				m_KartAudio.PlaySound(AudioID_Global.fx_powerup_boost_loop);
				break;

			case PowerUpType.Freezer:
				m_KartAudio.PlaySound(AudioID_Global.fx_powerup_freeze_loop);
				break;
		}
	}

	public void PowerUpFinish(PowerUpType i_Type, bool i_TimeUp)
	{
		m_KartAudio.PlaySound(AudioID_Global.fx_powerup_general_effectover);

		switch (i_Type)
		{
			case PowerUpType.Magnet:
				m_KartAudio.StopSound(AudioID_Global.veh_grip_loop);
				m_KartAudio.StopSound(AudioID_Global.fx_powerup_magnet_loop);
				break;

			case PowerUpType.SpeedModifier:
				m_KartAudio.StopSound(AudioID_Global.fx_powerup_boost_loop);
				break;

			case PowerUpType.Freezer:
				m_KartAudio.StopSound(AudioID_Global.fx_powerup_freeze_loop);
				break;
		}
	}

	/// <summary>
	/// Only extends: with 0.4 s remaining, a request for 1 sets 1, while a request for 0.3 leaves
	/// 0.4.
	/// </summary>
	public void SetInvincible(float i_InvincibilityTime)
	{
		//Do not allow 2 stack cause if u have 2 perilToy it would break the duration.
		if (i_InvincibilityTime <= m_InvincibilityTime)
			return;

		m_InvincibilityTime = i_InvincibilityTime;
	}

	public bool IsInvincible()
	{
		return m_InvincibilityTime > 0f;
	}

	/// <summary>
	/// Stops the kart and locks input for m_StopDuration with a stored percent of 0, so SetSpeed
	/// keeps targeting zero during the lock. The -1 gravity modifier makes GetSpeed negative for
	/// about 28 frames. Zeroing the previous speed makes the start trigger fire when the kart moves
	/// again.
	/// </summary>
	public void PerilToy()
	{
		m_DidCircuitPieceUnharmed = false;

		m_KartAnim.SetFloat(m_HurtIntensity, GetSpeedRatio());
		m_KartAnim.SetTrigger(m_HitObstacle);
		m_Goldfish.SetAnim(GoldfishAnim.HitObstacle);

		StopKart();
		m_GravityModifier = -1;

		m_PreviousSpeed = 0f;
		m_LockedInputPercent = 0f;
		m_LockedInputToDo = m_StopDuration;

		m_KartAudio.PlaySound(AudioID_Global.fx_bump);
		m_KartAudio.PlaySound(AudioID_Global.veh_bump);

		if (m_WipedOutCallback != null) m_WipedOutCallback(false);

		if (IsPlayer)
		{
			KartCamera.Instance.SetCameraState(KartCamera.AnimatorState.Bump, 0f, 0.5f);
		}
	}

	/// <summary>
	/// The hit effect is added only when the wipe-out conditions pass.
	/// </summary>
	public void PushWipeOut(Vector3 i_Direction, float i_Force = 30.0f, bool i_HitFx = true, bool i_AddYVelocity = true, bool i_CanBeInvincible = true)
	{
		if (!IsInWipeOut() && (!IsInvincible() || !i_CanBeInvincible))
		{
			WipeOut(i_Direction, i_Force, i_AddYVelocity, i_CanBeInvincible);

			if (i_HitFx)
			{
				m_FxController.AddVehicleFx(KartFxType.DamageHit, 2f);
			}
		}
	}

	/// <summary>
	/// Will keep the kart WipeOut, but its twist will be changed, creating good vfx
	/// </summary>
	/// <param name="i_Direction"></param>
	/// <param name="i_Force"></param>
	public void WipeOutAngularVelocity(Vector3 i_Direction, float i_Force = 3f)
	{
		m_WipeOutContainer.AddAngularVelocity(i_Direction * i_Force);
	}

	/// <summary>
	/// Triggers above m_SoapPerilSpeedPercentActivate of the max speed, or always for a blower.
	/// Invincibility blocks it. The soap effect lasts the peril duration plus 2 s, and only for
	/// non-blower hits.
	/// </summary>
	public void SoapCollision(bool i_Blower)
	{
		if (GetSpeedRatio() > m_SoapPerilSpeedPercentActivate || i_Blower)
		{
			if (!IsInvincible())
			{
				m_DidCircuitPieceUnharmed = false;

				if (i_Blower == false)
				{
					m_FxController.AddVehicleFx(KartFxType.Soap, m_SoapPerilDuration + 2.0f);
				}

				m_KartAnim.SetTrigger(m_SoapTrigger);
				m_SpeedMultiplier.AddSpeedMultiplier(SpeedMultiplierType.Soap, m_SoapPerilSpeedMultiplier, m_SoapPerilDuration);

				m_Goldfish.SetAnim(GoldfishAnim.Scared);

				m_KartAudio.PlaySound(AudioID_Global.veh_spin);
				m_KartAudio.PlaySound(AudioID_Global.fx_spin);
				m_Goldfish.SetAnim(GoldfishAnim.PerilLeft_Bubble);

				if (IsPlayer)
				{
					KartCamera.Instance.SetCameraState(KartCamera.AnimatorState.Bubble, 0, m_SoapPerilDuration);
				}
			}
		}
	}
	/// <summary>
	/// Input is locked here, so SetSpeed reuses the stored 0 percent. The 10000 divisor shortens
	/// any easing it sets up to a negligible time.
	/// </summary>
	public void PoliceCollision(float i_Duration)
	{
		StopKart();

		m_LockedInputPercent = 0f;
		m_LockedInputToDo = i_Duration;
		
		m_DidCircuitPieceUnharmed = false;
				
		m_CurveBoost.Clear();
		m_SpeedMultiplier.Clear();
		m_Drift.Clear();

		SetSpeed(0, 10000);

		if (IsPlayer)
		{
			KartCamera.Instance.SetCameraState(KartCamera.AnimatorState.Bump, 0f, 0.5f);
		}
	}
	/// <summary>
	/// Locks input for 20 s; MagnetRelease cuts the lock to 0.25 s.
	/// </summary>
	public void MagnetCollision()
	{
		StopKart();

		m_LockedInputPercent = 0f;
		m_LockedInputToDo = 20.0f;

		m_KartAnim.SetBool(m_MagnetTrigger, true);
		m_KartAnim.SetFloat(m_DirectionBlend, 0);
		m_KartAnim.SetFloat(m_DriftBlend, 0);

		m_MagnetStuck = true;

		m_DidCircuitPieceUnharmed = false;
		m_Goldfish.SetAnim(GoldfishAnim.PerilLeft_Magnet);

		if (IsPlayer)
		{
			KartCamera.Instance.SetCameraState(KartCamera.AnimatorState.Magnet);
		}

		m_FxController.SetShadowVisible(false);
	}

	public void MagnetRelease()
	{
		m_LockedInputToDo = 0.25f;

		m_KartAnim.SetBool(m_MagnetTrigger, false);

		m_MagnetStuck = false;

		if (IsPlayer)
		{
			KartCamera.Instance.SetCameraState(KartCamera.AnimatorState.Idle);
		}

		m_FxController.SetShadowVisible(true);
	}

	/// <summary>
	/// Invincibility blocks the shock. It locks input for the shock duration, and EnterWipeOut
	/// removes its effect.
	/// </summary>
	public void ShockCollision()
	{
		if (!IsInvincible())
		{
			m_FxController.AddVehicleFx(KartFxType.Shocked, m_ShockPerilDuration);
			m_LockedInputToDo = m_ShockPerilDuration;
			m_KartAudio.PlaySound(AudioID_Global.veh_shocked_loop, m_ShockPerilDuration);
		}
	}

	public bool IsInputLocked()
	{
		return m_LockedInputToDo > 0f;
	}

	public bool CanBeWipedOut()
	{
		return !IsInWipeOut() && !IsInvincible();
	}

	/// <summary>
	/// The easing timers are left alone. Because the original and target are both zero, any
	/// remaining easing keeps the speed at zero.
	/// </summary>
	private void StopKart()
	{
		m_KartAudio.StopSound(AudioID_Global.veh_speedboost);
		m_KartAudio.StopSound(AudioID_Global.veh_curveboost_buildup);

		m_GravityModifier = 0f;
		m_DriftVelocity = 0f;
		m_CurrentSpeed = 0f;

		m_TargetSpeed = 0f;
		m_OriginalSpeed = 0f;
	}
	#endregion

	#region Debug
	/// <summary>
	/// The ratio floor of 0.5 keeps a near-perfect curve boost from scaling to almost nothing.
	/// Example: multiplier 0.5 and ratio 0.3 give a 0.25 multiplier for i_Time seconds. The
	/// wipe-out value is cleared and copied to the drift controller, and the end is scheduled with
	/// Invoke.
	/// </summary>
	public void OnCurveBoostStart(float i_Time, float i_Multiplier, float i_Ratio)
	{
		//To avoid to give less than 1% when you do a millimeter perfect curve boost
		if (i_Ratio < 0.5f)
			i_Ratio = 0.5f;

		if (m_CurveBoostCallback != null) m_CurveBoostCallback(i_Time, i_Ratio, true);

		m_WipeOut.Clear();
		m_Drift.SetValue(m_WipeOut.GetSignedValue());

		m_SpeedMultiplier.AddSpeedMultiplier(SpeedMultiplierType.CurveBoost, i_Multiplier * i_Ratio, i_Time);

		m_FxController.AddVehicleFx(KartFxType.Start, i_Time);
		m_FxController.SetCurveBoost(true, IsPlayer);

		m_KartAudio.PlaySound(AudioID_Global.veh_speedboost);

		if (IsPlayer && Singleton<CircuitManager>.Instance.CircuitState != CircuitManager.GameState.Finish)
		{
			Singleton<ChallengesManager>.Instance.ProgressChallenge(ChallengesManager.ChallengesType.DoCurveBoost, 1f);
		}

		Invoke("OnCurveBoostEnd", i_Time);
	}

	/// <summary>
	/// The stored percent is forced to 1, and current and target speed jump straight to the current
	/// max times slider(1). While the SpeedModifier power-up is active, SetSpeed keeps reusing
	/// percent 1.
	/// </summary>
	public void OnPowerUpBoostStart(float i_Time, float i_Multiplier, float i_Ratio)
	{
		if (m_CurveBoostCallback != null) m_CurveBoostCallback(i_Time, i_Ratio, false);

		m_LockedInputPercent = 1;
		m_WipeOut.Clear();
		m_Drift.SetValue(m_WipeOut.GetSignedValue());

		m_PowerUp.AddSpeedModifier(i_Multiplier, i_Time);
		float speedModifier = m_SpeedMultiplier.GetSpeedModifier();
		float m_CurrentMaxSpeed = m_MaxSpeed * speedModifier;

		m_CurrentSpeed = m_TargetSpeed = m_CurrentMaxSpeed * m_SliderCurve.Evaluate(m_LockedInputPercent);


		m_FxController.AddVehicleFx(KartFxType.Start, i_Time);
		m_FxController.SetPowerUpBoost(true, IsPlayer);

		m_KartAudio.PlaySound(AudioID_Global.veh_speedboost);

		if (IsPlayer && Singleton<CircuitManager>.Instance.CircuitState != CircuitManager.GameState.Finish)
		{
			Singleton<ChallengesManager>.Instance.ProgressChallenge(ChallengesManager.ChallengesType.DoRocketBoost, 1f);
		}

		Invoke("OnPowerUpBoostEnd", i_Time);
	}

	private void OnCurveBoostEnd()
	{
		m_FxController.SetCurveBoost(false, IsPlayer);

		m_KartAudio.StopSound(AudioID_Global.veh_speedboost);
	}

	private void OnPowerUpBoostEnd()
	{
		m_FxController.SetPowerUpBoost(false, IsPlayer);

		m_KartAudio.StopSound(AudioID_Global.veh_speedboost);
	}
	#endregion

	#region Callbacks
	/// <summary>
	/// Awards a challenge for the piece just left only when no hazard occurred since entering it. A
	/// looping piece takes precedence over a peril piece.
	/// </summary>
	public void ChangePieceCallback(CircuitPiece i_CircuitPiece)
	{
		// If we didn't hit incident on some piece, we upload the challenge
		if (m_DidCircuitPieceUnharmed && m_LastPiece != null)
		{
			if (m_LastPiece.m_IsLooping)
			{
				Singleton<ChallengesManager>.Instance.ProgressChallenge(ChallengesManager.ChallengesType.DoLoopingStunt, 1f);
			}
			else if (m_LastPiece.m_IsPeril)
			{
				Singleton<ChallengesManager>.Instance.ProgressChallenge(ChallengesManager.ChallengesType.DoPerilUnharmed, 1f);
			}
		}

		// every time we update the piece, we now set our m_DidCircuitPieceUnharmed to true
		m_DidCircuitPieceUnharmed = true;
		m_LastPiece = i_CircuitPiece;
	}
	#endregion

	[HideInInspector]
	public bool m_IsInSpaceTunnel;
	float m_CurrentTunnelDistance;
	float m_CurrentTunnelDistanceRemaining;
	AnimationCurve m_ShrinkAnimCurve;
	Vector3 m_CurrentTunnelExit;

	/// <summary>
	/// Forces full input and adds 0.9 s of input lock. It stores the curve, total distance and exit
	/// point that FixedUpdateInTunnel uses.
	/// </summary>
	public void OnEnterTunnel(AnimationCurve i_Curve, float i_Distance, Vector3 i_TunnelExit)
	{
		m_ShrinkAnimCurve = i_Curve;
		m_IsInSpaceTunnel = true;

		LockedInputPercent = 1.0f;
		LockInputToDo += 0.9f; 

		m_CurrentTunnelDistance = i_Distance;

		m_CurrentTunnelExit = i_TunnelExit;

		if (IsPlayer)
		{
			KartCamera.Instance.SetNearPlane(0.01f);
		}
	}

	/// <summary>
	/// Only while the race is Active. The distance already covered, clamped to the tunnel length,
	/// is fed to the curve as a fraction. The result p is raised to 1.3 for a uniform scale; for
	/// example p = 0.5 gives a scale of about 0.41. The player camera distance follows p.
	/// </summary>
	private void FixedUpdateInTunnel()
	{
		if (Singleton<CircuitManager>.Instance.CircuitState == CircuitManager.GameState.Active)
		{
			var currentKartPosition = this.transform.position;

			m_CurrentTunnelDistanceRemaining = Vector3.Distance(currentKartPosition, m_CurrentTunnelExit);

			float ratio = Mathf.Clamp(m_CurrentTunnelDistance - m_CurrentTunnelDistanceRemaining, 0.0f, m_CurrentTunnelDistance);

			float percent = m_ShrinkAnimCurve.Evaluate(ratio / m_CurrentTunnelDistance);
			float scaleAmount = Mathf.Pow(percent, 1.3f);

			transform.localScale = new Vector3(scaleAmount, scaleAmount, scaleAmount);

			if (IsPlayer)
			{
				KartCamera.Instance.SetCameraDistanceModifier(percent);
			}
		}
	}

	/// <summary>
	/// Restores unit scale and removes the 0.9 s added on entry without going below zero.
	/// </summary>
	public void OnExitTunnel()
	{
		transform.localScale = Vector3.one;
		m_IsInSpaceTunnel = false;

		LockInputToDo = Math.Max(LockInputToDo - 0.9f, 0);

		if (IsPlayer)
		{
			KartCamera.Instance.SetNearPlane(1f);
		}
	}
}
