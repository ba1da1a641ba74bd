/*
 * Parameterless inspector marker attribute that carries no data.
 */
using System;
using UnityEngine;

namespace DRAVATRO.Attribute
{
    public class AssetbundleSelectorAttribute : PropertyAttribute
    {
        public AssetbundleSelectorAttribute() { }
    }
}
