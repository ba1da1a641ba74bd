using UnityEngine;

namespace DRAVATRO.Assetbundles
{
	/// <summary>
	/// A bundle the AssetbundleManager holds: the bundle once downloaded, and how many loads
	/// still use it (the first load counts one).
	/// </summary>
	public class LoadedAssetbundle
	{
		public AssetBundle	m_AssetBundle;
		public bool			m_IsLoaded;
		public int			m_ReferencedCount	= 1;

		public LoadedAssetbundle(AssetBundle i_AssetBundle)
		{
			m_AssetBundle	= i_AssetBundle;
			m_IsLoaded		= i_AssetBundle != null;
		}
	}
}
