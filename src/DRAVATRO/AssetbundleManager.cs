using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using DRAVATRO.Assetbundles;
using DRAVATRO.Attribute;

namespace DRAVATRO
{
    public sealed class AssetbundleManager : Singleton<AssetbundleManager>
    {
        [SerializeField] private LoadTime m_LoadTime;
        private AssetBundleManifest m_LocalManifest;
        private AssetBundleManifest m_ServerManifest;
        private string m_LocalPath;
        private string m_Platform;
        private bool m_IsReady;
        private bool m_InitLaunched;
        public bool IsReady { get { return m_IsReady; } }
        [SerializeField] private bool m_UseInEditor;
        [SerializeField] private bool m_ForceAddInScenesSettings;
        [SerializeField, EnumFlags] private ManifestLocation m_ManifestLocation = ManifestLocation.Local;
        [SerializeField] private string m_ServerPath = string.Empty;
        public readonly Dictionary<string, LoadedAssetbundle> m_Bundles = new Dictionary<string, LoadedAssetbundle>();

        public override void Awake()
        {
            m_DontDestroyOnLoad = true;
            base.Awake();
            if (m_LoadTime == LoadTime.Awake)
                Initialize();
        }

        private void Start()
        {
            if (m_LoadTime == LoadTime.Start)
                Initialize();
        }

        public void Initialize(string serverPath = null)
        {
            if (IsReady || m_InitLaunched)
                return;

            m_InitLaunched = true;
            m_LocalPath =  "file:///" + Application.streamingAssetsPath + "/";

            // android
#if UNITY_ANDROID && !UNITY_EDITOR
		    m_LocalPath = "jar:file://" + Application.dataPath + "!/assets/";
#endif
            // Bundles are built per platform, each in its own folder.
#if UNITY_IOS
            m_Platform = "ios";
#elif UNITY_TVOS
            m_Platform = "tvos";
#elif UNITY_STANDALONE_OSX
            m_Platform = "osx";
#elif UNITY_STANDALONE_WIN
            m_Platform = "windows";
#elif UNITY_STANDALONE_LINUX
            m_Platform = "linux";
#elif !UNITY_WEBGL
            m_Platform = "android";
#else
            m_Platform = "webgl";
#endif

            if (!string.IsNullOrEmpty(serverPath))
            {
                m_ServerPath = serverPath;
            }
            else
            {
                var version = ApplicationSettings.GetSVNVersion();
                var bundleName = ApplicationSettings.GetBundleName();
                var serverBundle = "final";
                m_ServerPath = string.Format("https://assetbundles.example/{0}/{1}/{2}/{3}/", bundleName, serverBundle, version, m_Platform);
            }

            m_Platform += "_manifest";
            StartCoroutine(LoadManifest());
        }

        private IEnumerator LoadManifest()
        {
            bool downloadSucess = true;

            if ((m_ManifestLocation & ManifestLocation.Local) == ManifestLocation.Local)
            {
                using (var www = new WWW(m_LocalPath + m_Platform))
                {
                    yield return www;
                    if (!string.IsNullOrEmpty(www.error))
                        downloadSucess = false;
                    else
                    {
                        m_LocalManifest = www.assetBundle.LoadAsset<AssetBundleManifest>("AssetBundleManifest");
                        yield return null;
                        www.assetBundle.Unload(false);
                        downloadSucess = m_LocalManifest != null && downloadSucess;
                    }
                }
            }
            if ((m_ManifestLocation & ManifestLocation.Server) == ManifestLocation.Server)
            {
                using (var www = new WWW(m_ServerPath + m_Platform))
                {
                    yield return www;
                    if (!string.IsNullOrEmpty(www.error))
                        downloadSucess = false;
                    else
                    {
                        m_ServerManifest = www.assetBundle.LoadAsset<AssetBundleManifest>("AssetBundleManifest");
                        yield return null;
                        www.assetBundle.Unload(false);
                        downloadSucess = m_ServerManifest != null && downloadSucess;
                    }
                }
            }

            m_IsReady = downloadSucess;
            m_InitLaunched = false;
        }


        public AssetBundle GetAssetBundle(string bundleName)
        {
            if (m_Bundles.ContainsKey(bundleName) && m_Bundles[bundleName].m_IsLoaded)
                return m_Bundles[bundleName].m_AssetBundle;
            return null;
        }

