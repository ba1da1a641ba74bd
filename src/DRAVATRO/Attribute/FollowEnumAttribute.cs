using System;
using UnityEngine;

namespace DRAVATRO.Attribute
{
    /// <summary>
    /// Array drawer: one element for each value of m_EnumType, labelled with its name.
    /// </summary>
    public class FollowEnumAttribute : PropertyAttribute
    {
        public Type m_EnumType;

        public FollowEnumAttribute(Type i_EnumType) { m_EnumType = i_EnumType; }
    }
}
