/*
 * Inspector attribute that stores the name of the field holding the Animator, or an empty string
 * by default.
 */
using System;
using UnityEngine;

namespace DRAVATRO.Attribute
{
    public class AnimatorParameterAttribute : PropertyAttribute
    {
        public string m_AnimatorObject;
        public AnimatorParameterAttribute() { m_AnimatorObject = string.Empty; }
        public AnimatorParameterAttribute(string i_Animator) { m_AnimatorObject = i_Animator; }
    }
}
