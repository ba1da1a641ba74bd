/*
 * Holds skid colours for several stages and tints every assigned trail with one colour; UpdateSkid
 * sets both the start and end colour of each trail, so the trails show no gradient.
 */
using UnityEngine;


public class SkidFxValue : MonoBehaviour
{
    public float m_Intensity;

    [Header("TrailRenderer")]
    public Color m_TrailRendererStage1;
    public Color m_TrailRendererStage2;
    public Color m_TrailRendererStage3;
    public Color m_TrailRendererStage4;
    public TrailRenderer[] m_TrailRendererVer;

    public void UpdateSkid(Color i_SkidColor)
    {
        for (int skidVerticalIndex = 0; skidVerticalIndex < m_TrailRendererVer.Length; ++skidVerticalIndex)
        {
            m_TrailRendererVer[skidVerticalIndex].startColor = m_TrailRendererVer[skidVerticalIndex].endColor = i_SkidColor;
        }
    }
}
