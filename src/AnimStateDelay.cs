/*
 * Each time the state is entered, freezes the animator for a random time between m_MinDelay and
 * m_MaxDelay, then restores the speed it had before.
 */
using UnityEngine;
using System.Collections;

public class AnimStateDelay : StateMachineBehaviour
{
    public  float   m_MinDelay = 0.5f;
    public  float   m_MaxDelay = 1.0f;

    public override void OnStateEnter(Animator i_Animator, AnimatorStateInfo i_StateInfo, int i_LayerIndex)
    {
        // Needs a MonoBehaviour on the animator's GameObject to run the coroutine.
        MonoBehaviour lMono = i_Animator.GetComponent<MonoBehaviour>();
        float delay = Random.Range(m_MinDelay, m_MaxDelay);
        lMono.StartCoroutine(Delay(i_Animator, delay));
    }

    private IEnumerator Delay(Animator i_Animator, float i_Delay)
    {
        var prevSpeed = i_Animator.speed;
        i_Animator.speed = 0.0f;
        yield return new WaitForSeconds(i_Delay);
        i_Animator.speed = prevSpeed;
    }
}
