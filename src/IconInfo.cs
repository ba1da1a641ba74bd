/*
 * Turns a GameObject into a static icon under a given parent: Apply reparents it, sets its local
 * transform from the stored offset, rotation and scale, destroys the listed effects, animators and
 * any AnimatorCallback in its hierarchy, then moves it to the UI layer. ClearOfComponent resets a
 * CircuitPieceConstruct if one is present, then destroys every other component on the object
 * except IconInfo and the first entry.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class IconInfo : MonoBehaviour
{
    public Vector3 m_Offset;
    public Vector3 m_Rotation;
    public Vector3 m_Scale;
    public List<GameObject> m_FxToDestroyList;
    public List<Animator> m_AnimatorToDestroyList;

    public void Apply(Transform i_Parent)
    {
        transform.SetParent(i_Parent);
        transform.localPosition = m_Offset;
        transform.localEulerAngles = m_Rotation;
        transform.localScale = m_Scale;

        // DestroyImmediate removes these at once rather than at frame end, so the later steps in
        // this call already see them gone.
        foreach (var s in m_FxToDestroyList)
            DestroyImmediate(s);
        foreach (var a in m_AnimatorToDestroyList)
            DestroyImmediate(a);
        AnimatorCallback[] callbackList = gameObject.GetComponentsInChildren<AnimatorCallback>();
        foreach (var c in callbackList)
            DestroyImmediate(c);

        transform.SetLayerRecursive(LayerMask.NameToLayer("UI"));
    }

    public void ClearOfComponent()
    {
        CircuitPieceConstruct circuitPieceConstruct = GetComponent<CircuitPieceConstruct>();
        if (circuitPieceConstruct != null)
            circuitPieceConstruct.Init();

        Component[] allComponents = gameObject.GetComponents(typeof(Component));
        for (int i = allComponents.Length - 1; i > 0; --i)
        {
            if (allComponents[i].GetType() != typeof(IconInfo))
                DestroyImmediate(allComponents[i]);
        }
    }
}
