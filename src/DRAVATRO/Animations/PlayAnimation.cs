/*
 * Drives a list of legacy Animation components through in and out clips, either on every entry or
 * only on entries whose group number matches. Each entry pairs an Animation with its in, idle and
 * out clips, which FeedClips can fill from the component's own state order. PlayIn also starts a
 * coroutine on this component that switches to the idle clip once the in clip has run its length.
 * With m_PlayOnEnable set, enabling the object calls PlayIn.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

namespace DRAVATRO.Animations
{
    public class PlayAnimation : MonoBehaviour
    {
        [System.Serializable]
        public class AnimInfo
        {
            public Animation m_Anim;
            public AnimationClip m_AnimIn;
            public AnimationClip m_AnimIdle;
            public AnimationClip m_AnimOut;
            public int m_GroupNumber;

            /// <summary>
            /// Fills the clips in the order the Animation enumerates its states. One clip sets only
            /// m_AnimIn, two set in and out, and three or more set in, idle and out, ignoring any
            /// beyond the third. A null Animation leaves the clip fields unchanged.
            /// </summary>
            public void FeedClips(Animation i_Anim)
            {
                m_Anim = i_Anim;
                if (m_Anim != null)
                {
                    List<AnimationClip> clips = new List<AnimationClip>();
                    foreach (AnimationState state in m_Anim)
                    {
                        clips.Add(state.clip);
                    }

                    if (clips.Count >= 1)
                    {
                        m_AnimIn = clips[0];
                        if (clips.Count == 2)
                            m_AnimOut = clips[1];
                        else if (clips.Count >= 3)
                        {
                            m_AnimIdle = clips[1];
                            m_AnimOut = clips[2];
                        }
                    }
                }
            }
        }

        public List<AnimInfo> m_Anims = new List<AnimInfo>();
        public bool m_PlayOnEnable;

        /// <summary>
        /// Cached in Awake, so position and rotation cannot be used before Awake runs.
        /// </summary>
        Transform m_Transform;

        void Awake() { m_Transform = transform; }

        void OnEnable() { if (m_PlayOnEnable) PlayIn(); }

        public Vector3 position { get { return m_Transform.position; } set { m_Transform.position = value; } }
        public Quaternion rotation { get { return m_Transform.rotation; } set { m_Transform.rotation = value; } }

        public void PlayIn()
        {
            foreach (AnimInfo l_Info in m_Anims)
            {
                if (l_Info.m_Anim == null)
                    continue;

                // Plays the state named after the in clip, so that clip must be on this Animation
                // under its own name.
                l_Info.m_Anim.Play(l_Info.m_AnimIn.name);
                if (l_Info.m_AnimIdle != null)
                    StartCoroutine(PlayIdle(l_Info));
            }
        }

        /// <summary>
        /// Plays only the in clip of matching entries; unlike PlayIn, it starts no idle coroutine.
        /// </summary>
        public void PlayIn_Group(int i_Group)
        {
            foreach (AnimInfo l_Info in m_Anims)
            {
                if (l_Info.m_Anim == null)
                    continue;

                if (l_Info.m_GroupNumber == i_Group)
                {
                    l_Info.m_Anim.Play(l_Info.m_AnimIn.name);
                }
            }
        }

        public void PlayOut()
        {
            foreach (AnimInfo l_Info in m_Anims)
            {
                if (l_Info.m_Anim == null)
                    continue;

                if (l_Info.m_Anim != null)
                {
                    l_Info.m_Anim.Play(l_Info.m_AnimOut.name);
                }
            }
        }

        public void PlayOut_Group(int i_Group)
        {
            foreach (AnimInfo l_Info in m_Anims)
            {
                if (l_Info.m_Anim == null)
                    continue;

                if (l_Info.m_GroupNumber == i_Group && l_Info.m_Anim != null)
                {
                    l_Info.m_Anim.Play(l_Info.m_AnimOut.name);
                }
            }
        }

        /// <summary>
        /// Waits the in clip's length in scaled time, then plays the idle clip.
        /// </summary>
        IEnumerator PlayIdle(AnimInfo i_Info)
        {
            yield return new WaitForSeconds(i_Info.m_AnimIn.length);
            i_Info.m_Anim.Play(i_Info.m_AnimIdle);
        }
    }
}
