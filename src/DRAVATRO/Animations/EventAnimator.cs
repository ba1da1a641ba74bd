/*
 * Sets Animator parameters from configured entries, each naming a parameter, its type and the
 * value to apply. A root instance applies its m_FirstAnimator entry whenever it is enabled or
 * receives PoolOnStart. Other instances clear that entry in Awake and only act through
 * PlayAnimator by ID. It can also hide all child renderers on Awake.
 */
using UnityEngine;
using System.Collections.Generic;

namespace DRAVATRO.Animations
{
    public class EventAnimator : MonoBehaviour
    {
        [System.Serializable]
        public class AnimatorData
        {
            public int m_DataID;
            public Animator m_Animator;
            public string m_Parameter;
            public AnimatorControllerParameterType m_ParameterType;
            public float m_FloatValue;
            public int m_IntValue;
            public bool m_BoolValue;
        }
        
        public bool m_HideChildrenRendererAtStart;

        public bool m_Root;

        public AnimatorData m_FirstAnimator;

        public List<AnimatorData> m_Animators = new List<AnimatorData>();

        void Awake ()
        {
            if(m_HideChildrenRendererAtStart)
            {
                Renderer[] lRenders = GetComponentsInChildren<Renderer>();

                foreach(Renderer lRnd in lRenders)
                {
                    lRnd.enabled = false;
                }
            }

            // Non-root instances drop their first entry; OnEnable and PoolOnStart test m_Root
            // before touching it, which keeps them from dereferencing the cleared field.
            if(!m_Root)
            {
                m_FirstAnimator = null;
            }
        }
        
        void OnEnable()
        {
            if (m_Root)
            {
                if (m_FirstAnimator.m_Animator != null)
                {
                    PlaySubAnimator(m_FirstAnimator);
                }
            }
        }

        void PoolOnStart()
        {
            if (m_Root)
            {
                if (m_FirstAnimator.m_Animator != null)
                {
                    PlaySubAnimator(m_FirstAnimator);
                }
            }
        }

        /// <summary>
        /// Applies every entry carrying this ID, so duplicates all take effect in list order.
        /// </summary>
        private void PlayAnimator(int i_ID)
        {
            foreach (AnimatorData data in m_Animators)
            {
                if (data.m_DataID == i_ID)
                {
                    PlaySubAnimator(data);
                }
            }
        }

        /// <summary>
        /// A null or empty parameter name skips the entry; the parameter type decides which of the
        /// three value fields is used, and a trigger uses none of them.
        /// </summary>
        private void PlaySubAnimator(AnimatorData i_Data)
        {
            if (!string.IsNullOrEmpty(i_Data.m_Parameter))
            {
                switch (i_Data.m_ParameterType)
                {
                    case AnimatorControllerParameterType.Float:
                        i_Data.m_Animator.SetFloat(i_Data.m_Parameter, i_Data.m_FloatValue);
                        break;
                    case AnimatorControllerParameterType.Int:
                        i_Data.m_Animator.SetInteger(i_Data.m_Parameter, i_Data.m_IntValue);
                        break;
                    case AnimatorControllerParameterType.Bool:
                        i_Data.m_Animator.SetBool(i_Data.m_Parameter, i_Data.m_BoolValue);
                        break;
                    case AnimatorControllerParameterType.Trigger:
                        i_Data.m_Animator.SetTrigger(i_Data.m_Parameter);
                        break;
                }
            }
        }
    }
}
