using UnityEngine;

/// <summary>
/// This class can be used on an animator to set a random speed based on min and max speed and set it back to the former one on exit
/// </summary>
public class AnimStateSpeed : StateMachineBehaviour
{
    /// <summary>
    /// Speed saved on enter and restored on exit.
    /// </summary>
    private float m_PrevSpeed;

    public float m_MinSpeed = 0.95f;
    public float m_MaxSpeed = 1.05f;

    /// <summary>
    /// Float Random.Range includes both ends, so the default gives a speed between 0.95 and 1.05.
    /// </summary>
    public override void OnStateEnter(Animator i_Animator, AnimatorStateInfo i_StateInfo, int i_LayerIndex)
    {
        //Store the previous value of the speed
        m_PrevSpeed = i_Animator.speed;

        //Set the animator speed with a random value
        float randomSpeed = Random.Range(m_MinSpeed, m_MaxSpeed);
        i_Animator.speed = randomSpeed;
    }

    /// <summary>
    /// If the animator's speed is changed during the state, that change is overwritten here.
    /// </summary>
    public override void OnStateExit(Animator i_Animator, AnimatorStateInfo i_StateInfo, int i_LayerIndex)
    {
        //Put it back to its former value
        i_Animator.speed = m_PrevSpeed;
    }
}
