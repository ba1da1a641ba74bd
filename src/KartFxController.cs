/*
 * Drives the visual effects attached to one kart: timed pooled effects, skid and power-drift
 * emitters, three boost trails ranked against each other, lane-change and hit bursts, a material
 * swap for the immovable booster, and a shadow that follows a bone. Start creates the shadow.
 * CreateFx must then build the skid, power-drift and boost objects and resolve the timed effects'
 * parents before any intensity, boost or AddVehicleFx call. Callers push state in through
 * SkidIntensity, PowerDriftIntensity and the Set...Boost methods, which map it onto Animator
 * triggers and particle module settings. Update ages the timed effects, pools them when their time
 * runs out, and moves the shadow every frame.
 */
using UnityEngine;
using System.Collections.Generic;
using DRAVATRO;
using DRAVATRO.Attribute;




public class KartFxController : MonoBehaviour
{
    public enum SKID_STATE { NONE, NORMAL, MILESTONE_1, MILESTONE_2 }

    #region Variables Fx
    /// <summary>
    /// Each entry is a timed effect slot: a TimeToDo above zero marks it as playing, and zero marks
    /// it idle and free for AddVehicleFx.
    /// </summary>
    [Header("Timed Fx List")]
    public KartFx[] m_KartFxList;

    [Header("Skid Fx Vars")]
    [ResourceName] public string m_FxSkidName;
    public string[] m_FxSkidParentName;

    [HideInInspector]public float m_SkidIntensity;
    [HideInInspector]public GameObject[] m_FxSkidObject;
    [HideInInspector]public Animator[] m_FxSkidAnimator;

    /// <summary>
    /// Ordered skid levels. GetSkidState compares against the threshold of entry i+1 to pick level
    /// i, and entry 0's trigger is used as the resting state, so the list needs at least one entry.
    /// </summary>
    public List<KartSkidMilestone> m_SkidMilestone;
    /// <summary>
    /// Scale for the skid particles' x velocity over lifetime; SetSkidVelocity multiplies it by the
    /// signed skid intensity.
    /// </summary>
    public float m_FxSkidVelocityOverTime = 25.0f;
    /// <summary>
    /// Filled by CreateSkidFX with the velocity-over-lifetime module of every particle system under
    /// every skid object, in one flat list.
    /// </summary>
    [HideInInspector] public List<ParticleSystem.VelocityOverLifetimeModule> m_FxSkidVelocityOverTimeList;

    [Header("PowerDrift Fx Vars")]
    [ResourceName] public string m_FxPowerDriftName;
    public string[] m_FxPowerDriftParentName;
    /// <summary>
    /// One scale per power-drift parent name, read by index in CreatePowerDriftFX, so it needs at
    /// least as many entries as m_FxPowerDriftParentName.
    /// </summary>
    public Vector3[] m_FxPowerDriftScale;

    [HideInInspector]public float m_PowerDriftIntensity;
    /// <summary>
    /// Last power-drift level applied. PowerDriftIntensity only retriggers the animators when the
    /// computed level differs from it; it starts at 0, matching the level-0 trigger set at
    /// creation.
    /// </summary>
    [HideInInspector]public int m_PowerDriftState;
    [HideInInspector]public GameObject[] m_FxPowerDriftObject;
    [HideInInspector]public Animator[] m_FxPowerDriftAnimator;
    const string POWERDRIFT_CONTROLLER_PATH = "Assets/Art/FX/Animation/fxPlayer_PowerDrift.controller";
    /// <summary>
    /// Animator bool raised on every power-drift animator while the skid is at its top level.
    /// SetSkidIntensity reads it from the first animator to decide whether it needs flipping.
    /// </summary>
    [ControllerParameter(KartFxController.POWERDRIFT_CONTROLLER_PATH)] public int m_PowerDriftDangerBool;
    public List<KartPowerDriftMilestone> m_PowerDriftMilestone;

