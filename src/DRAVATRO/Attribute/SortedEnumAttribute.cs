/*
 * Inspector attribute that carries one flag, m_DisplayFilter, which is false when omitted.
 */
using System;
using UnityEngine;

namespace DRAVATRO.Attribute
{
    /// <summary>
    /// Sorted enum drawer.
    /// </summary>
    public class SortedEnumAttribute : PropertyAttribute
    {
        public bool m_DisplayFilter;
        public SortedEnumAttribute(bool i_DisplayFilter = false) { m_DisplayFilter = i_DisplayFilter; }
    }
}
