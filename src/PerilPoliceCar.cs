/*
 * Runs a speed-trap hazard. Each kart inside the trigger gets per-frame counters, and a kart
 * counted too fast m_TooFastFrames times before it reaches m_SlowEnoughFrames slow frames is
 * stopped for m_StopDuration. Separately, the zone and sign colours follow the player's speed
 * every frame: the slow colour below m_StopSpeed, and a gradient above it. Stopping the player
 * freezes those colours for the stop time.
 */
using System.Collections;
using System.Collections.Generic;
using DRAVATRO;
using DRAVATRO.Attribute;
using DRAVATRO.Audio;
using UnityEngine;

public class PerilPoliceCar : PerilPiece {
    [Header("Frames")]
    public int m_TooFastFrames = 5;
    public int m_SlowEnoughFrames = 15;

    /// <summary>
    /// Three parallel lists that share indices. CollidedWithKart and ExitedWithKart add and remove
    /// their entries together.
    /// </summary>
    private List<Kart> m_Collided = new List<Kart>();
    private List<int> m_TooFastFrameCount = new List<int>();
    private List<int> m_SlowEnoughFrameCount = new List<int>();

    [Header("Visuals")]
    public Animator m_SignAnimator;
    public SpriteRenderer m_TriggerZone;
    public MeshRenderer[] m_Signs;

    public Color m_SlowSpeedColor;
    public Gradient m_TooFastGradient;

    private bool m_DontChange;

    [Header("Design")]
    public float m_StopSpeed = 0.5f;
    public float m_StopDuration = 5.0f;
    private bool m_PlayerIsSlow;
    private Kart m_PlayerKart;

    private void Update() {
        if (m_PlayerKart == null) {
            m_PlayerKart = CircuitManager.Instance.PlayerKart;
        }

        if (m_PlayerKart == null) {
            return;
        }

        float l_CurrentSpeed = m_PlayerKart.GetSpeedRatio();
        // The slow colour and the Good trigger fire only on the frame the player first drops below
        // m_StopSpeed.
        if (!m_DontChange && l_CurrentSpeed < m_StopSpeed && !m_PlayerIsSlow) {
            m_PlayerIsSlow = true;
            m_TriggerZone.color = m_SlowSpeedColor;

            foreach (MeshRenderer l_Sign in m_Signs) {
                l_Sign.material.SetColor("_Color", m_SlowSpeedColor);
            }

            m_SignAnimator.SetTrigger("Good");
        } else if (!m_DontChange && l_CurrentSpeed >= m_StopSpeed) {
            // SlowDown plays only when leaving the slow state, while the gradient colour is
            // rewritten on every fast frame.
            if (m_PlayerIsSlow) {
                m_SignAnimator.SetTrigger("SlowDown");
            }
            m_PlayerIsSlow = false;
            // Maps speed from the range m_StopSpeed..1 onto 0..1. For example, a stop speed of 0.5
            // and a speed of 0.75 give 0.5.
            float l_Perc = (l_CurrentSpeed - m_StopSpeed) / (1 - m_StopSpeed);
            Color l_NewColor = m_TooFastGradient.Evaluate(l_Perc);

            m_TriggerZone.color = l_NewColor;

            foreach (MeshRenderer l_Sign in m_Signs) {
                l_Sign.material.SetColor("_Color", l_NewColor);
            }
        }


        for (int i = 0; i < m_Collided.Count; i++) {
            // Only a ratio strictly above m_StopSpeed counts as a too-fast frame.
            if (m_Collided[i].GetSpeedRatio() > m_StopSpeed) {
                m_TooFastFrameCount[i]++;
            } else {
                m_SlowEnoughFrameCount[i]++;
            }

            // Fires on the frame the too-fast count reaches exactly m_TooFastFrames, for example
            // 5. The counter then jumps to 6 and keeps rising, so it never equals 5 again and each
            // entry stops its kart at most once. A kart that logs m_SlowEnoughFrames slow frames
            // first is never stopped.
            if (m_SlowEnoughFrameCount[i] < m_SlowEnoughFrames && m_TooFastFrameCount[i] == m_TooFastFrames) {
                StopKart(m_Collided[i]);
                m_TooFastFrameCount[i] = m_TooFastFrames + 1;
            }
        }
    }

    protected override void CollidedWithKart(Kart i_Kart, Vector3 i_CollisionPoint) {
        // A kart that enters twice without exiting gets two entries, and the IndexOf in
        // ExitedWithKart removes only the first of them.
        m_Collided.Add(i_Kart);
        m_TooFastFrameCount.Add(0);
        m_SlowEnoughFrameCount.Add(0);
    }

    protected override void ExitedWithKart(Kart i_Kart) {
        int l_Index = m_Collided.IndexOf(i_Kart);
        if (l_Index != -1) {
            m_Collided.RemoveAt(l_Index);
            m_TooFastFrameCount.RemoveAt(l_Index);
            m_SlowEnoughFrameCount.RemoveAt(l_Index);
        }
    }

    private void StopKart(Kart i_Kart) {
        AudioManager.Instance.m_RaceAudioHandler.Play(AudioID_Global.obj_police_siren, transform);
        i_Kart.PoliceCollision(m_StopDuration);
        if (!i_Kart.Actor.m_CurrentPiece.m_Inverted) {
            i_Kart.Goldfish.SetAnim(GoldfishAnim.PerilRight_Police);
        } else {
            i_Kart.Goldfish.SetAnim(GoldfishAnim.PerilLeft_Police);
        }

        //If player collides, show Fx in HUD
        if (i_Kart.IsPlayer) {
            HUDWindow l_HUDWindow = (HUDWindow)WindowManager.Instance.GetWindow(WindowID.ID.HUDWindow);
            if (l_HUDWindow != null) {
                l_HUDWindow.ShowPoliceCaughtFX(m_StopDuration);
            }

            StartCoroutine(StopSignChange(m_StopDuration));
        }
    }

    /// <summary>
    /// Waits in real time, so the colour freeze is unaffected by time scale. If a second stop
    /// happens during the wait, the first coroutine still clears the flag when it ends.
    /// </summary>
    private IEnumerator StopSignChange(float i_Duration) {
        m_DontChange = true;
        yield return new WaitForSecondsRealtime(i_Duration);
        m_DontChange = false;
    }
}