    [Header("PowerDrift Emitter Value")]
    public string m_PowerDriftParticleSystemsName;
    /// <summary>
    /// Lerp endpoints used by SetDriftUpdate while the power drift is in level 1: each Min value
    /// applies at intensity 0 and each Max value at intensity 1.
    /// </summary>
    public float m_LifetimeMin = 0.2f;
    public float m_LifetimeMax = 0.1f;
    public float m_MaxSpeedMin = 2.0f;
    public float m_MaxSpeedMax = 6.0f;
    public float m_EmissionRateMin = 100.0f;
    public float m_EmissionRateMax = 500.0f;
    [HideInInspector] public ParticleSystem.MainModule[] m_PowerDriftMainModule;
    [HideInInspector] public ParticleSystem.EmissionModule[] m_PowerDriftEmission;

    [Header("Shadow")]
    public GameObject m_ShadowPrefab;
    public string m_ShadowBoneName;
    /// <summary>
    /// Shadow instance created in Start, and the bone whose world position and rotation it copies
    /// every frame.
    /// </summary>
    private Transform m_Shadow;
    private Transform m_ShadowBone;

    [Header("fx Speed Boost")]
    public string m_FxSpeedBoostName;
    public string m_FxCurveBoostName;
    public string m_FxPowerUpBoostName;
    /// <summary>
    /// Which boost trail is on. The Set...Boost methods keep at most one of the three true, ranking
    /// power-up above curve above speed.
    /// </summary>
    [HideInInspector]
    public bool m_FxSpeedBoostActive;
    [HideInInspector]
    public bool m_FxCurveBoostActive;
    [HideInInspector]
    public bool m_FxPowerUpBoostActive;
    [HideInInspector]
    public Animator m_FxSpeedBoostAnimator;
    [HideInInspector]
    public Animator m_FxCurveBoostAnimator;
    [HideInInspector]
    public Animator m_FxPowerBoostAnimator;
    public string m_FxSpeedBoostParentName;
    const string SPEEDBOOST_CONTROLLER_PATH = "Assets/Art/FX/Animation/fxPlayer_BoostTrail.controller";
    /// <summary>
    /// Trigger identifiers shared by all three boost animators to switch their trail on and off.
    /// </summary>
    [ControllerParameter(KartFxController.SPEEDBOOST_CONTROLLER_PATH)] public int m_SpeedBoost_ON;
    [ControllerParameter(KartFxController.SPEEDBOOST_CONTROLLER_PATH)] public int m_SpeedBoost_OFF;

    [Header("fx Change Lane")]
    public string m_FxChangeLaneName_Left;
    public string m_FxChangeLaneName_Right;
    public string m_FxChangeLaneParentName;

    [Header("Pendulum Hit")]
    public string m_FxPendulumHitName;

    [Header("Immovable FX")]
    public Material m_ImmovableMaterial;

    [Header("Kart Bump Fx")]
    public string m_FxKartHitName;
    public string m_FxKartHitImmovableName;
#endregion
    #region Init Fx
    /// <summary>
    /// Unity runs Start before the first Update, so m_Shadow and m_ShadowBone are set before Update
    /// reads them. The shadow is instantiated without a parent and follows the bone by copying its
    /// world pose.
    /// </summary>
    void Start()
    {
        GameObject l_Object = GameObject.Instantiate(m_ShadowPrefab);
        m_Shadow = l_Object.transform;
        m_ShadowBone = transform.FindDeepChild(m_ShadowBoneName, TransformExtensions.CompareType.Equals);
    }

    /// <summary>
    /// Builds every kart-attached effect. It must run before SkidIntensity, because
    /// SetSkidIntensity also reads the power-drift animators. It must also run before AddVehicleFx,
    /// which needs the parents resolved by CreateVehicleTransformLink.
    /// </summary>
    public void CreateFx()
    {
        CreateSkidFX();
        CreatePowerDriftFX();
        CreateSpeedBoostFX();
        CreateVehicleTransformLink();
    }
#endregion

