using DRAVATRO.MiniJSON;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

using UnityEngine;

namespace DRAVATRO.ApplicationSetting
{
    /// <summary> Application platform enumeration for disambiguation in switch below... </summary>
    public enum Platform
    {
        /// <summary>
        /// Numeric values double as indices into ApplicationSettings.ms_GenericPlatformNameList, so
        /// index 2 stays free. Platform_Last is 6.
        /// </summary>
        Platform_Editor = 0,
        Platform_iOS = 1,
        Platform_Android = 3,
        Platform_Arcade = 4,
        Platform_WebGL = 5,

        Platform_Last
    }

    /// <summary>
    /// Project platform type.
    /// NEVER change publication strings, they are used to sort out the bundles that will be published
    /// </summary>
    public enum PlatformType
    {
        #region Defined in code
        /// <summary>
        /// Serialized by name in both binary and JSON forms, so renaming a member breaks stored
        /// data while changing a value does not.
        /// </summary>
        Type_Net = 11,
        Type_Market = 12, // Both Apple & Google
        Type_Android_Amazon = 13,
        #endregion // Defined in code

        #region Defined in config file
        Type_Alpha = -32768, // Lowest value, so it is first alphabetically <o/ Do not change value, config references it !
        Type_Apple = -17,
        Type_Google = -6,
        Type_Canary = 7,
        Type_Beta = 19,
        Type_Prod = 32767, // Lastest possible value (short), so it is... well last <o/ Do not change value, config references it !
        #endregion // Defined in config file

        /// <summary>
        /// Follows Type_Prod, so it takes 32768.
        /// </summary>
        Type_Last
    }

    /// <summary> 
    /// The BundleInfo global application data holder.
    /// Should be straight readable, no need to compress, as it is already!
    /// </summary>
    [System.Serializable]
    public class BundleInfo : ISerializable
    {
        /// <summary> Name of the bundle of the project at this SVN commit, as seen in the store. </summary>
        public string m_BundleName;
        /// <summary> ID of the bundle of the project at this SVN commit. </summary>
        public string m_BundleID;
        /// <summary> ID composed of the platform side accound number, and the bundle ID. </summary>
        public string m_ProjectNumber;
        /// <summary> Platform. </summary>
        public Platform m_Platform;
        /// <summary> Type of platform: Personal, Market, Beta, Prod... </summary>
        public PlatformType m_PlatformType;
        /// <summary> The store's ID for this application. </summary>
        public string m_MarketID;
        /// <summary> The current client version. </summary>
        public string m_Version;
        /// <summary> The current build version. </summary>
        public string m_BuildVersion;
        /// <summary> The current SVN truck version. </summary>
        public string m_SVNVersion;
        /// <summary> Target frame rate defined per platform. </summary>
        public int m_TargetFrameRate;
        /// <summary> The main server to connect to when non overriden android side. </summary>
        public string m_CustomURL;
        /// <summary> The main server to connect to. </summary>
        public string m_MainServerURL;

        /// <summary> Constructor, default values to be able to edit it </summary>
        public BundleInfo()
        {
            m_BundleName = string.Empty;
            m_BundleID = string.Empty;
            m_ProjectNumber = string.Empty;
            m_Version = string.Empty;
            m_BuildVersion = string.Empty;
            m_SVNVersion = string.Empty;
            m_MainServerURL = string.Empty;
            // The _Last members mark "not set yet" until data is read.
            m_Platform = Platform.Platform_Last;
            m_PlatformType = PlatformType.Type_Last;
            m_TargetFrameRate = 60;
            m_CustomURL = string.Empty;
        }

        #region Binary Serialization

        /// <summary> Constructor borrowed to Serialization! </summary>
        public BundleInfo(SerializationInfo ao_Info, StreamingContext ao_Context)
        {
            if (null == ao_Info)
                throw new ArgumentNullException("ao_Info");

            m_BundleName = ao_Info.GetString("BundleName");
            m_BundleID = ao_Info.GetString("BundleID");
            m_ProjectNumber = ao_Info.GetString("ProjectNumber");
            m_Platform = (Platform)Enum.Parse(typeof(Platform), ao_Info.GetString("Platform"));
            m_PlatformType = (PlatformType)Enum.Parse(typeof(PlatformType), ao_Info.GetString("PlatformType"));
            m_MarketID = ao_Info.GetString("MarketID");
            m_Version = ao_Info.GetString("Version");
            m_BuildVersion = ao_Info.GetString("BuildVersion");
            m_SVNVersion = ao_Info.GetString("SVNVersion");
            m_MainServerURL = ao_Info.GetString("MainServerURL");
            m_TargetFrameRate = ao_Info.GetInt32("TargetFrameRate");
            m_CustomURL = ao_Info.GetString("CustomURL");
        }

