/*
 * Runs a toy-crate obstacle. Each kart hit triggers the kart's toy reaction and a bump sound,
 * destroys the nearest remaining layer-10 collider, and places a pooled effect where it stood.
 * Start gathers those colliders once. In world 2 it also tints the child materials to 0.75 grey,
 * skipping objects whose names start with env, and OnDisable sets them to 0.5 when that tint was
 * applied.
 */
using System.Collections.Generic;
using DRAVATRO;
using DRAVATRO.Audio;
using UnityEngine;

public class PerilToy : PerilPiece {
    public string m_HitObstacleFxName;

    private List<Collider> m_ColliderList;
    private bool m_MaterialColorChanged;

    private void Start() {
        Collider[] l_AllColliders = gameObject.GetComponentsInChildren<Collider>();
        m_ColliderList = new List<Collider>();

        foreach (Collider l_Collider in l_AllColliders) {
            // Only layer-10 colliders can be destroyed, and the list is built once, so colliders
            // added later are never picked.
            if (l_Collider.gameObject.layer == 10) {
                m_ColliderList.Add(l_Collider);
            }
        }

        if (ProgressionManager.m_SelectedWorld == 2) {
            AdjustMaterialColor(gameObject, 0.75f);
            m_MaterialColorChanged = true;
        }
    }

    protected override void CollidedWithKart(Kart i_Kart, Vector3 i_CollisionPoint) {
        i_Kart.PerilToy();

        // Sound
        AudioManager.Instance.m_RaceAudioHandler.Play(AudioID_Global.obj_plastic_bump, transform);

        //Destroy crate in front
        DestroyObstacle(i_Kart);
    }

    private void DestroyObstacle(Kart i_Kart) {
        Vector3 l_Dir = i_Kart.transform.position;
        Collider l_Nearest = null;
        // Colliders 1000 units or more away are never chosen. If none is closer, or the list is
        // empty, nothing is destroyed.
        float l_NearestDist = 1000;
        foreach (Collider l_Col in m_ColliderList) {
            float l_Dist = Vector3.Distance(l_Col.transform.position, l_Dir);
            if (l_Dist < l_NearestDist) {
                l_NearestDist = l_Dist;
                l_Nearest = l_Col;
            }
        }
        if (l_Nearest == null) {
            return;
        }
        // Removing the collider before Destroy keeps destroyed entries out of the list for later
        // hits.
        m_ColliderList.Remove(l_Nearest);
        StartFx(l_Nearest.transform.position);
        Destroy(l_Nearest.gameObject);
    }

    private void StartFx(Vector3 i_Pos) {
        GameObject l_Obstacle = PoolManager.Instance.GetObjectForType(m_HitObstacleFxName, false);
        l_Obstacle.transform.SetParent(transform);
        // After parenting, scale and rotation are set locally, so the effect takes this piece's
        // orientation. Position is set in world space to the hit spot.
        l_Obstacle.transform.localScale = Vector3.one;
        l_Obstacle.transform.position = i_Pos;
        l_Obstacle.transform.localEulerAngles = Vector3.zero;
    }

    private void AdjustMaterialColor(GameObject i_Child, float i_Perc) {
        InternalAdjustMaterialColor(i_Child, i_Perc);

        // Adjust childs
        for (int i = 0; i < i_Child.transform.childCount; i ++) {
            AdjustMaterialColor(i_Child.transform.GetChild(i).gameObject, i_Perc);
        }
    }

    private void InternalAdjustMaterialColor(GameObject i_Child, float i_Perc) {
        // Objects whose names start with env are skipped, but the recursion still visits their
        // children.
        if (!i_Child.name.StartsWith("env", System.StringComparison.Ordinal)) {
            MeshRenderer l_Renderer = i_Child.GetComponent<MeshRenderer>();
            if (l_Renderer != null) {
                // Renderer.materials hands back per-renderer copies, so only this instance is
                // tinted. The edited array is assigned back.
                Material[] l_Materials = l_Renderer.materials;
                for (int i = 0; i < l_Materials.Length; i ++) {
                    l_Materials[i].SetColor("_MainColor", new Color(i_Perc, i_Perc, i_Perc));
                }

                l_Renderer.materials = l_Materials;
            }
        }
    }

    void OnDisable() {
        if (m_MaterialColorChanged) {
            AdjustMaterialColor(gameObject, 0.5f);
        }
    }
}
