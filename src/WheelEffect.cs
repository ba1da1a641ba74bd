using UnityEngine;

/// <summary>
/// Animates a material by sliding its texture offset and brightening its color with the speed
/// passed to MoveEffect, then restores the offset and color when destroyed.
/// </summary>
public class WheelEffect : MonoBehaviour
{
    /// <summary>
    /// The material is changed directly, so every renderer using it shows the same effect, which is
    /// why Start and OnDestroy reset it.
    /// </summary>
    public Material m_WheelMaterial;


    public Vector2 m_OffsetSpeed;

    public bool m_ChangeColor;


    Vector2 m_CurrentOffset = Vector2.zero;

    void Start()
    {
        m_WheelMaterial.SetTextureOffset("_MainTex", Vector2.zero);
        if (m_ChangeColor)
        {
            m_WheelMaterial.SetColor("_MainColor", Color.black);
        }
    }

    public void MoveEffect(float i_Speed)
    {
        // The offset grows on each call by m_OffsetSpeed times i_Speed, so how far it moves
        // depends on how often MoveEffect is called.
        m_CurrentOffset += m_OffsetSpeed * i_Speed ;
        m_WheelMaterial.SetTextureOffset("_MainTex", m_CurrentOffset);
        if (m_ChangeColor)
        {
            // Color.Lerp clamps i_Speed to 0..1, so 0.5 gives mid gray and any value from 1 up
            // gives white.
            m_WheelMaterial.SetColor("_MainColor", Color.Lerp(Color.black,Color.white,i_Speed));
        }
    }

    //Reset to original values when no longer needed.
    void OnDestroy()
    {
        // Resets the texture offset, and the color too when m_ChangeColor is set.
        m_WheelMaterial.SetTextureOffset("_MainTex", Vector2.zero);
        if (m_ChangeColor)
        {
            m_WheelMaterial.SetColor("_MainColor", Color.white);

        }
    }
}
