/*
 * Makes any kart entering the soap trigger play the roll-over sound and take a soap collision.
 */
using DRAVATRO.Audio;
using UnityEngine;

public class PerilSoap : PerilPiece {
    protected override void CollidedWithKart(Kart i_Vehicle, Vector3 i_CollisionPoint) {
        AudioManager.Instance.m_RaceAudioHandler.Play(AudioID_Global.obj_soap_rolledon, transform);
        i_Vehicle.SoapCollision(false);
    }
}
