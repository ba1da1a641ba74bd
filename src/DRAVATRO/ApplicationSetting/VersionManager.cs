using UnityEngine;

namespace DRAVATRO.ApplicationSetting
{
    /// <summary>
    /// Platform_Last marks the end of the list; new platforms go before it.
    /// </summary>
    public enum Platform
    {
        Platform_Editor,            // Desktop Editor
        Platform_iOS,               // iOS Version
        Platform_AppleTV,           // Apple Version
        Platform_Android,           // Android ( Amazon ; Google ; Samsung )
        Platform_Arcade,
        Platform_WebGL,             // WebGL / HTML5
        Platform_Last
    };

    /// <summary>
    /// Type_Last marks the end; Type_None is used for non-Android builds.
    /// </summary>
    public enum PlatformType
    {
        Type_None,
        Type_Android_Google,
        Type_Android_Amazon,
        Type_Android_Samsung,
        Type_Last
    }
}
