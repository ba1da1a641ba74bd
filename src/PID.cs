/*
 * Computes a PID controller output from a target, a current value and a time step, keeping the
 * running integral and the last error between calls; Clear resets both.
 */
using UnityEngine;

[System.Serializable]
public class PID
{
    public float m_ProportionalFactor;
    public float m_IntegralFactor;
    public float m_DerivativeFactor;

    float m_Integral;
    float m_LastError;

    public PID(float i_PFactor, float i_FFactor, float i_DFactor)
    {
        m_ProportionalFactor = i_PFactor;
        m_IntegralFactor = i_FFactor;
        m_DerivativeFactor = i_DFactor;
    }

    public void Clear()
    {
        m_Integral = 0;
        m_LastError = 0;
    }

    public float Update(float i_Target, float i_Current, float i_TimeFrame)
    {
        // A zero or negative time step returns 0 and leaves the state untouched, which also avoids
        // dividing by it below.
        if (i_TimeFrame <= 0)
            return 0;

        float error = i_Target - i_Current;
        m_Integral += error * i_TimeFrame;
        // On the first call after Clear the last error is 0, so the derivative is simply error /
        // dt.
        float derivative = (error - m_LastError) / i_TimeFrame;
        m_LastError = error;

        if (float.IsNaN(m_Integral))
            m_Integral = 0;
        if (float.IsNaN(m_LastError))
            m_LastError = 0;

        return error * m_ProportionalFactor + m_Integral * m_IntegralFactor + derivative * m_DerivativeFactor;
    }
}
