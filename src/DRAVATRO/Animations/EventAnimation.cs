/*
 * Plays legacy Animation clips selected by a numeric ID, and can hide every child renderer when
 * the object awakes. Each AnimationData pairs an Animation component with clip entries, and
 * PlayBySubID walks all of them and plays each clip whose ID matches.
 */
using UnityEngine;
using System.Collections.Generic;

namespace DRAVATRO.Animations
{
    public class EventAnimation : MonoBehaviour
    {
        [System.Serializable]
        public class AnimationData
        {
            public Animation m_Animation;
            public List<SubAnimationData> m_Clips = new List<SubAnimationData>();
        }

        [System.Serializable]
        public class SubAnimationData
        {
            public int m_SubDataID;
            public AnimationClip m_Clip;
            public float m_Speed = 1;

            /// <summary>
            /// Plays the clip by name on the given component and sets that clip state's speed only
            /// if Play reports success; a missing component or clip does nothing.
            /// </summary>
            public void PlayClip(Animation i_Animation)
            {
                if (i_Animation != null && m_Clip != null)
                {
                    if (i_Animation.Play(m_Clip.name))
                        i_Animation[m_Clip.name].speed = m_Speed;
                }
            }
        }

        public bool m_HideChildrenRendererAtStart;

        public List<AnimationData> m_Animations = new List<AnimationData>();

        private void Awake()
        {
            if(m_HideChildrenRendererAtStart)
            {
                Renderer[] lRenders = GetComponentsInChildren<Renderer>();

                foreach(Renderer lRnd in lRenders)
                {
                    lRnd.enabled = false;
                }
            }
        }

        /// <summary>
        /// Every matching entry across all components is played, so one ID can start several clips
        /// at once; an unmatched ID does nothing.
        /// </summary>
        private void PlayBySubID(int i_Index)
        {
            foreach (AnimationData data in m_Animations)
            {
                foreach(SubAnimationData subData in data.m_Clips)
                {
                    if(subData.m_SubDataID == i_Index)
                    {
                        subData.PlayClip(data.m_Animation);
                    }
                }
            }
        }
    }
}
