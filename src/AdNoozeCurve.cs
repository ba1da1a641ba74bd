/*
 * Slides a localized label along x by an animation curve, using unscaled time so it keeps moving
 * while the game is paused. Awake either pins the label at m_PosEnd and disables the component, or
 * parks it at m_PosStart with the motion idle. Clicks, PlayIn and PlayOut set m_Direction, and
 * Update steps the curve time until it reaches the first or last key.
 */
using UnityEngine;
using UnityEngine.UI;

public class AdNoozeCurve : MonoBehaviour
{
    [Header("Loc")]
    public  Text            m_Text;

    [Header("Curve")]
    public  bool            m_StaticText;
    public  RectTransform   m_TextTransform;
    public  AnimationCurve  m_Curve;
    public  float           m_PosStart = 600.0f;
    public  float           m_PosEnd;
    private float           m_CurrentValue;
    private float           m_Start;
    private float           m_End;
    private float           m_Direction = 1.0f;

    void Awake()
    {
        m_Text.text = DRAVATRO.Singleton<DRAVATRO.LocalizationManager>.Instance.GetString(LocID.id_MainMenuWindow_AdNooze);

        if (m_StaticText == true)
        {
            m_TextTransform.anchoredPosition = Vector3.right * m_PosEnd;
            enabled = false;
            return;
        }

        m_Direction = 0.0f;
        m_Start = m_Curve[0].time;
        m_End = m_Curve[m_Curve.length - 1].time;
        m_TextTransform.anchoredPosition = Vector3.right * m_PosStart;
    }

    void Update()
    {
        if(m_CurrentValue >= m_End && m_Direction > 0.0f || m_CurrentValue <= m_Start && m_Direction <= 0.0f)
        {
            return;
        }

        m_CurrentValue += Time.unscaledDeltaTime * m_Direction;
        m_CurrentValue = Mathf.Clamp(m_CurrentValue, m_Start, m_End);
        // A curve value of 1 gives m_PosStart and 0 gives m_PosEnd; with 600 and 0, a curve value
        // of 0.25 places the label at 150.
        m_TextTransform.anchoredPosition = Vector3.right * (m_Curve.Evaluate(m_CurrentValue) * (m_PosStart - m_PosEnd) + m_PosEnd);
    }

    public void OnClick_SwitchDirection()
    {
        if (m_Direction == 0.0f)
        {
            // The first click starts the slide and later clicks reverse it.
            m_Direction = 1.0f;
        }
        else
        {
            m_Direction *= -1.0f;
        }

        DRAVATRO.Singleton<GAManager>.Instance.LogClickEvent("Home Navigation", "Ad Nooze", string.Empty, 0L, false);
    }

    public void PlayIn()
    {
        m_Direction = 1.0f;
    }

    public void PlayOut()
    {
        m_Direction = -1.0f;
    }
}
