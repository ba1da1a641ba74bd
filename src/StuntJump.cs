/*
 * Judges a jump ramp. Karts that are fast enough, cannot be wiped out, or are curve-boosting get
 * their input locked and play the jump animation and sounds; all others are wiped out forward. On
 * leaving the trigger, any kart gets the landing animation and sound and has its input lock
 * cleared, and for the player the jump challenge advances, whether the jump succeeded or not.
 */
using DRAVATRO;
using UnityEngine;

public class StuntJump : MonoBehaviour {
    public float m_MinSpeedSuccess = 0.5f;

    void OnTriggerEnter(Collider i_Col) {
        Kart l_Kart = i_Col.GetComponent<Kart>();
        // Karts that are wiping out or invincible are ignored on entry, but the exit handler still
        // runs for them.
        if (l_Kart != null && !l_Kart.IsInWipeOut() && ! l_Kart.IsInvincible()) {
            if (l_Kart.GetSpeedRatio() > m_MinSpeedSuccess || ! l_Kart.CanBeWipedOut() || l_Kart.m_CurveBoost.InBoost()) {
                //Success
                l_Kart.LockInputToDo = 5.0f;
                l_Kart.LockedInputPercent = 1.0f;
                l_Kart.SetAnimTrigger(l_Kart.m_JumpInTrigger);
            
                // Sound
                l_Kart.m_KartAudio.PlaySound(DRAVATRO.Audio.AudioID_Global.veh_jump);
                l_Kart.m_KartAudio.PlaySound(DRAVATRO.Audio.AudioID_Global.fx_jump);
            } else {
                //Fail
                l_Kart.PushWipeOut(l_Kart.transform.forward, 35, false, true, true);

                if(l_Kart.IsPlayer) {
                    KartCamera.Instance.SetCameraState(KartCamera.AnimatorState.Jump);
                }
            }
        }
    }

    void OnTriggerExit(Collider i_Col) {
        Kart l_Kart = i_Col.GetComponent<Kart>();
        if (l_Kart != null) {
            l_Kart.SetAnimTrigger(l_Kart.m_JumpOutTrigger);

            // Sound
            l_Kart.m_KartAudio.PlaySound(DRAVATRO.Audio.AudioID_Global.veh_land);

            l_Kart.LockInputToDo = 0.0f;
            if (l_Kart.IsPlayer) {
                ChallengesManager.Instance.ProgressChallenge(ChallengesManager.ChallengesType.DoJumps, 1);
            }
        }
    }
}
