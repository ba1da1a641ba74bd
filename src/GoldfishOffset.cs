using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Permet de changer l'offset d'un élément si un element qui contient certains textes dans son nom est le parent de cet élément.
/// Utile pour changer le positionnement d'un element sur plusieurs karts en un coup. Ex: changer l'aquarium de tout les goldfish
/// </summary>
public class GoldfishOffset : MonoBehaviour
{
    public Vector3 m_Offset;
    public List<string> m_KartsApplied;

    private Transform m_PreviousParent;

    /// <summary>
    /// Re-applies the offset only when the parent changes. An object that never gets a parent never
    /// applies it.
    /// </summary>
    private void Update()
    {
        if(m_PreviousParent != this.transform.parent)
        {
            m_PreviousParent = this.transform.parent;
            ReplaceOffset();
        }
    }

    private void ReplaceOffset()
    {
        Transform transf = this.transform.parent;
        bool test = false;

        // Walks every ancestor up to the root and matches names by substring.
        while (transf != null)
        {
            foreach (string kartName in m_KartsApplied)
            {
                if (transf.name.Contains(kartName))
                {
                    test = true;
                }
            }
            transf = transf.parent;
        }

        // With no match, localPosition is left as it was, including any offset applied under an
        // earlier parent.
        if(test)
            this.transform.localPosition = m_Offset;
    }
}
