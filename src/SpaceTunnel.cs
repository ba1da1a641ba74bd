/*
 * Sends karts through a space tunnel between two end points. On the first kart entry, the end
 * nearer that kart becomes the entrance and the farther end the exit, and these stay fixed for
 * later karts. Each trigger entry toggles the kart's state: a kart not yet in the tunnel gets the
 * camera curve, the tunnel length and the exit point, and a kart already inside is told it has
 * left.
 */
using DRAVATRO.Audio;
using UnityEngine;

public class SpaceTunnel : MonoBehaviour {
    [SerializeField]
    private AnimationCurve m_CamSpaceAnim;

    public Transform m_TunnelExtremity1;
    public Transform m_TunnelExtremity2;

    private float m_TunnelDistance;
    private Vector3 m_TunnelEntrance;
    private Vector3 m_TunnelExit;

    void Start() {
        m_TunnelDistance = Vector3.Distance(m_TunnelExtremity1.position, m_TunnelExtremity2.position);
    }

    private void FindTunnelEntrance(Vector3 i_KartPosition) {
        float l_DistanceToExtremity1 = Vector3.Distance(m_TunnelExtremity1.position, i_KartPosition);
        float l_DistanceToExtremity2 = Vector3.Distance(m_TunnelExtremity2.position, i_KartPosition);

        // On a tie, extremity 1 becomes the entrance.
        if(l_DistanceToExtremity1 > l_DistanceToExtremity2) {
            m_TunnelExit = m_TunnelExtremity1.position;
            m_TunnelEntrance = m_TunnelExtremity2.position;
        } else {
            m_TunnelExit = m_TunnelExtremity2.position;
            m_TunnelEntrance = m_TunnelExtremity1.position;
        }
    }

    void OnTriggerEnter(Collider i_Col) {
        Kart l_Kart = i_Col.GetComponent<Kart>();
        if(l_Kart != null) {
            // Both points start at Vector3.zero, so equal values mean the ends are not chosen yet.
            if(m_TunnelEntrance == m_TunnelExit) {
                FindTunnelEntrance(l_Kart.transform.position);
            }

            if(!l_Kart.m_IsInSpaceTunnel) {
                l_Kart.OnEnterTunnel(m_CamSpaceAnim, m_TunnelDistance, m_TunnelExit);
                if(l_Kart.IsPlayer) {
                    AudioManager.Instance.m_RaceAudioHandler.Play(AudioID_Global.obj_space_tunnel, transform);
                }
            } else {
                l_Kart.OnExitTunnel();
            }
        }
    }
}
