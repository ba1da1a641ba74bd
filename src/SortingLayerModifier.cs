/*
 * Applies the chosen sorting layer and order to this object's Renderer each time it is enabled.
 */
using UnityEngine;

public class SortingLayerModifier : MonoBehaviour
{
    [DRAVATRO.Attribute.SortingLayer]
    public string m_SortingLayer;
    public int m_OrderInLayer = 0;

    private void OnEnable()
    {

        GetComponent<Renderer>().sortingLayerName   = m_SortingLayer;
        GetComponent<Renderer>().sortingOrder       = m_OrderInLayer;
    }
}