        /// <summary> Interface method to fill in the serialization object passed in parameters </summary>
        void ISerializable.GetObjectData(SerializationInfo ao_Info, StreamingContext ao_Context)
        {
            if (null == ao_Info)
                throw new ArgumentNullException("ao_Info");

            ao_Info.AddValue("BundleName", m_BundleName);
            ao_Info.AddValue("BundleID", m_BundleID);
            ao_Info.AddValue("ProjectNumber", m_ProjectNumber);
            // Enums go out as strings, so the stream holds only strings, an int and the BundleInfo
            // type itself.
            ao_Info.AddValue("Platform", m_Platform.ToString());
            ao_Info.AddValue("PlatformType", m_PlatformType.ToString());
            ao_Info.AddValue("MarketID", m_MarketID);
            ao_Info.AddValue("Version", m_Version);
            ao_Info.AddValue("BuildVersion", m_BuildVersion);
            ao_Info.AddValue("SVNVersion", m_SVNVersion);
            ao_Info.AddValue("MainServerURL", m_MainServerURL);
            ao_Info.AddValue("TargetFrameRate", m_TargetFrameRate);
            ao_Info.AddValue("CustomURL", m_CustomURL);
        }
        #endregion // Binary Serialization

        #region JSON Serialization

        /// <summary>  Set members according to Resources parsing </summary>
        public void ReadData(TextAsset ao_SrcData)
        {
            // The source text must be a JSON object; anything else gives null and every member is
            // left as it was.
            Dictionary<string, object> l_DataDictionary = Json.Deserialize(ao_SrcData.text) as Dictionary<string, object>;
            // If JSON parsed dictionary correctly
            if (null != l_DataDictionary)
            {
                // Fields are assigned in order. A missing key or bad enum name throws at that key,
                // so earlier fields keep new values and later ones keep old ones, with no error
                // raised.
                try
                {
                    m_BundleName = l_DataDictionary["BundleName"] as string;
                    m_BundleID = l_DataDictionary["BundleID"] as string;
                    m_ProjectNumber = l_DataDictionary["ProjectNumber"] as string;
                    // A non-string value becomes null through "as", and Enum.Parse then throws,
                    // ending the read here.
                    m_Platform = (Platform)Enum.Parse(typeof(Platform), l_DataDictionary["Platform"] as string);
                    m_PlatformType = (PlatformType)Enum.Parse(typeof(PlatformType), l_DataDictionary["PlatformType"] as string);
                    m_MarketID = l_DataDictionary["MarketID"] as string;
                    m_Version = l_DataDictionary["Version"] as string;
                    m_BuildVersion = l_DataDictionary["BuildVersion"] as string;
                    m_SVNVersion = l_DataDictionary["SVNVersion"] as string;
                    m_MainServerURL = l_DataDictionary["MainServerURL"] as string;
                    // MiniJSON yields whole numbers as long, so unbox to long before narrowing; a
                    // non-integer value fails the cast.
                    m_TargetFrameRate = (int)((long)l_DataDictionary["TargetFrameRate"]);
                    m_CustomURL = l_DataDictionary["CustomURL"] as string;
                }
                catch (Exception)
                {
                }
            }
            else
            {
            }
        }

        /// <summary> Saving data in Json text format </summary>
        public string SaveData()
        {
            Dictionary<string, object> l_DataDictionary = new Dictionary<string, object>();
            l_DataDictionary.Add("BundleName", m_BundleName);
            l_DataDictionary.Add("BundleID", m_BundleID);
            l_DataDictionary.Add("ProjectNumber", m_ProjectNumber);
            l_DataDictionary.Add("Platform", m_Platform.ToString());
            l_DataDictionary.Add("PlatformType", m_PlatformType.ToString());
            l_DataDictionary.Add("MarketID", m_MarketID);
            l_DataDictionary.Add("Version", m_Version);
            l_DataDictionary.Add("BuildVersion", m_BuildVersion);
            l_DataDictionary.Add("SVNVersion", m_SVNVersion);
            l_DataDictionary.Add("MainServerURL", m_MainServerURL);
            // Written as long to mirror the long unboxing in ReadData.
            l_DataDictionary.Add("TargetFrameRate", (long)m_TargetFrameRate);
            l_DataDictionary.Add("CustomURL", m_CustomURL);

            return Json.Serialize(l_DataDictionary);
        }
        #endregion // JSON Serialization
    }
}
