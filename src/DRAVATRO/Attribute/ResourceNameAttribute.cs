using System;
using UnityEngine;

namespace DRAVATRO.Attribute
{
    /// <summary>
    /// Simple resource name
    /// </summary>
    public class ResourceNameAttribute : PropertyAttribute
    {
        //Empty Attribute
        public ResourceNameAttribute() { }
    }
}
