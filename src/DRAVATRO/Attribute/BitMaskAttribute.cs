/*
 * Inspector attribute that carries an optional enum Type, which is null when none is given.
 */
using System;
using UnityEngine;

namespace DRAVATRO.Attribute
{
    public class BitMaskAttribute : PropertyAttribute
    {
        public Type m_Enum;
        public BitMaskAttribute(Type i_Enum = null) { m_Enum = i_Enum; }
    }
}
