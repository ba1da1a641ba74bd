using System;
using UnityEngine;

namespace DRAVATRO.Attribute
{
    /// <summary>
    /// Tag attribut.
    /// Easy access to Tag layer.
    /// </summary>
    public class TagAttribute : PropertyAttribute
    {
        //Empty Attribute
        public TagAttribute() { }
    }
}
