using System;
using UnityEngine;

namespace DRAVATRO.Attribute
{
    /// <summary>
    /// Marker only; it holds no data.
    /// </summary>
    public class EnumFlagsAttribute : PropertyAttribute
    {
        // Empty Attribute to mark Enum as flags
        public EnumFlagsAttribute() { }
    }
}
