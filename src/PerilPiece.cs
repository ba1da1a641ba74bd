/*
 * Base for hazards. It passes trigger enter and exit events from layer-8 objects that carry a Kart
 * to hooks in the subclass.
 */
using UnityEngine;

// Base class to easily add a kart collided event on any peril pieces
public abstract class PerilPiece : MonoBehaviour {
    private void OnTriggerEnter(Collider i_Col) {
        // Check kart
        if (i_Col.gameObject.layer == 8) {
            Kart l_Kart = i_Col.GetComponent<Kart>();
            if (l_Kart != null) {
                // The reported point is the one on the entering collider's bounds nearest the
                // kart's visual, not the physics contact.
                Vector3 l_CollisionPoint = i_Col.ClosestPointOnBounds(l_Kart.KartVisual.position);
                CollidedWithKart(l_Kart, l_CollisionPoint);
            }
        }
    }

    private void OnTriggerExit(Collider i_Col) {
        // Check kart
        if (i_Col.gameObject.layer == 8) {
            Kart l_Kart = i_Col.GetComponent<Kart>();
            if (l_Kart != null) {
                ExitedWithKart(l_Kart);
            }
        }
    }

    protected abstract void CollidedWithKart(Kart i_Kart, Vector3 i_CollisionPoint);

    /// <summary>
    /// Does nothing by default. PerilPoliceCar overrides it to stop tracking a kart that leaves.
    /// </summary>
    protected virtual void ExitedWithKart(Kart i_Kart) {
    }
}
