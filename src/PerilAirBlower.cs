/*
 * Runs an air-blower hazard that switches between blowing and idle phases, each lasting a random
 * time between its min and max. Update counts down the current phase, and SetActive flips the
 * state, draws a new timer, sends the on or off trigger to every fan and starts or stops the loop
 * sound. When blowing stops, the colliders switch off at once; when it starts, they switch on only
 * after m_TimeActiveToHurt seconds. A kart on the m_CloseSpline lane is dashed aside, and any
 * other kart is wiped out along the blow direction.
 */
using System.Collections.Generic;
using Dreamteck.Splines;
using DRAVATRO.Audio;
using DRAVATRO.Attribute;
using UnityEngine;

/// <summary>
/// One fan unit. Only the first unit's rotor sets the blow direction, the animator takes the on and
/// off triggers, and the collider is the hurt zone that the timers switch.
/// </summary>
[System.Serializable]
public class AirBlower {
    public GameObject m_Helice;
    public Animator m_Fx;
    public Collider m_Collider;
}

public class PerilAirBlower : PerilPiece {
    /// <summary>
    /// Starts true, so the first phase after Start is a blowing phase.
    /// </summary>
    private bool m_IsActive = true;

    [Header("Blower Timer")]
    public float m_TimeActiveToDo_Min = 4.0f;
    public float m_TimeActiveToDo_Max = 6.0f;
    public float m_TimeActiveToHurt = 1.0f;
    public float m_TimeInactiveToDo_Min = 6.0f;
    public float m_TimeInactiveToDo_Max = 7.0f;

    [Header("Blower Effect")]
    public List<AirBlower> m_AirBlowerList = new List<AirBlower>();

    private Vector3 m_FinalDirection;
    private float m_TimeActiveToDo;
    public SplineComputer m_CloseSpline;
    private float m_TimeInactiveToDo;

    public AudioHandler m_BlowerAudio;

    #region Controller
    private const string HELICE_CONTROLLER_PATH = "Assets/Art/FX/Animation/fxPeril_AirBlower.controller";
    [ControllerParameter(HELICE_CONTROLLER_PATH)]
    public int m_HeliceOn;
    [ControllerParameter(HELICE_CONTROLLER_PATH)]
    public int m_HeliceOff;
    #endregion

    public void Start() {
        // The list needs at least one entry here, or the index throws.
        m_FinalDirection = -m_AirBlowerList[0].m_Helice.transform.forward;
        SetTimerActive();
        SetTimerInactive();
        // Cuts the first blowing phase to a random part of its drawn length. For example, a 5 s
        // draw gives a first phase of 0 to 5 s.
        m_TimeActiveToDo = Random.Range(0, m_TimeActiveToDo);
    }

    public void Update() {
        if (m_IsActive) {
            m_TimeActiveToDo -= Time.deltaTime;
            if (m_TimeActiveToDo < 0) {
                SetActive(false);
            }
        } else {
            m_TimeInactiveToDo -= Time.deltaTime;
            if (m_TimeInactiveToDo < 0) {
                SetActive(true);
            }
        }
    }

    #region Activation
    private void SetActive(bool i_active) {
        m_IsActive = i_active;

        if(i_active) {
            SetTimerActive();
            // Invoke finds the method by its name string, so renaming SetColliderActive breaks
            // this without a compile error.
            Invoke("SetColliderActive", m_TimeActiveToHurt);

            // Sound
            m_BlowerAudio.Play(AudioID_Global.obj_airblower_loop, transform);
        } else {
            SetTimerInactive();

            for (int i = 0; i < m_AirBlowerList.Count; i++) {
                m_AirBlowerList[i].m_Collider.enabled = false;
            }

            // Sound
            m_BlowerAudio.Stop(AudioID_Global.obj_airblower_loop);
        }

        for (int i = 0; i < m_AirBlowerList.Count; i++) {
            if (i_active) {
                m_AirBlowerList[i].m_Fx.SetTrigger(m_HeliceOn);
            } else {
                m_AirBlowerList[i].m_Fx.SetTrigger(m_HeliceOff);
            }
        }
    }

    public void SetColliderActive() {
        for(int i = 0; i < m_AirBlowerList.Count; i ++){
            m_AirBlowerList[i].m_Collider.enabled = true;
        }
    }

    private void SetTimerActive() {
        m_TimeActiveToDo = Random.Range(m_TimeActiveToDo_Min, m_TimeActiveToDo_Max);
    }

    private void SetTimerInactive() {
        m_TimeInactiveToDo = Random.Range(m_TimeInactiveToDo_Min, m_TimeInactiveToDo_Max);
    }
    #endregion

    #region Collision
    protected override void CollidedWithKart(Kart i_Kart, Vector3 i_CollisionPoint) {
        // A kart on the near lane gets a dash and a soap collision instead of a wipe-out.
        if (i_Kart.Actor.m_CurrentLane == m_CloseSpline) {
            i_Kart.StartDash();
            i_Kart.SoapCollision(true);
        } else {
            if (i_Kart.CanBeWipedOut()) {
                // Adds the kart's forward, scaled by its speed ratio, to the blow direction. At
                // ratio 0 the push is the blow direction alone; at ratio 1 the two weigh equally.
                Vector3 l_CombinedForce = m_FinalDirection + i_Kart.transform.forward * i_Kart.GetSpeedRatio();
                i_Kart.PushWipeOut(l_CombinedForce, 30, true, true, true);
                i_Kart.WipeOutAngularVelocity(m_FinalDirection);

                if (i_Kart.IsPlayer) {
                    // The cross product's part along the kart's up gives the side the wind comes
                    // from. A positive value maps to 1, a negative one to -1, and exactly zero
                    // stays 0 for the camera.
                    Vector3 l_CheckSide = Vector3.Cross(i_Kart.transform.forward, m_FinalDirection);
                    float l_WantedSide = Vector3.Dot(l_CheckSide, i_Kart.transform.up);
                    if (l_WantedSide > 0) {
                        l_WantedSide = 1.0f;
                    } else if (l_WantedSide < 0) {
                        l_WantedSide = -1.0f;
                    }

                    KartCamera.Instance.SetCameraState(KartCamera.AnimatorState.Blower, l_WantedSide);
                }
            }
        }
    }
    #endregion
}
