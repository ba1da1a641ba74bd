/*
 * Runs the race HUD for a two-kart race. Awake localizes the labels and picks the HUD side, and
 * Start resets the HP bars, timer and lap label. Each frame, Update then advances the race timer,
 * drives and retires the speed particles, counts down the freeze effect, shows first or second
 * place, and toggles the danger and hidden states. Gameplay code pushes events in through the
 * public Show* methods, which fire Animator triggers on the left or right HUD depending on
 * OptionsManager.Instance.InvertedHud, or spawn effects under m_FxHolder. Some of those methods
 * leave countdowns and the shared speed effect for Update to finish. Challenge toasts arrive
 * through an event hooked in Start and released in OnDestroy, and pausing can come from focus
 * loss, application pause or the back button.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using DRAVATRO;
using DRAVATRO.Attribute;
using DRAVATRO.Audio;

/// <summary>
/// The Left and Right blocks mirror each other. SetHudPosition shows one side at a time, but
/// booster entry and idle triggers go to both sides so the hidden side stays in step.
/// </summary>
public class HUDWindow : BaseWindow
{
    [Header("HUD Window")]
    public string m_HudDangerfxName = "fxHUD_Danger";

    /// <summary>
    /// Stays null on the Amazon Android platform type because Awake skips the danger effect there,
    /// so Update checks it before each trigger.
    /// </summary>
    private Animator m_AnimatorDanger;

    [Header("Left")]
    public GameObject m_LeftHud;
    public Trigger m_TriggerLeft;
    public TMPro.TextMeshProUGUI m_LabelStopLeft;
    public TMPro.TextMeshProUGUI m_LabelFullLeft;
    /// <summary>
    /// One object per HP segment. ShowDamage hides the segment at the damage index on both sides,
    /// but it bounds-checks only against the right list, so this list must be at least as long.
    /// </summary>
    public List<GameObject> m_DamageBarLeft;
    public Animator m_HPCriticalAnimLeft;
    public Animator m_AnimInvincibilityUILeft;
    public Animator m_AnimImmovableUILeft;
    public Animator m_AnimHPUILeft;
    public TMPro.TextMeshProUGUI m_DamageLabelsLeft;
    public UnityEngine.UI.Image m_InvicibilityImgLeft;

    [Header("Right")]
    public GameObject m_RightHud;
    public Trigger m_TriggerRight;
    public TMPro.TextMeshProUGUI m_LabelStopRight;
    public TMPro.TextMeshProUGUI m_LabelFullRight;
    public List<GameObject> m_DamageBarRight;
    public Animator m_HPCriticalAnimRight;
    public Animator m_AnimInvincibilityUIRight;
    public Animator m_AnimImmovableUIRight;
    public Animator m_AnimHPUIRight;
    public TMPro.TextMeshProUGUI m_DamageLabelsRight;
    public UnityEngine.UI.Image m_InvicibilityImgRight;

    [Header("CHEATS")]
    public UnityEngine.UI.Image m_ColorFeedBack;
    public TMPro.TextMeshProUGUI m_ValueFeedback;
    public GameObject m_AIParent;
    public TMPro.TextMeshProUGUI m_AIDifficulty;
    public TMPro.TextMeshProUGUI m_AITier;

    [Header("Racer Info")]
    public TMPro.TextMeshProUGUI m_LapLabel;
    public TMPro.TextMeshProUGUI m_PlayerOrder;

    [Header("Timer Info")]
    public TMPro.TextMeshProUGUI m_CurrentTimeLabels;
    public TMPro.TextMeshProUGUI m_TimeToBeatLabels;
    public GameObject m_StarIcon;
    public GameObject m_TimerIcon;

    /// <summary>
    /// The getter floors to whole seconds (12.7 reads as 12), while the setter stores the raw value
    /// that Update keeps adding to.
    /// </summary>
    public float CurrentTime
    {
        get { return Mathf.Floor(m_CurrentTime); }
        set { m_CurrentTime = value; }
    }

    private float m_TimeToBeat;
    private int m_Minute = 0;
    private int m_Second = 0;
    private int m_MilliSec = 0;
    private float m_CurrentTime = 0;

    public bool FirstPosition
    {
        get { return m_FirstPosition; }
        set { m_FirstPosition = value; }
    }

    private bool m_FirstPosition = true;

    private const string INVINCIBILITY_CONTROLLER_PATH = "Assets/Art/FX/Animation/fxInvincibilityUI.controller";
    /// <summary>
    /// Holds an Animator parameter id passed to SetTrigger(int). The attribute names the controller
    /// those parameters come from.
    /// </summary>
    [ControllerParameter(INVINCIBILITY_CONTROLLER_PATH)]
    public int m_InvincibilityINTrigger;
    [ControllerParameter(INVINCIBILITY_CONTROLLER_PATH)]
    public int m_InvincibilityProtectTrigger;
    [ControllerParameter(INVINCIBILITY_CONTROLLER_PATH)]
    public int m_InvincibilityIdleInTrigger;

    private const string IMMOVABLE_CONTROLLER_PATH = "Assets/Art/FX/Animation/fxInvincibilityUI.controller";
    [ControllerParameter(IMMOVABLE_CONTROLLER_PATH)]
    public int m_ImmovableINTrigger;
    [ControllerParameter(IMMOVABLE_CONTROLLER_PATH)]
    public int m_ImmovableProtectTrigger;
    [ControllerParameter(IMMOVABLE_CONTROLLER_PATH)]
    public int m_ImmovableIdleInTrigger;

    [Header("Damage Info")]
	private const string HP_CONTROLLER_PATH = "Assets/Art/FX/Animation/fxHP.controller";
	[ControllerParameter(HP_CONTROLLER_PATH)]
	public List<int> m_HP_List_Trigger;
	[ControllerParameter(HP_CONTROLLER_PATH)]
	public int m_HP_Last_Trigger;

    /// <summary>
    /// Invoked by OnClickSwitchLane only when it has been assigned.
    /// </summary>
    public Action m_SwitchLaneCallback;

    [Header("Hidden Hud")]
    public GameObject m_HideGroup;
    /// <summary>
    /// Starts false, so Start's SetHidden(true) is a real change and hides m_HideGroup.
    /// </summary>
    private bool m_IsHidden = false;

    //Booster
    [Header("Booster Hud Feedback")]
    public Transform m_FxHolder;
    public string m_BoosterFxName;

    private const string CONTROLLER_PATH = "Assets/Art/FX/Animation/fxPreGameBoosterMessage.controller";
    [ControllerParameter(CONTROLLER_PATH)]
    public int m_StartTrigger;

    //LapMessage
    [Header("Lap Message Hud Feedback")]
    public Animator m_LapMessageAnimator;
    public UnityEngine.UI.Image m_LapMessageImage;
    public Sprite m_LapMessageSprite_Lap2;
    public Sprite m_LapMessageSprite_LapFinal;

    private const string LAPMESSAGE_CONTROLLER_PATH = "Assets/Art/GUI/Animations/LapMessage.controller";
    [ControllerParameter(LAPMESSAGE_CONTROLLER_PATH)]
    public int m_LapMessageTrigger;

    [Header("Energize Hud Feedback")]
    public GameObject m_FxEnergize;
    
    //Shocked
    [Header("Shocked Hud Feedback")]
    public string m_ShockedFxName;

    private PerilShockerHUDFx m_PerilShockerHUDFx;

    // Gravity and SpeedBooster

    [Header("Hud Speed Feedback")]
    public string m_SpeedFxName;
    /// <summary>
    /// The single pooled speed effect shared by ShowSpeedBoost and ShowHudSpeedFx. Null means no
    /// effect is out, and Update returns it to the pool and nulls it again.
    /// </summary>
    GameObject m_SpeedFx = null;
    /// <summary>
    /// Seconds of speed effect left. Update subtracts frame time, and it can go negative while
    /// m_GravitySpeedBoost keeps the effect alive.
    /// </summary>
    float m_SpeedFxDuration = 0;
    /// <summary>
    /// EmissionModule is a handle into the particle system, so setting rateOverTime on this copy in
    /// Update changes the live effect.
    /// </summary>
    ParticleSystem.EmissionModule m_SpeedFxEmissionModule;
    public int m_SpeedFxEmission_Min = 0;
    public int m_SpeedFxEmission_Max = 150;
    /// <summary>
    /// Scales the kart's speed ratio before the emission lerp. With 0.75, a speed ratio of 1 and
    /// the 0..150 range, Update sets Lerp(0, 150, 0.75) = 112.5 particles per second.
    /// </summary>
    float m_BoostFXRatio = 1.0f;

    //LapDoneFeedback
    [Header("Lap Done Feedback")]
    public Animator m_LapDoneAnim = null;

    private const string LAP_CONTROLLER_PATH = "Assets/Art/GUI/Animations/LapCount.controller";
    [ControllerParameter(LAP_CONTROLLER_PATH)]
    public int m_LapTrigger;

    //Freeze
    [Header("Hud FreezeTime Feedback")]
    public Animator m_FreezeFxAnimator = null;
    /// <summary>
    /// Seconds of freeze left when the OUT trigger fires. For a 5 second freeze, OUT fires after 3
    /// seconds.
    /// </summary>
    public int m_TimeBeforeEndOUT = 2;

    private const string FREEZE_CONTROLLER_PATH = "Assets/Art/FX/Animation/fxTimeFreezeUI.controller";
    [ControllerParameter(FREEZE_CONTROLLER_PATH)]
    public int m_FreezeINTrigger;

    [ControllerParameter(FREEZE_CONTROLLER_PATH)]
    public int m_FreezeOUTTrigger;

    /// <summary>
    /// Remaining freeze seconds, set by ShowFreezeFx and run down in Update.
    /// </summary>
    private float m_TimeFreezeToDo = 0.0f;
    /// <summary>
    /// Makes the OUT trigger fire once per freeze. ShowFreezeFx clears it so a new freeze can fire
    /// OUT again.
    /// </summary>
    private bool m_FreezeCallOUTTrigger = false;

    //Powerup boosted feedback
    [Header("Energise PowerUp Feedback")]
    public string m_BoosterDoubleFxName;
    public Color m_BoostedSpeedColor;
    public Color m_BoostedFreezeColor;
    public Color m_BoostedMagnetColor;

    // Challenge Toaster
    [Header("Challenge")] 
    public Animator m_ChallengeToaster = null;
    public UnityEngine.UI.Image m_ChallengeIcon = null;
    /// <summary>
    /// Wait between the toaster's In and Out triggers, measured in scaled time by WaitForSeconds.
    /// </summary>
    public float m_ToasterDisplayTime = 0;
    
    // Police
    [Header("Police")] 
    public GameObject m_PoliceCaughtFX;

    /// <summary>
    /// While true, Update keeps the speed effect out even after m_SpeedFxDuration reaches zero.
    /// </summary>
    private bool m_GravitySpeedBoost = false;
    /// <summary>
    /// Tracks whether the danger animator was last sent IN, so IN and OUT fire once per crossing
    /// rather than every frame.
    /// </summary>
    private bool m_InDanger = false;

    /// <summary>
    /// Reactivates every HP bar and restarts the timer at zero. It reads the target time from the
    /// loaded circuit data, where zero means no target and shows "--:--". The Energize effect is
    /// shown only if that booster is already active.
    /// </summary>
    void InitInfoPanel()
    {
        for (int i = 0; i < m_DamageBarRight.Count; i++)
        {
            m_DamageBarRight[i].SetActive(true);
        }
        for (int i = 0; i < m_DamageBarLeft.Count; i++)
        {
            m_DamageBarLeft[i].SetActive(true);
        }

        m_CurrentTime = 0.0f;
        m_TimeToBeat = CircuitLoader.Instance.m_CurrentCircuitData.m_TimeCompletion;
        m_CurrentTimeLabels.text = TimeFormat.TimeString(m_CurrentTime);
        m_TimeToBeatLabels.text = (m_TimeToBeat != 0) ? TimeFormat.TimeString(m_TimeToBeat) : "--:--";

        m_LapLabel.text = "1";

        m_FxEnergize.SetActive(BoosterManager.Instance.HasBoosterActivate(BoosterType.Energize));
    }

    public void ShowLapComplete(int i_CurrentLap)
    {
        // A lap past the circuit's count is clamped to the count. For example, 4 of 3 shows as 3
        // and then takes the i_CurrentLap == 3 branch below.
        if (i_CurrentLap > CircuitManager.Instance.m_NbLaps)
            i_CurrentLap = CircuitManager.Instance.m_NbLaps;
        m_LapLabel.text = i_CurrentLap.ToString();
        m_LapDoneAnim.SetTrigger(m_LapTrigger);

        // Only laps 2 and 3 show a lap message. Any other value just updates the label and plays
        // the lap-count animation.
        if (i_CurrentLap == 2)
        {
            m_LapMessageImage.sprite = m_LapMessageSprite_Lap2;
            m_LapMessageAnimator.SetTrigger(m_LapMessageTrigger);
        }
        else if (i_CurrentLap == 3)
        {
            m_LapMessageImage.sprite = m_LapMessageSprite_LapFinal;
            m_LapMessageAnimator.SetTrigger(m_LapMessageTrigger);
        }
    }

	public void ShowDamage(int i_damage)
	{
		// i_damage is a bar index. Values outside the right list's range leave the bars untouched,
		// but the animation branch below still runs.
		if(i_damage >= 0 && i_damage < m_DamageBarRight.Count )
		{
            m_DamageBarRight[i_damage].SetActive(false);
            m_DamageBarLeft[i_damage].SetActive(false);
		}

        //Play Damage Anim
        if (BoosterManager.Instance.HasBoosterActivate(BoosterType.Invincibility))
        {
            if (OptionsManager.Instance.InvertedHud == true)
            {
                m_AnimInvincibilityUILeft.SetTrigger(m_InvincibilityProtectTrigger);
            }
            else
            {
                m_AnimInvincibilityUIRight.SetTrigger(m_InvincibilityProtectTrigger);
            }
            AudioManager.Instance.m_RaceAudioHandler.Play(AudioID_Global.fx_booster_invincible_loop);
        }
        else
        {
            if (OptionsManager.Instance.InvertedHud == true)
            {
                // Index 1 is treated as the last HP. The critical "1HP" trigger fires only then,
                // matching SetHudPosition's check of bar 1.
                if (i_damage == 1)
                {
                    m_HPCriticalAnimLeft.SetTrigger("1HP");
                }
                m_AnimHPUILeft.SetTrigger(m_HP_List_Trigger[i_damage]);
            }
            else
            {
                if (i_damage == 1)
                {
                    m_HPCriticalAnimRight.SetTrigger("1HP");
                }
                m_AnimHPUIRight.SetTrigger(m_HP_List_Trigger[i_damage]);
            }
        }
    }

    public void ShowSpeedBoost(bool i_Show)
    {
        // Takes the effect from the pool only if none is out. The 0.75 ratio is set only at that
        // moment, so an effect already spawned by ShowHudSpeedFx keeps its own ratio.
        if (m_SpeedFx == null)
        {
            m_SpeedFx = PoolManager.Instance.GetObjectForType(m_SpeedFxName, false);
            m_SpeedFx.transform.SetParent(m_FxHolder);
            m_SpeedFx.transform.localScale = Vector3.one;

            m_SpeedFx.transform.localPosition = Vector3.zero;
            m_SpeedFx.transform.localEulerAngles = Vector3.zero;


            m_SpeedFxEmissionModule = m_SpeedFx.GetComponentInChildren<ParticleSystem>().emission;

            m_BoostFXRatio = 0.75f;
        }
        // Passing false lets Update pool the effect once m_SpeedFxDuration has also run out.
        m_GravitySpeedBoost = i_Show;
    }

    public void ShowImmovableDash()
    {
        // Does nothing unless Immovable is active. When it is, the protect animation plays only on
        // the visible side.
        if (BoosterManager.Instance.HasBoosterActivate(BoosterType.Immovable))
        {
            AudioManager.Instance.m_RaceAudioHandler.Play(AudioID_Global.fx_booster_immovable_loop);
            if (OptionsManager.Instance.InvertedHud == true)
            {
                m_AnimImmovableUILeft.SetTrigger(m_ImmovableProtectTrigger);
            }
            else
            {
                m_AnimImmovableUIRight.SetTrigger(m_ImmovableProtectTrigger);
            }
        }
    }
    /// <summary>
    /// Shows exactly one HUD side. With i_UpdateBooster, both sides get the booster idle triggers
    /// so whichever side is now visible shows the active booster, while Awake passes false to set
    /// only the side.
    /// </summary>
    public void SetHudPosition(bool i_UpdateBooster = true)
	{
        m_LeftHud.SetActive(OptionsManager.Instance.InvertedHud);
        m_RightHud.SetActive(!OptionsManager.Instance.InvertedHud);

        if (i_UpdateBooster && BoosterManager.Instance.HasBoosterActivate(BoosterType.Invincibility))
		{
            m_AnimInvincibilityUILeft.SetTrigger(m_InvincibilityIdleInTrigger);
            m_AnimInvincibilityUIRight.SetTrigger(m_InvincibilityIdleInTrigger);
        }
        // A hidden right bar 1 means the player is on the last HP, so the last-HP animation is
        // replayed on the side now visible unless Invincibility covers it.
        if (!BoosterManager.Instance.HasBoosterActivate(BoosterType.Invincibility) && !m_DamageBarRight[1].activeSelf)
		{
            if (OptionsManager.Instance.InvertedHud == true)
            {
                m_AnimHPUILeft.SetTrigger(m_HP_Last_Trigger);
            }
            else
            {
                m_AnimHPUIRight.SetTrigger(m_HP_Last_Trigger);
            }
		}
        if (i_UpdateBooster && BoosterManager.Instance.HasBoosterActivate(BoosterType.Immovable))
        {
            m_AnimImmovableUILeft.SetTrigger(m_ImmovableIdleInTrigger);
            m_AnimImmovableUIRight.SetTrigger(m_ImmovableIdleInTrigger);
        }
    }

    public void ShowBoosterHudFx(BoosterType i_Booster)
    {
        // Invincibility and Immovable play their entry triggers on both sides. Invincibility also
        // swaps the damage labels, set to the Damage text in Awake, to the Invincible text.
        // Energize only plays sound, and other booster types do nothing.
        switch (i_Booster)
        {
            case BoosterType.Invincibility:
                m_AnimInvincibilityUILeft.SetTrigger(m_InvincibilityINTrigger);
                m_AnimInvincibilityUIRight.SetTrigger(m_InvincibilityINTrigger);

                m_DamageLabelsRight.text = LocalizationManager.Instance.GetString(LocID.id_HUDWindow_Invincible);
                m_DamageLabelsLeft.text = LocalizationManager.Instance.GetString(LocID.id_HUDWindow_Invincible);

				AudioManager.Instance.m_RaceAudioHandler.Play(AudioID_Global.fx_booster_invincible_loop);
			break;
            case BoosterType.Immovable:
                m_AnimImmovableUILeft.SetTrigger(m_ImmovableINTrigger);
                m_AnimImmovableUIRight.SetTrigger(m_ImmovableINTrigger);
                AudioManager.Instance.m_RaceAudioHandler.Play(AudioID_Global.fx_booster_immovable_loop);
                break;
			case BoosterType.Energize:
				AudioManager.Instance.m_RaceAudioHandler.Play(AudioID_Global.fx_booster_energized_loop);
				break;
        }
    }

    public void ShowHudSpeedFx(float i_TimeDuration, float i_Ratio, bool i_CurveBoost)
    {
        // The ratio is taken only when a new effect is spawned, so later calls with another ratio
        // do not change a running effect.
        if (m_SpeedFx == null)
        {
            m_SpeedFx = PoolManager.Instance.GetObjectForType(m_SpeedFxName, false);
            m_SpeedFx.transform.SetParent(m_FxHolder);
            m_SpeedFx.transform.localScale = Vector3.one;

            m_SpeedFx.transform.localPosition = Vector3.zero;
            m_SpeedFx.transform.localEulerAngles = Vector3.zero;


            m_SpeedFxEmissionModule = m_SpeedFx.GetComponentInChildren<ParticleSystem>().emission;

            m_BoostFXRatio = i_Ratio;
        }
        //reset the fx timer
        if (i_TimeDuration > m_SpeedFxDuration)
        {
            m_SpeedFxDuration = i_TimeDuration;
        }
    }

    public void ShowShockedFx(float i_TimeDuration)
    {
        // Each call takes a new pooled effect, and m_PerilShockerHUDFx tracks only the latest one
        // for HideShockedFx.
        GameObject shockedFx = PoolManager.Instance.GetObjectForType(m_ShockedFxName, false);
        shockedFx.transform.SetParent(m_FxHolder);
        shockedFx.transform.localScale = Vector3.one;
        shockedFx.transform.localPosition = Vector3.zero;
        shockedFx.transform.localEulerAngles = Vector3.zero;

        RectTransform rectTransform = shockedFx.GetComponent<RectTransform>();
        // Zero offsets stretch the rect to fill its anchors inside m_FxHolder.
        rectTransform.offsetMin =  Vector2.zero;
        rectTransform.offsetMax = Vector2.zero;

        m_PerilShockerHUDFx = shockedFx.GetComponent<PerilShockerHUDFx>();
        // The shock duration is handed to the effect as m_ReturnIn, which HideShockedFx later sets
        // to zero.
        m_PerilShockerHUDFx.m_ReturnIn = i_TimeDuration;
       
    }

    public void ShowFreezeFx(float i_TimeDuration)
    {
        // Restarting the countdown and clearing the OUT flag means a second freeze replays OUT
        // even if the first already fired it.
        m_TimeFreezeToDo = i_TimeDuration;
        m_FreezeFxAnimator.SetTrigger(m_FreezeINTrigger);
        m_FreezeCallOUTTrigger = false;
    }

    public void HideShockedFx()
    {
        // Acts only on the latest shocked effect, and only while its Timer is not -1.
        if (m_PerilShockerHUDFx != null && m_PerilShockerHUDFx.Timer != -1.0f)
        {
            m_PerilShockerHUDFx.m_ReturnIn = 0.0f;
        }
    }

    public void BoosterDoubleFx(PowerUpType i_PowerUpType)
    {
        // Runs only while Energize is active. The switch below picks the tint and text, and other
        // power-up types get the effect with its default look.
        if (BoosterManager.Instance.HasBoosterActivate(BoosterType.Energize))
        {
            AudioManager.Instance.m_RaceAudioHandler.Play(AudioID_Global.fx_booster_energized_loop);
            GameObject doubleFx = PoolManager.Instance.GetObjectForType(m_BoosterDoubleFxName, false);
            doubleFx.transform.SetParent(m_FxHolder);
            doubleFx.transform.localScale = Vector3.one;

            doubleFx.transform.localPosition = Vector3.zero;
            doubleFx.transform.localEulerAngles = Vector3.zero;


            // GetComponentInChildren returns the first match, so the prefab's first text and first
            // image are the ones restyled.
            TMPro.TextMeshProUGUI textDoubleFx = doubleFx.GetComponentInChildren<TMPro.TextMeshProUGUI>();
            UnityEngine.UI.Image imageDoubleFx = doubleFx.GetComponentInChildren<UnityEngine.UI.Image>();

            switch (i_PowerUpType)
            {
                case PowerUpType.Freezer:
                    imageDoubleFx.color = m_BoostedFreezeColor;
                    textDoubleFx.text = LocalizationManager.Instance.GetString(LocID.id_HUDWindow_BoostedPowerUp_Freeze);
                    break;
                case PowerUpType.Magnet:
                    imageDoubleFx.color = m_BoostedMagnetColor;
                    textDoubleFx.text = LocalizationManager.Instance.GetString(LocID.id_HUDWindow_BoostedPowerUp_Magnet);
                    break;
                case PowerUpType.SpeedModifier:
                    imageDoubleFx.color = m_BoostedSpeedColor;
                    textDoubleFx.text = LocalizationManager.Instance.GetString(LocID.id_HUDWindow_BoostedPowerUp_Speed);
                    break;
            }
        }
    }

    public void ShowPoliceCaughtFX(float i_Duration)
    {
        StartCoroutine(ShowPoliceCaughtFXRoutine(i_Duration));
    }

    /// <summary>
    /// Instantiated rather than pooled, so it is destroyed at the end. Both waits use real time and
    /// ignore Time.timeScale, and the half second leaves the OUT animation time to play.
    /// </summary>
    private IEnumerator ShowPoliceCaughtFXRoutine(float i_Duration)
    {
        GameObject go = Instantiate(m_PoliceCaughtFX);
        go.transform.SetParent(m_FxHolder);
        go.transform.localPosition = Vector3.zero;
        go.transform.localScale = Vector3.one;
        (go.transform as RectTransform).sizeDelta = Vector2.zero;
        
        yield return new WaitForSecondsRealtime(i_Duration);
        
        go.GetComponent<Animator>().SetTrigger("OUT");
        
        yield return new WaitForSecondsRealtime(.5f);
        
        Destroy(go);
    }

    private void DisplayChallenge(ChallengesManager.Challenges i_Challenge)
    {
        // Each completed challenge starts its own coroutine, so each toast sends Out after its own
        // delay.
        StartCoroutine(DisplayChallengeTimed(i_Challenge));
        AudioManager.Instance.m_RaceAudioHandler.Play(AudioID_Global.ui_result_objective_completed);
    }

    private IEnumerator DisplayChallengeTimed(ChallengesManager.Challenges i_Challenge)
    {
        m_ChallengeIcon.sprite = i_Challenge.m_Icon;
        m_ChallengeToaster.SetTrigger("In");

        yield return new WaitForSeconds(m_ToasterDisplayTime);

        m_ChallengeToaster.SetTrigger("Out");
    }

    protected override void Awake()
    {
        // base.Awake runs first, before any label or position work here.
        base.Awake();

        m_DamageLabelsRight.text = LocalizationManager.Instance.GetString(LocID.id_HUDWindow_Damage);
        m_LabelFullRight.text = LocalizationManager.Instance.GetString(LocID.id_HUDWindow_Full);
        m_LabelStopRight.text = LocalizationManager.Instance.GetString(LocID.id_HUDWindow_Stop);

        m_DamageLabelsLeft.text = LocalizationManager.Instance.GetString(LocID.id_HUDWindow_Damage);
        m_LabelFullLeft.text = LocalizationManager.Instance.GetString(LocID.id_HUDWindow_Full);
        m_LabelStopLeft.text = LocalizationManager.Instance.GetString(LocID.id_HUDWindow_Stop);

        SetHudPosition(false);

        // On the Amazon Android platform type no danger effect is created, and m_AnimatorDanger
        // stays null.
        if (ApplicationSettings.GetPlatformType() != DRAVATRO.ApplicationSetting.PlatformType.Type_Android_Amazon)
        {
            GameObject fxDanger = Instantiate(Resources.Load(m_HudDangerfxName, typeof(GameObject))) as GameObject;
            fxDanger.transform.SetParent(m_FxHolder);
            fxDanger.transform.localScale = Vector3.one;

            m_AnimatorDanger = fxDanger.GetComponent<Animator>();
        }
    }

    void Start()
    {
        // InitInfoPanel reads the circuit data from CircuitLoader, so that data must be loaded
        // before Start.
        InitInfoPanel();
        SetHidden(true);

        // Races entered from the circuit editor, custom or community circuits show the timer icon
        // instead of the star.
        bool editor = (Gameflow.Instance.PreviousState == Gameflow.GameState.CircuitEditor || Gameflow.Instance.PreviousState == Gameflow.GameState.CustomCircuit || Gameflow.Instance.PreviousState == Gameflow.GameState.CommunityCircuit);
        m_StarIcon.gameObject.SetActive(!editor);
        m_TimerIcon.gameObject.SetActive(editor);

        ChallengesManager.Instance.m_ChallengeCompleted += DisplayChallenge;

        AudioManager.Instance.m_RaceAudioHandler.PlayMusic(AudioID_Global.mus_race_intro);

        // The flag passed to LogScreen is true only when the previous state was LevelSelector,
        // CircuitPlay or Restart and Gameflow exists.
        if (Gameflow.Exists() && (Gameflow.Instance.PreviousState == Gameflow.GameState.LevelSelector
            || Gameflow.Instance.PreviousState == Gameflow.GameState.CircuitPlay
            || Gameflow.Instance.PreviousState == Gameflow.GameState.Restart))
        {
            GAManager.Instance.LogScreen("Race", true);
        }
        else
        {
            GAManager.Instance.LogScreen("Race", false);
        }
    }

    void OnDestroy()
    {
        // Releases the handler hooked in Start so the manager stops calling into a destroyed
        // window.
        ChallengesManager.Instance.m_ChallengeCompleted -= DisplayChallenge;
    }

    protected override void Update()
    {
        base.Update();

        if (CircuitManager.Exists())
        {
            if (CircuitManager.Instance.InCircuit())
            {
                // The clock stops at Finish and does not advance while the player kart holds a
                // Freezer power-up.
                if (CircuitManager.Instance.CircuitState != CircuitManager.GameState.Finish
                  && CircuitManager.Instance.PlayerKart.PowerUp.HasPowerUp(PowerUpType.Freezer) == false)
                {
                    m_CurrentTime += Time.deltaTime;
                    m_CurrentTimeLabels.text = TimeFormat.TimeString(m_CurrentTime);
                    // The failed-objective sound plays once per race, and only when there is a
                    // target time. m_TimeOut is set here and never cleared in this class.
                    if (m_TimeToBeat != 0 && m_CurrentTime > CircuitLoader.Instance.m_CurrentCircuitData.m_TimeCompletion && m_TimeOut == false)
                    {
                        AudioManager.Instance.m_RaceAudioHandler.Play(AudioID_Global.fx_timeobjective_failed);
                        m_TimeOut = true;
                    }
                }

                // Keeps driving emission from the kart's speed while any speed effect is out. Once
                // the duration is spent and the gravity boost is off, the effect goes back to the
                // pool.
                if (m_SpeedFxDuration > 0 || m_GravitySpeedBoost
                    || m_SpeedFx != null)
                {
                    m_SpeedFxDuration -= Time.deltaTime;
                    m_SpeedFxEmissionModule.rateOverTime = new ParticleSystem.MinMaxCurve(Mathf.Lerp(m_SpeedFxEmission_Min, m_SpeedFxEmission_Max, CircuitManager.Instance.PlayerKart.GetSpeedRatio(true) * m_BoostFXRatio));

                    if (m_SpeedFxDuration <= 0 && m_GravitySpeedBoost == false)
                    {
                        PoolManager.Instance.PoolObject(m_SpeedFx);
                        m_SpeedFx = null;
                    }
                }

                if (m_TimeFreezeToDo > 0.0f)
                {
                    m_TimeFreezeToDo -= Time.deltaTime;

                    if (m_TimeFreezeToDo <= m_TimeBeforeEndOUT && !m_FreezeCallOUTTrigger)
                    {
                        m_FreezeCallOUTTrigger = true;
                        // Clearing a pending IN first keeps the animator from taking IN again
                        // after OUT.
                        m_FreezeFxAnimator.ResetTrigger(m_FreezeINTrigger);
                        m_FreezeFxAnimator.SetTrigger(m_FreezeOUTTrigger);
                    }
                }

                // Compares distance travelled against the AI kart. A tie shows Second.
                if (CircuitManager.Instance.PlayerKart.Actor.GetCurrentDistance() > CircuitManager.Instance.AIKart.Actor.GetCurrentDistance())
                {
                    m_PlayerOrder.text = LocalizationManager.Instance.GetString(LocID.id_HUDWindow_First);
                }
                else
                {
                    m_PlayerOrder.text = LocalizationManager.Instance.GetString(LocID.id_HUDWindow_Second);
                }

                int currentSkidState = CircuitManager.Instance.PlayerKart.m_FxController.GetSkidState();
                if (currentSkidState >= (int)SkidState.SkidState_Activated && !m_InDanger && m_AnimatorDanger != null)
                {
                    m_AnimatorDanger.SetTrigger("IN");
                    m_InDanger = true;
                }
                else if (currentSkidState < (int)SkidState.SkidState_Activated && m_InDanger && m_AnimatorDanger != null)
                {
                    m_AnimatorDanger.SetTrigger("OUT");
                    m_InDanger = false;
                }
            }

            // The HUD group is hidden before the start and after the finish. SetHidden touches the
            // GameObject only when the state changes.
            if( (CircuitManager.Instance.CircuitState == CircuitManager.GameState.NotStarted) || (CircuitManager.Instance.CircuitState == CircuitManager.GameState.Finish) )
            {
                SetHidden(true);
            }
	        else
	        {
		        SetHidden(false);
	        }

            // Fills the CHEATS panel during an active race with the drift value to four decimals
            // and the colour of the current skid milestone, indexed by skid state.
            if (CircuitManager.Instance.CircuitState == CircuitManager.GameState.Active)
            {
                if (CircuitManager.Instance.PlayerKart != null)
                {
                    m_ValueFeedback.text = CircuitManager.Instance.PlayerKart.GetDrift().ToString("0.0000");
                    KartFxController feedback = CircuitManager.Instance.PlayerKart.GetComponent<KartFxController>();
                    m_ColorFeedBack.color = feedback.m_SkidMilestone[feedback.GetSkidState()].m_CheatOutputColor;
                }
                if (CircuitManager.Instance.AIKart != null)
                {
                    m_AIDifficulty.text = ProgressionManager.Instance.GetCurrentAISetting().ToString();
                    AIDriver driver = CircuitManager.Instance.AIKart.GetComponent<AIDriver>();
                    if (driver.GetCurrentTier() != null)
                    {
                        m_AITier.text = driver.GetCurrentTier().m_Name;
                    }
                }
            }
        }
    }

    private void OnApplicationFocus(bool i_Focus)
    {
        // Losing focus during Active or Countdown routes to OnClickPause, which itself refuses
        // Countdown, so only an active race opens the popup.
        if (CircuitManager.Exists() && i_Focus == false && (CircuitManager.Instance.CircuitState == CircuitManager.GameState.Active || CircuitManager.Instance.CircuitState == CircuitManager.GameState.Countdown))
        {
            OnClickPause();
        }
    }

    public override bool OnBackButton()
    {
        // Reuses the pause path with true, so the back button pauses exactly as an application
        // pause would.
        OnApplicationPause(true);

        return true;
    }

    private void OnApplicationPause(bool i_Pause)
    {
        if (CircuitManager.Exists() && i_Pause == true && (CircuitManager.Instance.CircuitState == CircuitManager.GameState.Active || CircuitManager.Instance.CircuitState == CircuitManager.GameState.Countdown))
        {
            OnClickPause();
        }
    }

	public void SetHidden(bool i_Hidden)
	{
		// Only a change of state touches m_HideGroup, so Update can call this every frame.
		if (m_IsHidden != i_Hidden)
		{
			m_IsHidden = i_Hidden;
			m_HideGroup.SetActive(!m_IsHidden);
		}
	}

    void OnClickSwitchLane()
    {
        if (m_SwitchLaneCallback != null)
        {
            m_SwitchLaneCallback();
        }
    }
    bool m_ShowDriftOutput = false;
    bool m_ShowDriftMeter = false;
    bool m_ShowAIOutput = false;
    bool m_TimeOut = false;

    void OnClickPause()
    {
        // The click is logged even when the checks below stop the popup from opening.
        GAManager.Instance.LogClickEvent("In-Game", "Pause", string.Empty, 0, true);

        BaseWindow pauseWindow = WindowManager.Instance.GetWindow(WindowID.ID.PausePopup);
        BaseWindow tutorialWindow = WindowManager.Instance.GetWindow(WindowID.ID.TutorialPopup);
        // Opens the pause popup only if neither a pause nor a tutorial popup is already open, and
        // not during Countdown or after Finish.
        if ((pauseWindow == null) && (tutorialWindow == null) && CircuitManager.Exists() && (CircuitManager.Instance.CircuitState != CircuitManager.GameState.Finish) && (CircuitManager.Instance.CircuitState != CircuitManager.GameState.Countdown))
        {
            WindowManager.Instance.AddWindow(WindowID.ID.PausePopup, null);

            // Both Trigger controls receive OnPointerUp(null), as if released, when the popup
            // opens.
            m_TriggerLeft.OnPointerUp(null);
            m_TriggerRight.OnPointerUp(null);

        }
    }

    private string m_WorldName;
    private string m_LevelName;
}
