using System.Collections.Generic;
using UnityEngine;
using DRAVATRO.Attribute;

namespace DRAVATRO.Assetbundles
{
	/// <summary>
	/// The asset bundles a scene needs, loaded before it; stored as Resources/AssetbundleForScene/&lt;scene name&gt;.
	/// </summary>
	[CreateAssetMenu(fileName = "AssetbundleForScene", menuName = "Data/Create Assetbundle For Scene")]
	public class AssetbundleForScene : ScriptableObject
	{
		[AssetbundleSelector]
		public string[]		m_Assetbundles;

		public List<string> GetAllAssetbundleNames()
		{
			return new List<string>(m_Assetbundles);
		}
	}
}
