/*
 * Connects the HUD triggers and lane-switch input to the kart, tracks the player's hit points, and
 * hands control to the AI driver when the circuit finishes. Enable adds and removes the HUD and
 * circuit callbacks in pairs. WipedOut spends hit points and reports them through the callback set
 * by RegisterCallbacks. Update starts a timed chain of booster HUD effects once the countdown
 * begins.
 */
using UnityEngine;
using DRAVATRO;
using System;

[RequireComponent(typeof(Kart))]
public class PlayerDriver : Driver
{
    private HUDWindow m_Window;
    /// <summary>
    /// Set from DataManager in Awake; SwitchToAI and the wipe-out recovery only proceed while it is
    /// above zero.
    /// </summary>
    private int m_HitPoint;

    #region Callbacks
    public Action<int> m_DamageCallback;
    #endregion

    #region Boosters Fx Value
    private bool m_ShowBoosterFx;
    private bool m_ShowInvincibility;
    private bool m_ShowImmovable;
    private bool m_ShowEnergize;
    private float m_BoosterFxDuration = 1.6f;
    #endregion

    #region Properties
    public int HitPoint 
    {
        get { return m_HitPoint; }
        set { m_HitPoint = value; }
    }
    #endregion

    #region Init
    protected override void Awake()
    {
        base.Awake();
        m_Window = (HUDWindow)WindowManager.Instance.GetWindow(WindowID.ID.HUDWindow);
        m_HitPoint = DataManager.Instance.m_HitPoint;
    }

    /// <summary>
    /// Every handler added on enable is removed on disable, so calls should alternate to avoid
    /// duplicate handlers. Enabling while the immovable booster is active marks the kart immovable
    /// and swaps its material.
    /// </summary>
    public override void Enable(bool i_Enable)
    {
        base.Enable(i_Enable);

        if (i_Enable)
        {
            if (BoosterManager.Instance.HasBoosterActivate(BoosterType.Immovable))
            {
                m_Kart.Immovable = true;
                m_Kart.m_FxController.CreateImmovableFx();
            }

            m_Window.m_TriggerRight.Register(0.0f, SliderInput, SliderReleased);
            m_Window.m_TriggerLeft.Register(0.0f, SliderInput, SliderReleased);
            m_Window.m_SwitchLaneCallback += SwitchLane;
            CircuitManager.Instance.m_CallbackCircuitFinished += SwitchToAI;
        }
        else
        {
            m_Window.m_TriggerRight.Unregister(SliderInput, SliderReleased);
            m_Window.m_TriggerLeft.Unregister(SliderInput, SliderReleased);
            m_Window.m_SwitchLaneCallback -= SwitchLane;
            CircuitManager.Instance.m_CallbackCircuitFinished -= SwitchToAI;
        }
    }

    public void RegisterCallbacks(Action<int> i_Damage)
    {
        m_DamageCallback = i_Damage;
    }

    /// <summary>
    /// Runs when the circuit finishes. A kart with hit points left is handed to its AIDriver with
    /// result settings, and its goldfish plays the finish animation.
    /// </summary>
    private void SwitchToAI()
    {
        if (m_HitPoint > 0)
        {
            Enable(false);
            GetComponent<AIDriver>().Enable(true);
            GetComponent<AIDriver>().UseResultSettings();
            m_Kart.Goldfish.SetAnim(GoldfishAnim.Finish);
        }
    }
    #endregion

    #region Update
    /// <summary>
    /// m_ShowBoosterFx makes this fire once, on the first frame the circuit is in its countdown.
    /// </summary>
    private void Update()
    {   
        if (!m_ShowBoosterFx && CircuitManager.Instance.CircuitState == CircuitManager.GameState.Countdown)
        {
            m_ShowBoosterFx = true;
            ShowBoosterFx();
        }
    }
    #endregion

    #region HUD Input
    private void SliderInput(float i_Value)
    {
        if (enabled && m_Kart != null)
        {
            m_Kart.SetSpeed(i_Value, 1.0f);
        }
    }

    private void SliderReleased()
    {
        if (enabled)
        {
            m_Kart.ReleaseTrigger();
        }
    }

    private void SwitchLane()
    {
        if (enabled)
        {
            m_Kart.StartDash();
        }
    }

    /// <summary>
    /// Invincibility stops the hit points from dropping, but the damage callback still receives the
    /// current value. The callback is called without a null check, so it must be registered first.
    /// Recovery is scheduled by method name after m_WipeOutTime, only if the kart survives and
    /// i_CauseWipeOut is true.
    /// </summary>
    protected override void WipedOut(bool i_CauseWipeOut)
    {
        if (enabled)
        {
            if (!BoosterManager.Instance.HasBoosterActivate(BoosterType.Invincibility))
            {
                m_HitPoint--;
            }

            m_DamageCallback(m_HitPoint);
            if (m_HitPoint > 0 && i_CauseWipeOut)
            {
                Invoke("WipeOutComplete", m_Kart.m_WipeOutTime);
            }
        }
    }

    private void WipeOutComplete()
    {
        m_Kart.WipeOutComplete();
    }
    #endregion
    /// <summary>
    /// Each call shows the first active booster not yet shown, in the order invincibility,
    /// immovable, energize, and reschedules itself after m_BoosterFxDuration so the effects appear
    /// one after another. Energize does not reschedule, since nothing follows it.
    /// </summary>
    private void ShowBoosterFx()
    {
        if (BoosterManager.Instance.HasBoosterActivate(BoosterType.Invincibility) && !m_ShowInvincibility)
        {
            m_ShowInvincibility = true;
            m_Window.ShowBoosterHudFx(BoosterType.Invincibility);
            Invoke("ShowBoosterFx", m_BoosterFxDuration);
        }
        else if (BoosterManager.Instance.HasBoosterActivate(BoosterType.Immovable) && !m_ShowImmovable)
        {
            m_ShowImmovable = true;
            m_Window.ShowBoosterHudFx(BoosterType.Immovable);
            Invoke("ShowBoosterFx", m_BoosterFxDuration);
        }
        else if (BoosterManager.Instance.HasBoosterActivate(BoosterType.Energize) && !m_ShowEnergize)
        {
            m_ShowEnergize = true;
            m_Window.ShowBoosterHudFx(BoosterType.Energize);
        }
    }
}
