/*
 * Asset bundle manifest locations, which combine as flags, and the possible load moments.
 */
using System;

namespace DRAVATRO.Assetbundles
{
    [Flags]
    internal enum ManifestLocation
    {
        Local = 0x0001,
        Server = 0x0002
    }
    internal enum LoadTime
    {
        Awake,
        Start,
        LetMeInitialize
    }
}