    /// <summary>
    /// Timed effects only age while the circuit reports InCircuit, so they pause outside it. The
    /// shadow follows its bone on every frame regardless.
    /// </summary>
    void Update()
    {
        if (CircuitManager.Instance.InCircuit())
        {
            for (int i = 0; i < m_KartFxList.Length; i++)
            {
                if (m_KartFxList[i].TimeToDo > 0)
                {
                    m_KartFxList[i].TimeDone += Time.deltaTime;
                    // The stop trigger fires early by m_TimeBeforeEndToCallStopTrigger so an outro
                    // can play. With TimeToDo 2 and a lead of 0.5, it fires once TimeDone passes
                    // 1.5, and the object is pooled once TimeDone passes 2. DidStopTrigger keeps
                    // it from firing again on later frames.
                    if (m_KartFxList[i].FxAnimator != null && m_KartFxList[i].m_StopTrigger != string.Empty && 
                        m_KartFxList[i].TimeDone + m_KartFxList[i].m_TimeBeforeEndToCallStopTrigger > m_KartFxList[i].TimeToDo && !m_KartFxList[i].DidStopTrigger)
                    {
                        m_KartFxList[i].DidStopTrigger = true;
                        m_KartFxList[i].FxAnimator.SetTrigger(m_KartFxList[i].m_StopTrigger);
                    }


                    // Pooling the object and zeroing TimeToDo frees the slot for the next
                    // AddVehicleFx call.
                    if (m_KartFxList[i].TimeDone > m_KartFxList[i].TimeToDo)
                    {
                        PoolManager.Instance.PoolObject(m_KartFxList[i].FxObject);
                        m_KartFxList[i].FxObject = null;
                        m_KartFxList[i].TimeToDo = 0;
                    }
                }
            }
        }
        m_Shadow.position = m_ShadowBone.position;
        m_Shadow.rotation = m_ShadowBone.rotation;
    }

    public void SetShadowVisible(bool i_Visible)
    {
        m_Shadow.gameObject.SetActive(i_Visible);
    }

    #region Set Kart FXs
    /// <summary>
    /// Resolves each timed effect's parent with a name-containment search of the kart hierarchy;
    /// AddVehicleFx parents pooled objects under these transforms.
    /// </summary>
    private void CreateVehicleTransformLink()
    {
        for (int i = 0; i < m_KartFxList.Length; i++)
        {
            m_KartFxList[i].m_FxParent = transform.FindDeepChild(m_KartFxList[i].m_FxParentName, TransformExtensions.CompareType.Contains);
        }
    }

    /// <summary>
    /// Starts or restarts every timed entry of the given type for i_TimeToDo seconds. An idle entry
    /// takes a fresh object from the pool and sets it to an identity local pose under its parent. A
    /// playing entry keeps its object and only restarts its timer, so repeated calls extend the
    /// effect rather than stacking copies.
    /// </summary>
    public void AddVehicleFx(KartFxType i_FxType, float i_TimeToDo)
    {
        for (int i = 0; i < m_KartFxList.Length; i++)
        {
            // A slot counts as idle only when TimeToDo is exactly 0, which is the value Update,
            // RemoveVehicleFx and DeactivateAllFx leave behind.
            if (m_KartFxList[i].m_Type == i_FxType && m_KartFxList[i].TimeToDo == 0)
            {
                m_KartFxList[i].TimeDone = 0;
                m_KartFxList[i].TimeToDo = i_TimeToDo;
                m_KartFxList[i].FxObject = PoolManager.Instance.GetObjectForType(m_KartFxList[i].m_FxName, false);
                m_KartFxList[i].FxObject.transform.SetParent(m_KartFxList[i].m_FxParent);
                m_KartFxList[i].FxObject.transform.localScale = Vector3.one;
                m_KartFxList[i].FxObject.transform.localPosition = Vector3.zero;
                m_KartFxList[i].FxObject.transform.localEulerAngles = Vector3.zero;

                m_KartFxList[i].DidStopTrigger = false;

                m_KartFxList[i].FxAnimator = m_KartFxList[i].FxObject.GetComponent<Animator>();
                if (m_KartFxList[i].FxAnimator != null && m_KartFxList[i].m_StartTrigger != string.Empty)
                {
                    m_KartFxList[i].FxAnimator.SetTrigger(m_KartFxList[i].m_StartTrigger);
                    // Clearing the stop trigger drops any stop queued near the end of a previous
                    // run, so a restart is not immediately followed by the outro.
                    m_KartFxList[i].FxAnimator.ResetTrigger(m_KartFxList[i].m_StopTrigger);
                }
            }

            else if (m_KartFxList[i].m_Type == i_FxType && m_KartFxList[i].TimeToDo != 0)
            {
                // Already playing: the pooled object and animator are kept, and only the timer
                // restarts from zero with the new duration.
                m_KartFxList[i].TimeDone = 0;
                m_KartFxList[i].TimeToDo = i_TimeToDo;
                m_KartFxList[i].DidStopTrigger = false;

                if (m_KartFxList[i].FxAnimator != null && m_KartFxList[i].m_StartTrigger != string.Empty)
                {
                    m_KartFxList[i].FxAnimator.SetTrigger(m_KartFxList[i].m_StartTrigger);
                    m_KartFxList[i].FxAnimator.ResetTrigger(m_KartFxList[i].m_StopTrigger);
                }
            }
        }
    }

