/*
 * Turns off a kart's dash zone flag while the kart is inside this trigger and turns it back on
 * when it leaves.
 */
using UnityEngine;

public class StuntSwap : MonoBehaviour {
    void OnTriggerEnter(Collider i_Col) {
        Kart l_Kart = i_Col.GetComponent<Kart>();
        if (l_Kart != null) {
            l_Kart.DashEnableZone = false;
        }
    }

    void OnTriggerExit(Collider i_Col) {
        Kart l_Kart = i_Col.GetComponent<Kart>();
        if (l_Kart != null) {
            l_Kart.DashEnableZone = true;
        }
    }
}
