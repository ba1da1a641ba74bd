/*
 * Overloads of Animation playback calls that take a clip and forward its name, doing nothing when
 * either the component or the clip is null.
 */
using UnityEngine;

public static class AnimationExtensions
{
    public static void Play(this Animation i_Animation, AnimationClip i_AnimationClip)
    {
        if (i_Animation != null && i_AnimationClip != null)
        {
            // The clip is looked up by name, so it must be registered in the Animation under its
            // own name.
            i_Animation.Play(i_AnimationClip.name);
        }
    }

    public static void PlayQueued(this Animation i_Animation, AnimationClip i_AnimationClip)
    {
        if (i_Animation != null && i_AnimationClip != null)
        {
            i_Animation.PlayQueued(i_AnimationClip.name);
        }
    }

    public static void CrossFade(this Animation i_Animation, AnimationClip i_AnimationClip, float i_FadeLength)
    {
        if (i_Animation != null && i_AnimationClip != null)
        {
            i_Animation.CrossFade(i_AnimationClip.name, i_FadeLength);
        }
    }
}
