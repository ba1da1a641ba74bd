/*
 * Fires Animator triggers for a list of entries, either on every entry or only on those whose
 * group number matches. Each entry names an in trigger and an out trigger, both tagged with an
 * AnimatorParameter attribute that points at the entry's m_Anim field. Entries with no Animator
 * are skipped. With m_PlayOnEnable set, enabling the object calls PlayIn.
 */
using System.Collections.Generic;
using UnityEngine;
using DRAVATRO.Attribute;

namespace DRAVATRO.Animations
{
    public class PlayAnimator : MonoBehaviour
    {
        [System.Serializable]
        public class AnimInfo
        {
            public Animator m_Anim;
            [AnimatorParameter("m_Anim")]
            public string m_AnimIn;
            [AnimatorParameter("m_Anim")]
            public string m_AnimOut;
            public int m_GroupNumber;
        }

        public List<AnimInfo> m_Anims = new List<AnimInfo>();
        public bool m_PlayOnEnable;

        /// <summary>
        /// Cached in Awake; the position and rotation properties read and write it directly.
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

                // Only sets the trigger parameter; the Animator's controller decides which
                // transition, if any, it causes.
                l_Info.m_Anim.SetTrigger(l_Info.m_AnimIn);
            }
        }

        /// <summary>
        /// Group numbers must match exactly, and an entry's group is 0 unless set.
        /// </summary>
        public void PlayIn_Group(int i_Group)
        {
            foreach (AnimInfo l_Info in m_Anims)
            {
                if (l_Info.m_Anim == null)
                    continue;

                if (l_Info.m_GroupNumber == i_Group)
                {
                    l_Info.m_Anim.SetTrigger(l_Info.m_AnimIn);
                }
            }
        }

        public void PlayOut()
        {
            foreach (AnimInfo l_Info in m_Anims)
            {
                if (l_Info.m_Anim == null)
                    continue;

                l_Info.m_Anim.SetTrigger(l_Info.m_AnimOut);
            }
        }

        public void PlayOut_Group(int i_Group)
        {
            foreach (AnimInfo l_Info in m_Anims)
            {
                if (l_Info.m_Anim == null)
                    continue;

                if (l_Info.m_GroupNumber == i_Group)
                {
                    l_Info.m_Anim.SetTrigger(l_Info.m_AnimOut);
                }
            }
        }
    }
}
