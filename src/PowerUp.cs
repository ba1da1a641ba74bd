/*
 * A trigger pickup on a kart circuit. When the player's kart enters it, or any kart if AI
 * collection is allowed, it runs the overridable Activate effect and fires each animator's
 * trigger. It then hides its visual and starts a random respawn countdown, which Update advances
 * only while CircuitManager reports InCircuit. GetPowerUpSave and CreatePowerUp round-trip the
 * pickup through a PowerUpSave holding its name, rotation and position.
 */
using System;
using UnityEngine;
using DRAVATRO;
using DRAVATRO.Attribute;

public class PowerUp : MonoBehaviour
{
    private const string POWERUP_CONTROLLER_PATH = "Assets/Art/FX/Animation/fxObjPowerUp.controller";

    [HideInInspector]
    public PowerUpSave m_Data;

    [Header("Power up")]
    public PowerUpType m_PowerUpType;
    public float m_Duration;
    public float m_RespawnTimeMin = 20.0f;
    public float m_RespawnTimeMax = 30.0f;
    public bool m_AICanCollect = true;

    public GameObject m_Visual;
    public Animator[] m_AnimatorList;

    /// <summary>
    /// Trigger id passed to SetTrigger on every animator in AnimateFX.
    /// </summary>
    [ControllerParameter(POWERUP_CONTROLLER_PATH)]
    public int m_ActivateTrigger;

    private bool m_IsActive = true;
    private float m_TimeDone = 0.0f;
    private float m_TimeToDo = 0.0f;

    /// <summary>
    /// Static counter shared by all instances; Start appends it to the name, so two copies of
    /// "Boost" become "Boost;0" and "Boost;1".
    /// </summary>
    private static int m_Count = 0;

    void Awake()
    {
        m_Data = new PowerUpSave();
    }

    // Use this for initialization
    void Start()
    {
        name = name + ";" + m_Count++;
    }

    // Update is called once per frame
    void Update()
    {
        // The countdown pauses while not InCircuit and runs only while the pickup is hidden.
        if (CircuitManager.Instance.InCircuit() && !m_IsActive)
        {
            m_TimeDone += Time.deltaTime;
            if (m_TimeDone > m_TimeToDo)
            {
                SetActive(true);
            }
        }
    }

    public void SetRotation(Vector3 i_Rotation)
    {
        transform.localEulerAngles = i_Rotation;
    }

    public void SetPosition(Vector3 i_Position)
    {
        transform.position = i_Position;
    }

    void SetTimerActivation()
    {
        // With the defaults, the pickup reappears between 20 and 30 seconds of circuit time after
        // collection.
        m_TimeToDo = UnityEngine.Random.Range(m_RespawnTimeMin, m_RespawnTimeMax);
        m_TimeDone = 0.0f;
    }

    void SetActive(bool i_Active)
    {
        m_IsActive = i_Active;
        m_Visual.SetActive(i_Active);
    }

    void AnimateFX()
    {
        for (int i = 0; i < m_AnimatorList.Length ; i++)
        {
            m_AnimatorList[i].SetTrigger(m_ActivateTrigger);
        }
    }

    void OnTriggerEnter(Collider i_Col)
    {
        Kart kart = i_Col.GetComponent<Kart>();
        if(kart != null && m_IsActive)
        {
            // The player's kart can always collect; AI karts only when m_AICanCollect is set.
            if(kart == CircuitManager.Instance.PlayerKart || m_AICanCollect)
            {
                Activate(kart);
                AnimateFX();
                // A collected pickup hides until Update respawns it.
                SetActive(false);
                SetTimerActivation();
            }
        }
    }

    public virtual void Activate(Kart i_Kart)
    {
        
    }

    public PowerUpSave GetPowerUpSave()
    {
        if(m_Data == null)
        {
            m_Data = new PowerUpSave();
        }
        // The lookup uses the current name, which includes the ";n" suffix added in Start.
        m_Data.m_PowerUpName = DataManager.Instance.m_PowerUpData.GetPowerUpUniqueID(name);
        m_Data.m_Rotation = transform.localEulerAngles;
        m_Data.m_Position = transform.position;
        return m_Data;
    }

    public static void CreatePowerUp(PowerUpSave i_Data)
    {
        ResourcesAsset powerUpPrefab = DataManager.Instance.m_PowerUpData.GetPowerUpPrefab(i_Data.m_PowerUpName);
        // Names with no matching prefab are skipped without creating anything.
        if(powerUpPrefab != null)
        {
            GameObject gameObject = powerUpPrefab.Instantiate<GameObject>();
            gameObject.name = i_Data.m_PowerUpName;

            PowerUp powerUp = gameObject.GetComponent<PowerUp>();
            powerUp.m_Data = i_Data;
            powerUp.SetRotation(i_Data.m_Rotation);
            powerUp.SetPosition(i_Data.m_Position);
        }
    }
}
