using System;
using UnityEngine;

namespace DRAVATRO.Attribute
{
    /// <summary>
    /// Attribute to live view sorting layer on UI Canvas and Renderer component
    /// sortingLayerName is so far exposed as a string so it makes it much more difficult to use
    /// this enables giving the options in inspector view 
    /// </summary>
    public class SortingLayerAttribute : PropertyAttribute
    {
        //Empty Attribute
        public SortingLayerAttribute() { }
    }
}