    /// <summary>
    /// Ends a playing effect of the given type at once by pooling its object, without sending the
    /// stop trigger. Idle entries are left alone.
    /// </summary>
    public void RemoveVehicleFx(KartFxType i_FxType)
    {
        for (int i = 0; i < m_KartFxList.Length; i++)
        {
            if (m_KartFxList[i].m_Type == i_FxType && m_KartFxList[i].TimeToDo > 0)
            {
                PoolManager.Instance.PoolObject(m_KartFxList[i].FxObject);
                m_KartFxList[i].FxObject = null;
                m_KartFxList[i].TimeToDo = 0;
            }
        }
    }
    #endregion

    #region Dash Fx
    /// <summary>
    /// Places a pooled lane-change burst at the named anchor on the given kart, choosing the right
    /// or left variant by side. The object is not parented, so it stays where the dash started,
    /// with the kart's rotation at that moment. Nothing is spawned if the anchor is not found.
    /// </summary>
    public void CreateDashFX(Kart i_Kart, bool i_RightSide)
    {
        var l_Transform = i_Kart.transform.FindDeepChild(m_FxChangeLaneParentName, TransformExtensions.CompareType.Equals);
        if (l_Transform != null)
        {

            GameObject l_Object = null;
            if (i_RightSide)
            {
                l_Object = PoolManager.Instance.GetObjectForType(m_FxChangeLaneName_Right, false);
            }
            else
            {
                l_Object = PoolManager.Instance.GetObjectForType(m_FxChangeLaneName_Left, false);
            }

            var l_Position = l_Transform.position;
            l_Object.transform.localScale = Vector3.one;
            l_Object.transform.position = l_Position;
            l_Object.transform.rotation = i_Kart.transform.rotation;
        }
    }
    #endregion

    #region Pendulum Hit
    /// <summary>
    /// Drops a pooled pendulum-hit effect at a world position with zero rotation and unit scale.
    /// </summary>
    public void CreatePendulumHitFX(Vector3 i_Position)
    {
        GameObject l_Object = PoolManager.Instance.GetObjectForType(m_FxPendulumHitName, false);
        l_Object.transform.localScale = Vector3.one;
        l_Object.transform.position = i_Position;
        l_Object.transform.localEulerAngles = Vector3.zero;
    }
    #endregion

    #region Skid Fx
    /// <summary>
    /// Puts every skid animator back on the first milestone's trigger and returns all playing timed
    /// effects to the pool. Power-drift and boost animators are not touched.
    /// </summary>
    public void DeactivateAllFx()
    {
        for (int j = 0; j < m_FxSkidAnimator.Length; j++)
        {
            // Every milestone trigger is reset before the resting one is set, so no earlier
            // pending trigger can fire after it.
            for (int i = 0; i < m_SkidMilestone.Count; i++)
            {
                m_FxSkidAnimator[j].ResetTrigger(m_SkidMilestone[i].m_SkidIntensity);
            }
            m_FxSkidAnimator[j].SetTrigger(m_SkidMilestone[0].m_SkidIntensity);
        }
        
        for (int i = 0; i < m_KartFxList.Length; i++)
        {
            if (m_KartFxList[i].TimeToDo > 0)
            {
                PoolManager.Instance.PoolObject(m_KartFxList[i].FxObject);
                m_KartFxList[i].FxObject = null;
                m_KartFxList[i].TimeToDo = 0;
            }
        }
    }


