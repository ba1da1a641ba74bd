/*
 * Runs a magnet hazard that catches slow karts and holds each one for m_CatchTimer seconds. A
 * collision below m_CatchRatio registers a KartTween and plays the hit animation and sound, unless
 * a caught kart already sits on the same lane. Update adds elapsed time to each tween while
 * InCircuit is true and releases the kart once its time passes the target. The idle loop sound
 * starts after one physics step and stops when the object is destroyed.
 */
using System.Collections;
using System.Collections.Generic;
using Dreamteck.Splines;
using DRAVATRO.Attribute;
using DRAVATRO.Audio;
using UnityEngine;

/// <summary>
/// Holds one caught kart's record: the target and elapsed hold times that PerilMagnet.Update
/// counts.
/// </summary>
[System.Serializable]
public class KartTween {
    public Kart m_Kart;

    public float m_TimeToDo;
    public float m_TimeDone;

    public void InitTween(Kart i_Kart, float i_CatchTimer) {
        m_Kart = i_Kart;
        m_TimeToDo = i_CatchTimer;
        m_TimeDone = 0;
    }
}

public class PerilMagnet : PerilPiece {
    public AudioHandler m_PerilAudio;
    public Transform m_CatchTransform;

    // Animation
    public Animator m_Animator;
    private const string MAGNET_CONTROLLER_PATH = "Assets/Art/InterObj_Animated/obsMagnet/obsMagnet.controller";
    [ControllerParameter(MAGNET_CONTROLLER_PATH)]
    public int m_HitTrigger;

    // Kart Catch
    public float m_CatchRatio = 0.5f;
    public float m_CatchTimer = 5.0f;
    public List<KartTween> m_KartTweenList;

    IEnumerator Start() {
        yield return new WaitForFixedUpdate();
        m_PerilAudio.Play(AudioID_Global.obj_magnet_idle_loop, transform);
    }

    void OnDestroy() {
        m_PerilAudio.Stop(AudioID_Global.obj_magnet_idle_loop);
    }

    protected override void CollidedWithKart(Kart i_Kart, Vector3 i_CollisionPoint) {
        // The speed ratio must be strictly below m_CatchRatio. With 0.5, a kart at exactly 0.5
        // passes freely.
        if (i_Kart.GetSpeedRatio() < m_CatchRatio) {
            bool l_ShouldCatch = true;
            // A new kart is refused while any held kart's current lane is the same as its own.
            if (m_KartTweenList.Count > 0) {
                SplineComputer l_Computer = i_Kart.Actor.m_CurrentLane;
                for (int i = 0; i < m_KartTweenList.Count; i ++) {
                    if (m_KartTweenList[i].m_Kart.Actor.m_CurrentLane == l_Computer) {
                        l_ShouldCatch = false;
                    }
                }
            }

            if (l_ShouldCatch) {
                i_Kart.MagnetCollision();
                m_Animator.SetTrigger(m_HitTrigger);

                // Register tween
                KartTween l_Tween = new KartTween();
                l_Tween.InitTween(i_Kart, m_CatchTimer);
                m_KartTweenList.Add(l_Tween);

                // Play sound
                m_PerilAudio.Play(AudioID_Global.obj_magnet_attract, transform);
            }
        }
    }

    void Update() {
        // Elapsed time only builds up while InCircuit is true, so held karts stay caught while it
        // is false.
        if (CircuitManager.Instance.InCircuit()) {
            for (int i = 0; i < m_KartTweenList.Count; i++) {
                m_KartTweenList[i].m_TimeDone += Time.deltaTime;
                // The release happens on the first frame where elapsed time exceeds the target. At
                // 60 fps with 5 s, that is around frame 301.
                if (m_KartTweenList[i].m_TimeDone > m_KartTweenList[i].m_TimeToDo) {
                    // Release kart
                    m_KartTweenList[i].m_Kart.MagnetRelease();
                    // Removing inside a forward loop shifts the next entry into slot i, so i steps
                    // back to check that entry this frame too.
                    m_KartTweenList.RemoveAt(i--);
                }
            }
        }
    }
}
