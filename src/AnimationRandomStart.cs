/*
 * On Awake, gives the Animation's default clip a random speed in [m_MinSpeed, m_MaxSpeed] and, if
 * m_RandomFrameStart is set, a random start time within the clip, so copies fall out of step.
 */
using UnityEngine;

public class AnimationRandomStart : MonoBehaviour
{
    public  float m_MinSpeed = 1.0f;
    public  float m_MaxSpeed = 1.0f;
    public  bool  m_RandomFrameStart = true;

    private void Awake()
    {
        float timeStart = Random.Range(0.0f, GetComponent<Animation>().clip.length);
        float random = Random.Range(m_MinSpeed, m_MaxSpeed);
        GetComponent<Animation>()[GetComponent<Animation>().clip.name].speed = random;
        if (m_RandomFrameStart)
        {
            GetComponent<Animation>()[GetComponent<Animation>().clip.name].time = timeStart;
        }
    }
}
