/*
 * Wipes out any kart that enters this trigger, unless the kart is already wiping out.
 */
using UnityEngine;

// Pushes the Kart once
public class StuntDeadEnd : MonoBehaviour {
    void OnTriggerEnter(Collider i_Col) {
        PushKart(i_Col);
    }

    private void PushKart(Collider i_Col) {
        // Check kart
        Kart l_Kart = i_Col.GetComponent<Kart>();
        if (l_Kart != null && !l_Kart.IsInWipeOut()) {
            // Find the direction the Kart should be pushed towards
            Vector3 l_Direction;
            // A dashing kart is pushed sideways toward its dash side. Any other kart is pushed
            // forward, scaled by its speed ratio, so a stopped kart gets a zero direction.
            if (l_Kart.InDash()) {
                if (l_Kart.DashDirectionRight) {
                    l_Direction = l_Kart.transform.right;
                } else {
                    l_Direction = -l_Kart.transform.right;
                }
            } else {
                l_Direction = l_Kart.transform.forward * l_Kart.GetSpeedRatio();
            }
            l_Kart.PushWipeOut(l_Direction, 30);
        }
    }
}
