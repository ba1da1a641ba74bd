using UnityEngine;
using DRAVATRO.Attribute;

/// <summary>
/// This class can be used on an animator to set a random animation variation
/// </summary>
public class AnimStateVariation : StateMachineBehaviour
{
    [AnimatorParameter]
    public string m_BlendName;

    [Tooltip("Inclusif value")]
    public int m_MinBlend;

    [Tooltip("Inclusif value")]
    public int m_MaxBlend;

    private void Reset()
    {
    }

    public override void OnStateEnter(Animator i_Animator, AnimatorStateInfo i_StateInfo, int i_LayerIndex)
    {
        //Set a random value on the Animator
        int randomBlend = Random.Range(m_MinBlend, m_MaxBlend + 1);
        i_Animator.SetFloat(m_BlendName, randomBlend);
    }
}