    /// <summary>
    /// Loads one skid effect from Resources under each named parent and starts it on milestone 0.
    /// It also gathers the velocity modules of all its particle systems so SetSkidVelocity can
    /// update them together.
    /// </summary>
    private void CreateSkidFX()
    {
        m_FxSkidObject = new GameObject[m_FxSkidParentName.Length];
        m_FxSkidAnimator = new Animator[m_FxSkidParentName.Length];
        m_FxSkidVelocityOverTimeList = new List<ParticleSystem.VelocityOverLifetimeModule>();

        for (int i = 0; i < m_FxSkidParentName.Length; i++)
        {
            GameObject l_Object = Instantiate(Resources.Load(m_FxSkidName)) as GameObject;
            var l_Transform = transform.FindDeepChild(m_FxSkidParentName[i], TransformExtensions.CompareType.Contains);
            l_Object.transform.SetParent(l_Transform);
            l_Object.transform.localPosition = Vector3.zero;
            l_Object.transform.localEulerAngles = Vector3.zero;
            l_Object.transform.localScale = Vector3.one;

            m_FxSkidObject[i] = l_Object;
            m_FxSkidAnimator[i] = l_Object.GetComponent<Animator>();
            m_FxSkidAnimator[i].SetTrigger(m_SkidMilestone[0].m_SkidIntensity);

            var particles = l_Object.GetComponentsInChildren<ParticleSystem>();
            for (int j = 0; j < particles.Length; j++)
            {
                m_FxSkidVelocityOverTimeList.Add(particles[j].velocityOverLifetime);
            }
        }
    }

    /// <summary>
    /// The absolute intensity chooses the level, so left and right skids map alike. The signed
    /// value goes to SetSkidVelocity, so the particles' x velocity follows the skid direction.
    /// </summary>
    public void SkidIntensity(float i_intensity)
    {
        m_SkidIntensity = Mathf.Abs(i_intensity);
        int l_State = GetSkidState();
        SetSkidIntensity(l_State);
        SetSkidVelocity(i_intensity);
    }

    /// <summary>
    /// Applies the level to each skid animator. It raises the power-drift danger bool at the top
    /// level and lowers it below that, checking the first power-drift animator so the bool is only
    /// written when it changes.
    /// </summary>
    private void SetSkidIntensity(int i_SkidState)
    {
        for (int i = 0; i < m_FxSkidAnimator.Length; i++)
        {
#pragma warning disable 0618
            for (int j = 0; j < m_SkidMilestone.Count; j++)
            {
                m_FxSkidAnimator[i].ResetTrigger(m_SkidMilestone[j].m_SkidIntensity);
            }
            m_FxSkidAnimator[i].SetTrigger(m_SkidMilestone[i_SkidState].m_SkidIntensity);

            // The danger bool is on only at the last milestone index; with three milestones, that
            // is level 2.
            if (i_SkidState == m_SkidMilestone.Count - 1 && !m_FxPowerDriftAnimator[0].GetBool(m_PowerDriftDangerBool))
            {
                for (int j = 0; j < m_FxPowerDriftAnimator.Length; j++)
                {
                    m_FxPowerDriftAnimator[j].SetBool(m_PowerDriftDangerBool, true);
                }
            }
            else if (i_SkidState < m_SkidMilestone.Count - 1 && m_FxPowerDriftAnimator[0].GetBool(m_PowerDriftDangerBool))
            {
                for (int j = 0; j < m_FxPowerDriftAnimator.Length; j++)
                {
                    m_FxPowerDriftAnimator[j].SetBool(m_PowerDriftDangerBool, false);
                }
            }
#pragma warning restore 0618
        }
    }

    /// <summary>
    /// With m_FxSkidVelocityOverTime at 25 and an intensity of -0.4, each module's x becomes a
    /// constant -10. Particle module structs act as handles on their system, so setting x on the
    /// copy updates the live particle system.
    /// </summary>
    private void SetSkidVelocity(float i_intensity)
    {
        for (int i = 0; i < m_FxSkidVelocityOverTimeList.Count; i++)
        {
            var particlemodule = m_FxSkidVelocityOverTimeList[i];
            particlemodule.x = new ParticleSystem.MinMaxCurve(m_FxSkidVelocityOverTime * i_intensity);
            m_FxSkidVelocityOverTimeList[i] = particlemodule;
        }
    }

