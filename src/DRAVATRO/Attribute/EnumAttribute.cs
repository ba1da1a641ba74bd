using System;
using UnityEngine;

namespace DRAVATRO.Attribute
{
    /// <summary>
    /// Enum drawer for a string field: the field holds the name of one value of m_EnumType.
    /// </summary>
    public class EnumAttribute : PropertyAttribute
    {
        public Type m_EnumType;
        public bool m_DisplayFilter;
        public object m_DefaultValue;

        /// <summary>
        /// i_DisplayFilter shows a search box; i_DefaultValue (a value of the enum or its name) is
        /// offered for an empty field (none if null).
        /// </summary>
        public EnumAttribute(Type i_EnumType, bool i_DisplayFilter = false, object i_DefaultValue = null)
        {
            m_EnumType = i_EnumType;
            m_DisplayFilter = i_DisplayFilter;
            m_DefaultValue = i_DefaultValue;
        }
    }
}
