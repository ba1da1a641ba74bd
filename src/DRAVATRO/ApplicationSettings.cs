using System;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using DRAVATRO.ApplicationSetting;

using UnityEngine;

namespace DRAVATRO
{
    /// <summary>
    /// Lazily loaded, process-wide view of the BundleInfo packed in the "ApplicationSettings"
    /// resource.
    /// </summary>
    public class ApplicationSettings
    {
        public const string m_ApplicationSettingsFilename = "ApplicationSettings";

        private static BundleInfo ms_BundleInfo = null;
        private static bool ms_Initiated = false;

        /// <summary> Restricts deserialization of the settings resource to the BundleInfo type </summary>
        private sealed class BundleInfoBinder : SerializationBinder
        {
            /// <summary>
            /// Only the BundleInfo type name is accepted; any other type in the stream throws, the
            /// load in Init fails, and defaults remain.
            /// </summary>
            public override Type BindToType(string i_AssemblyName, string i_TypeName)
            {
                if (i_TypeName == typeof(BundleInfo).FullName)
                    return typeof(BundleInfo);
                throw new SerializationException("Unexpected type in application settings: " + i_TypeName);
            }
        }

        /// <summary>
        /// Runs its body once. The flag is set even when loading fails, so a missing or unreadable
        /// resource leaves constructor defaults for the rest of the run with no retry.
        /// </summary>
        private static void Init()
        {
            if (ms_Initiated)
                return;
            if (ms_BundleInfo == null)
            {
                ms_BundleInfo = new BundleInfo();
            }
            // Resources.Load takes the name without extension.
            TextAsset l_Asset = (TextAsset)Resources.Load(m_ApplicationSettingsFilename);

            // If we can access data
            if (l_Asset != null && l_Asset.bytes != null && l_Asset.bytes.Length > 0)
            {
                MemoryStream l_Stream = new MemoryStream(l_Asset.bytes);
                BinaryFormatter l_Formatter = new BinaryFormatter();
                l_Formatter.Binder = new BundleInfoBinder();
                try
                {
                    // Any failure, including the binder's rejection or a bad enum name, is
                    // swallowed and leaves the default BundleInfo in place.
                    ms_BundleInfo = (BundleInfo)l_Formatter.Deserialize(l_Stream);
                }
                catch (Exception)
                {
                }
                finally
                {
                    l_Stream.Close();
                }
            }
            else
            {
            }
            Resources.UnloadAsset(l_Asset);
            ms_Initiated = true;
        }

        /// <summary>
        /// Every getter calls Init first, so the first call of any of them pays for the load.
        /// </summary>
        public static string GetBundleName()
        {
            Init();
            return ms_BundleInfo.m_BundleName;
        }

        public static string GetBundleID()
        {
            Init();
            return ms_BundleInfo.m_BundleID;
        }

        public static string GetProjectNumber()
        {
            Init();
            return ms_BundleInfo.m_ProjectNumber;
        }

        /// <summary> Deduce generic platform name, abstracted from platform type </summary>
        public static Platform GetPlatform()
        {
            Init();
            return ms_BundleInfo.m_Platform;
        }

        /// <summary> Names defined by setting in Unity preferences, to access it in project </summary>
        private static string[] ms_GenericPlatformNameList = new string[] {  "Editor",
                                                                            "iOS",
                                                                            "AppleTV",
                                                                            "Android",
                                                                            "Arcade",
                                                                            "WebGL" };

        /// <summary> Deduce generic platform name, abstracted from platform type </summary>
        public static string GetGenericPlatformName()
        {
            Init();
            // Indexes by the enum's numeric value, e.g. Platform_Android (3) reads "Android".
            // Entries must stay aligned with those numbers.
            return ms_GenericPlatformNameList[(int)ms_BundleInfo.m_Platform];
        }

        /// <summary>
        /// Returns the platform type the application was published for
        /// </summary>
        public static PlatformType GetPlatformType()
        {
            // Initializes it
            Init();

            return ms_BundleInfo.m_PlatformType;
        }

        /// <summary> Deduce the ID of the Application in the field. </summary>
        public static string GetMarketID()
        {
            Init();
            return ms_BundleInfo.m_MarketID;
        }

        /// <summary> Returns the version </summary>
        public static string GetVersion()
        {
            Init();
            return ms_BundleInfo.m_Version;
        }
        /// <summary> Returns the build Version </summary>
        public static string GetBuildVersion()
        {
            Init();
            return ms_BundleInfo.m_BuildVersion;
        }
        /// <summary> Returns the SVN version used for committing </summary>
        public static string GetSVNVersion()
        {
            Init();
            return ms_BundleInfo.m_SVNVersion;
        }
        /// <summary> Returns the target frame rate designed for Target platform </summary>
        public static int GetTargetFrameRate()
        {
            Init();
            return ms_BundleInfo.m_TargetFrameRate;
        }
        /// <summary> Returns the custom URL to override usual server's accesses from dynamic config. </summary>
        public static string GetCustomURL()
        {
            Init();
            return ms_BundleInfo.m_CustomURL;
        }
        /// <summary> Returns the main server accessed at Connect </summary>
        public static string GetMainServerURL()
        {
            Init();
            return ms_BundleInfo.m_MainServerURL;
        }
    }
}