    /// <summary>
    /// Returns the first index i whose next threshold exceeds the current intensity, or the last
    /// index if none does. With thresholds 0, 0.3 and 0.7 and intensity 0.5, i = 0 fails and i = 1
    /// returns 1; an intensity of 0.9 returns 2. The first entry's threshold is never read.
    /// </summary>
    public int GetSkidState()
    {
        for (int i = 0; i < m_SkidMilestone.Count - 1; i++)
        {
            if (m_SkidIntensity < m_SkidMilestone[i + 1].m_SkidStateMileStone)
            {
                return i;
            }
        }
        return m_SkidMilestone.Count - 1;
    }
#endregion

    #region PowerDrift Fx
    /// <summary>
    /// Loads one power-drift effect under each named parent with its configured scale and starts it
    /// on milestone 0. It stores main and emission modules for SetDriftUpdate, taken from a
    /// particle system found by exact name in the kart's hierarchy rather than under the new
    /// object.
    /// </summary>
    private void CreatePowerDriftFX()
    {
        m_FxPowerDriftObject = new GameObject[m_FxPowerDriftParentName.Length];
        m_FxPowerDriftAnimator = new Animator[m_FxPowerDriftParentName.Length];

        m_PowerDriftMainModule = new ParticleSystem.MainModule[m_FxPowerDriftParentName.Length];
        m_PowerDriftEmission = new ParticleSystem.EmissionModule[m_FxPowerDriftParentName.Length];

        for (int i = 0; i < m_FxPowerDriftParentName.Length; i++)
        {
            GameObject l_Object = Instantiate(Resources.Load(m_FxPowerDriftName)) as GameObject;
            var l_Transform = transform.FindDeepChild(m_FxPowerDriftParentName[i], TransformExtensions.CompareType.Contains);
            l_Object.transform.SetParent(l_Transform);
            l_Object.transform.localPosition = Vector3.zero;
            l_Object.transform.localEulerAngles = Vector3.zero;
            l_Object.transform.localScale = m_FxPowerDriftScale[i];

            m_FxPowerDriftObject[i] = l_Object;
            m_FxPowerDriftAnimator[i] = l_Object.GetComponent<Animator>();
            m_FxPowerDriftAnimator[i].SetTrigger(m_PowerDriftMilestone[0].m_PowerDriftIntensity);

            var l_ParticleHandler = transform.FindDeepChild(m_PowerDriftParticleSystemsName, TransformExtensions.CompareType.Equals);
            m_PowerDriftMainModule[i] = l_ParticleHandler.GetComponent<ParticleSystem>().main;
            m_PowerDriftEmission[i] = l_ParticleHandler.GetComponent<ParticleSystem>().emission;
        }

        // Reset values to default
        m_PowerDriftMainModule[0].startLifetime = 0.1f;
        // These starting values go only to the first entry's modules; SetDriftUpdate later
        // overwrites every entry while the drift is in level 1.
        m_PowerDriftMainModule[0].startSpeed = new ParticleSystem.MinMaxCurve(1.0f, 5.0f);
        m_PowerDriftEmission[0].rateOverTime = new ParticleSystem.MinMaxCurve(100.0f);
    }

    /// <summary>
    /// Stores the intensity and retriggers the animators only on a level change, so triggers are
    /// not resent on every call. While in level 1, it also scales the emitter continuously with the
    /// raw intensity.
    /// </summary>
    public void PowerDriftIntensity(float i_intensity)
    {
        m_PowerDriftIntensity = i_intensity;
        int l_State = GetPowerDriftState();
        if(m_PowerDriftState != l_State)
        {
            m_PowerDriftState = l_State;
            SetPowerDriftIntensity(l_State);
        }

        // specific update for not very full powerdrift
        if (m_PowerDriftState == 1)
        {
            SetDriftUpdate(i_intensity);
        }
    }


