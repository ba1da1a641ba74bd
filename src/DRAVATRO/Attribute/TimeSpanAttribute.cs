using System;
using UnityEngine;

namespace DRAVATRO.Attribute
{
    /// <summary> Gives an utility to choosse time format in editor. Saves tipying error or mistake on format </summary>
    public class TimeSpanAttribute : PropertyAttribute
    {
        [Flags]
        public enum Value
        {
            Milliseconds = 1 << 0,
            Seconds = 1 << 1,
            Minutes = 1 << 2,
            Hours = 1 << 3,
            Days = 1 << 4,
            /// <summary>
            /// All is every unit ORed together: 1+2+4+8+16 = 31. Adding a unit means updating it.
            /// </summary>
            All = 31
        }

        public Value m_Value;

        public TimeSpanAttribute(Value i_Value = Value.All) { m_Value = i_Value; }
    }
}
