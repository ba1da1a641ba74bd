/*
 * Inspector attribute that carries a controller path string, which the constructor requires.
 */
using System;
using UnityEngine;

namespace DRAVATRO.Attribute
{
    public class ControllerParameterAttribute : PropertyAttribute
    {
        public string m_ControllerPath;
        public ControllerParameterAttribute(string i_ControllerPath) { m_ControllerPath = i_ControllerPath; }
    }
}
