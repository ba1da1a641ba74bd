/*
 * Starts each animator's state at a random normalized time between m_MinStart and m_MaxStart, but
 * only on its first entry.
 */
using System.Collections.Generic;
using UnityEngine;

public class AnimStateStart : StateMachineBehaviour
{
    public  float        m_MinStart;
    public  float        m_MaxStart = 1.0f;
    private List<string> m_Animators = new List<string>();

    public override void OnStateEnter(Animator i_Animator, AnimatorStateInfo i_StateInfo, int i_LayerIndex)
    {
        // Keyed by GameObject name, so later entries, and animators sharing a name, keep normal
        // playback.
        if(m_Animators.Contains(i_Animator.name) == false)
        {
            m_Animators.Add(i_Animator.name);
            float randomSpeed = Random.Range(m_MinStart, m_MaxStart);
            i_Animator.Play(i_StateInfo.fullPathHash, i_LayerIndex, randomSpeed);
        }
    }
}
