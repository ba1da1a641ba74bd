/*
 * Wipes out karts hit by a swinging log, pushing them along the log's horizontal motion.
 * StartSwing stores the log's position and plays the swing sound. ContinueSwing turns the log's
 * movement since then into a flat unit direction, which CollidedWithKart uses for the push and,
 * for the player, to pick the camera's hit side.
 */
using DRAVATRO.Audio;
using UnityEngine;

public class PerilPendulum : PerilPiece {
    public Transform m_Log;
    public AudioHandler m_PieceAudio;

    private Vector3 m_FirstPos;
    /// <summary>
    /// Stays zero until ContinueSwing has run, so a hit before that pushes with no direction.
    /// </summary>
    private Vector3 m_FinalDirection;

    protected override void CollidedWithKart(Kart i_Kart, Vector3 i_CollisionPoint) {
        if (i_Kart.CanBeWipedOut()) {
            i_Kart.PushWipeOut(m_FinalDirection, 30, true, true, true);
            i_Kart.m_FxController.CreatePendulumHitFX(i_CollisionPoint);

            // Sound
            m_PieceAudio.Play(AudioID_Global.obj_pendulum_hit, transform);

            if(i_Kart.IsPlayer) {
                Vector3 l_CheckSide = Vector3.Cross(i_Kart.transform.forward, m_FinalDirection);
                float l_WantedSide = Vector3.Dot(l_CheckSide, i_Kart.transform.up);
                if (l_WantedSide > 0) {
                    l_WantedSide = 1.0f;
                } else if (l_WantedSide < 0) {
                    l_WantedSide = -1.0f;
                }

                KartCamera.Instance.SetCameraState(KartCamera.AnimatorState.Ram, l_WantedSide);
            }
        }
    }

    private void StartSwing() {
        m_FirstPos = m_Log.position;

        // Sound
        m_PieceAudio.Play(AudioID_Global.obj_pendulum_swing, transform);
    }

    private void ContinueSwing() {
        Vector3 l_Direction = m_Log.position - m_FirstPos;
        // Zeroing y keeps the push horizontal. If the log has not moved, normalized gives a zero
        // vector.
        l_Direction.y = 0;
        m_FinalDirection = l_Direction.normalized;
    }
}