    /// <summary>
    /// Mathf.Lerp clamps its factor to 0..1. With the default fields, intensity 0.5 gives a start
    /// lifetime of 0.15, a start speed range of 1 to 4, and 300 particles per second.
    /// </summary>
    public void SetDriftUpdate(float i_intensity)
    {
        for (int i = 0; i < m_PowerDriftMainModule.Length; i++)
        {
            m_PowerDriftMainModule[i].startLifetime = Mathf.Lerp(m_LifetimeMin, m_LifetimeMax, i_intensity);
            m_PowerDriftMainModule[i].startSpeed = new ParticleSystem.MinMaxCurve(1.0f, Mathf.Lerp(m_MaxSpeedMin, m_MaxSpeedMax, i_intensity));
            m_PowerDriftEmission[i].rateOverTime = new ParticleSystem.MinMaxCurve(Mathf.Lerp(m_EmissionRateMin, m_EmissionRateMax, i_intensity));
        }
    }

    /// <summary>
    /// Same threshold search as GetSkidState, applied to the power-drift milestones and to
    /// m_PowerDriftIntensity, which is not made absolute.
    /// </summary>
    public int GetPowerDriftState()
    {
        for (int i = 0; i < (m_PowerDriftMilestone.Count - 1); i++)
        {
            if (m_PowerDriftIntensity < m_PowerDriftMilestone[i + 1].m_PowerDriftStateMileStone)
            {
                return i;
            }
        }
        return (m_PowerDriftMilestone.Count - 1);
    }

    /// <summary>
    /// Clears every level trigger on each animator before setting the chosen one, so only that
    /// level's transition is pending.
    /// </summary>
    private void SetPowerDriftIntensity(int i_PowerDriftState)
    {
        for (int i = 0; i < m_FxPowerDriftAnimator.Length; i++)
        {
            for (int j = 0; j < m_PowerDriftMilestone.Count; j++)
            {
                m_FxPowerDriftAnimator[i].ResetTrigger(m_PowerDriftMilestone[j].m_PowerDriftIntensity);
            }
            m_FxPowerDriftAnimator[i].SetTrigger(m_PowerDriftMilestone[i_PowerDriftState].m_PowerDriftIntensity);
        }
    }
#endregion

    #region Speed Boost Fx
    /// <summary>
    /// Loads the speed, curve and power-up trails from Resources under the same parent. Each starts
    /// in the off state with its flag cleared, so the flags match the animators.
    /// </summary>
    private void CreateSpeedBoostFX()
    {
        // speed boost
        GameObject l_Object = Instantiate(Resources.Load(m_FxSpeedBoostName)) as GameObject;
        var l_Transform = transform.FindDeepChild(m_FxSpeedBoostParentName, TransformExtensions.CompareType.Contains);
        l_Object.transform.SetParent(l_Transform);
        l_Object.transform.localPosition = Vector3.zero;
        l_Object.transform.localEulerAngles = Vector3.zero;

        m_FxSpeedBoostAnimator = l_Object.GetComponent<Animator>();
        m_FxSpeedBoostAnimator.SetTrigger(m_SpeedBoost_OFF);
        m_FxSpeedBoostActive = false;

        // curve boost
        GameObject l_Object2 = Instantiate(Resources.Load(m_FxCurveBoostName)) as GameObject;
        var l_Transform2 = transform.FindDeepChild(m_FxSpeedBoostParentName, TransformExtensions.CompareType.Contains);
        l_Object2.transform.SetParent(l_Transform2);
        l_Object2.transform.localPosition = Vector3.zero;
        l_Object2.transform.localEulerAngles = Vector3.zero;

        m_FxCurveBoostAnimator = l_Object2.GetComponent<Animator>();
        m_FxCurveBoostAnimator.SetTrigger(m_SpeedBoost_OFF);
        m_FxCurveBoostActive = false;


        GameObject l_Object3 = Instantiate(Resources.Load(m_FxPowerUpBoostName)) as GameObject;
        var l_Transform3 = transform.FindDeepChild(m_FxSpeedBoostParentName, TransformExtensions.CompareType.Contains);
        l_Object3.transform.SetParent(l_Transform3);
        l_Object3.transform.localPosition = Vector3.zero;
        l_Object3.transform.localEulerAngles = Vector3.zero;

        m_FxPowerBoostAnimator = l_Object3.GetComponent<Animator>();
        m_FxPowerBoostAnimator.SetTrigger(m_SpeedBoost_OFF);
        m_FxPowerUpBoostActive = false;
    }