        private AssetBundleManifest GetManifest(string assetbundle)
        {
            if (m_LocalManifest != null)
            {
                if (m_ServerManifest != null)
                {
                    var localHash = m_LocalManifest.GetAssetBundleHash(assetbundle);
                    if (localHash.isValid)
                    {
                        var serverHash = m_ServerManifest.GetAssetBundleHash(assetbundle);
                        if (serverHash.isValid && serverHash != localHash)
                        {
                            return m_ServerManifest;
                        }
                        return m_LocalManifest;
                    }
                    return m_ServerManifest;
                }
                else
                {
                    return m_LocalManifest;
                }
            }
            return m_ServerManifest;
        }

        public Coroutine UnLoadAssetBundle(string bundleName, bool forceUnload)
        {
            return StartCoroutine(UnLoadAssetBundleCoroutine(bundleName, forceUnload));
        }

        public Coroutine UnLoadAllAssetBundle(bool forceUnload)
        {
            return StartCoroutine(UnLoadAllAssetBundleCoroutine(forceUnload));
        }

        public Coroutine LoadAssetBundle(string bundleName)
        {
            return StartCoroutine(LoadAssetbundleCoroutine(bundleName));
        }

        private IEnumerator LoadAssetbundleCoroutine(string bundleName)
        {
            if (!IsReady)
                yield break;

            var dependencies = new List<string>();
            dependencies.Add(bundleName);
            var count = dependencies.Count;
            for (int i = 0; i < count;)
            {
                var dependency = dependencies[i];
                var manifest = GetManifest(dependency);
                var added = false;
                foreach (var asset in manifest.GetDirectDependencies(dependency))
                {
                    if (!dependencies.Contains(asset))
                    {
                        added = true;
                        dependencies.Insert(i, asset);
                        ++count;
                    }
                }

                if (added)
                    continue;

                ++i;

                if (!m_Bundles.ContainsKey(dependency))
                {
                    m_Bundles.Add(dependency, new LoadedAssetbundle(null));
                    var urlDep = (manifest == m_LocalManifest ? m_LocalPath : m_ServerPath) + dependency;

					using (var www = WWW.LoadFromCacheOrDownload(urlDep, manifest.GetAssetBundleHash(dependency)))
                    {
                        yield return www;

						if (!string.IsNullOrEmpty(www.error))
                        {
                            m_Bundles.Remove(dependency);
                            continue;
                        }
                        m_Bundles[dependency].m_AssetBundle = www.assetBundle;
                        m_Bundles[dependency].m_IsLoaded = true;
                    }
                }
                else
                {
                    ++m_Bundles[dependency].m_ReferencedCount;
                    while (!m_Bundles[dependency].m_IsLoaded)
                        yield return null;
                }
            }
        }

        private IEnumerator UnLoadAssetBundleCoroutine(string bundleName, bool forceUnload)
        {
            if (m_Bundles.ContainsKey(bundleName))
            {
                var dependenciesUnloader = new List<string>();
                dependenciesUnloader.Add(bundleName);
                var count = dependenciesUnloader.Count;
                for (int i = 0; i < count;)
                {
                    var dependency = dependenciesUnloader[i];
                    var manifest = GetManifest(dependency);
                    var added = false;
                    foreach (var asset in manifest.GetDirectDependencies(dependency))
                    {
                        if (!dependenciesUnloader.Contains(asset))
                        {
                            added = true;
                            dependenciesUnloader.Insert(i, asset);
                            ++count;
                        }
                    }

                    if (added)
                        continue;

                    ++i;

                    if (m_Bundles.ContainsKey(dependency))
                    {
                        if (--m_Bundles[dependency].m_ReferencedCount == 0)
                        {
                            while (!m_Bundles[dependency].m_IsLoaded)
                                yield return null;
                            m_Bundles[dependency].m_AssetBundle.Unload(forceUnload);
                            m_Bundles.Remove(dependency);
                        }
                    }
                }
            }
        }

        private IEnumerator UnLoadAllAssetBundleCoroutine(bool forceUnload)
        {
            foreach (var entry in m_Bundles.ToList())
            {
                while (!m_Bundles[entry.Key].m_IsLoaded)
                    yield return null;
                entry.Value.m_AssetBundle.Unload(forceUnload);
            }
            m_Bundles.Clear();
        }

        public Dictionary<string, LoadedAssetbundle> GetDebugAssetbundles()
        {
            return m_Bundles;
        }
    }
}