    /// <summary>
    /// Turning the speed trail on is ignored while a curve or power-up trail is active; turning it
    /// off always succeeds. Only the player's kart updates the HUD speed-boost indicator, and only
    /// this method does so.
    /// </summary>
    public void SetSpeedBoost(bool i_Active, bool i_IsPlayer)
    {
        if (m_FxSpeedBoostActive != i_Active)
        {
            if (i_Active && !m_FxCurveBoostActive && !m_FxPowerUpBoostActive)
            {
                m_FxSpeedBoostActive = i_Active;
                m_FxSpeedBoostAnimator.SetTrigger(m_SpeedBoost_ON);
                if (i_IsPlayer == true)
                {
                    CircuitManager.Instance.CircuitWindow.ShowSpeedBoost(true);
                }
            }
            else if (!i_Active)
            {
                m_FxSpeedBoostActive = i_Active;
                m_FxSpeedBoostAnimator.SetTrigger(m_SpeedBoost_OFF);
                if (i_IsPlayer == true)
                {
                    CircuitManager.Instance.CircuitWindow.ShowSpeedBoost(false);
                }
            }
        }
    }

    /// <summary>
    /// Turning the curve trail on is ignored during a power-up trail. Otherwise it first switches
    /// the speed trail off, which is the only use of i_IsPlayer here.
    /// </summary>
    public void SetCurveBoost(bool i_Active, bool i_IsPlayer)
    {
        if (m_FxCurveBoostActive != i_Active)
        {
            if (i_Active && !m_FxPowerUpBoostActive)
            {
                SetSpeedBoost(false, i_IsPlayer);
                m_FxCurveBoostActive = i_Active;
                m_FxCurveBoostAnimator.SetTrigger(m_SpeedBoost_ON);
            }
            else if (!i_Active)
            {
                m_FxCurveBoostActive = i_Active;
                m_FxCurveBoostAnimator.SetTrigger(m_SpeedBoost_OFF);
            }
        }
    }

    /// <summary>
    /// The power-up trail ranks highest: turning it on always succeeds and first switches the speed
    /// and curve trails off.
    /// </summary>
    public void SetPowerUpBoost(bool i_Active, bool i_IsPlayer)
    {
        if (m_FxPowerUpBoostActive != i_Active)
        {
            m_FxPowerUpBoostActive = i_Active;
            if (i_Active)
            {
                SetSpeedBoost(false, i_IsPlayer);
                SetCurveBoost(false, i_IsPlayer);
                m_FxPowerBoostAnimator.SetTrigger(m_SpeedBoost_ON);
            }
            else
            {
                m_FxPowerBoostAnimator.SetTrigger(m_SpeedBoost_OFF);
            }
        }
    }
    #endregion

    #region Immovable Booster Fx
    /// <summary>
    /// Swaps the shared material of the first skinned mesh found for a new copy of
    /// m_ImmovableMaterial that carries the kart's main texture. Each call allocates another
    /// material.
    /// </summary>
    public void CreateImmovableFx()
    {
        var l_SkinMesh = GetComponentInChildren<SkinnedMeshRenderer>();
        var l_MainMaterial = l_SkinMesh.sharedMaterial;
        Material l_ImmovableMaterialInstance = new Material(m_ImmovableMaterial);
        l_ImmovableMaterialInstance.SetTexture("_MainTex", l_MainMaterial.GetTexture("_MainTex"));
        l_SkinMesh.sharedMaterial = l_ImmovableMaterialInstance;
    }
    #endregion

    #region Kart Bump FX
    /// <summary>
    /// Instantiates, rather than pools, a hit burst at a world position, using the immovable
    /// variant while that booster is active. It is parented to the kart, so it moves with the kart
    /// after spawning.
    /// </summary>
    public void ShowBumpFx(Vector3 i_Position)
    {
        GameObject l_Object;
        if(BoosterManager.Instance.HasBoosterActivate(BoosterType.Immovable))
        {
            l_Object = Instantiate(Resources.Load(m_FxKartHitImmovableName)) as GameObject;
            
        }
        else
        {
            l_Object = Instantiate(Resources.Load(m_FxKartHitName)) as GameObject;
        }

        l_Object.transform.SetParent(transform);
        l_Object.transform.position = i_Position;
        l_Object.transform.localEulerAngles = Vector3.zero;
    }
    #endregion
}
