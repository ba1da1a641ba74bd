// Stand-in for Unity's AssetBundle, AssetBundleManifest and Hash128 (UnityEngine): a bundle is a small JSON file whose assets load through Resources.
using System;
using System.Collections.Generic;
using System.Text.Json;

namespace UnityEngine
{
	/// <summary>A bundle file here is JSON: {"assets":{"name":"Resources/path",...}} maps asset names to Resources paths (an unlisted
	/// name is loaded as a Resources path itself); a manifest bundle adds {"bundles":{"bundle":{"hash":"hex","dependencies":["other"]}}}
	/// and gives it as the asset "AssetBundleManifest".</summary>
	public class AssetBundle : Object
	{
		readonly Dictionary<string, string> m_Assets = new Dictionary<string, string>();
		AssetBundleManifest m_Manifest;

		/// <summary>Reads a bundle file; null when it is not one.</summary>
		internal static AssetBundle FromBytes(byte[] i_Data)
		{
			try
			{
				using JsonDocument doc = JsonDocument.Parse(i_Data);
				AssetBundle bundle = new AssetBundle();
				if (doc.RootElement.TryGetProperty("assets", out JsonElement assets))
					foreach (JsonProperty asset in assets.EnumerateObject())
						bundle.m_Assets[asset.Name] = asset.Value.GetString();
				if (doc.RootElement.TryGetProperty("bundles", out JsonElement bundles))
				{
					bundle.m_Manifest = new AssetBundleManifest();
					foreach (JsonProperty entry in bundles.EnumerateObject())
					{
						List<string> dependencies = new List<string>();
						if (entry.Value.TryGetProperty("dependencies", out JsonElement list))
							foreach (JsonElement name in list.EnumerateArray())
								dependencies.Add(name.GetString());
						string hash = entry.Value.TryGetProperty("hash", out JsonElement h) ? h.GetString() : "";
						bundle.m_Manifest.m_Bundles[entry.Name] = (Hash128.Parse(hash), dependencies.ToArray());
					}
				}
				return bundle;
			}
			catch (Exception e) when (e is JsonException || e is InvalidOperationException || e is FormatException)
			{
				return null;
			}
		}

		public T LoadAsset<T>(string i_Name) where T : Object
		{
			if (typeof(T) == typeof(AssetBundleManifest))
				return m_Manifest as T;
			return Resources.Load<T>(m_Assets.TryGetValue(i_Name, out string path) ? path : i_Name);
		}

		public void Unload(bool i_UnloadAllLoadedObjects)
		{
			m_Assets.Clear();
			m_Manifest = null;
		}
	}

	/// <summary>The bundles of a build with their hashes and dependencies.</summary>
	public class AssetBundleManifest : Object
	{
		internal readonly Dictionary<string, (Hash128 m_Hash, string[] m_Dependencies)> m_Bundles = new Dictionary<string, (Hash128, string[])>();

		public Hash128 GetAssetBundleHash(string i_Bundle) => m_Bundles.TryGetValue(i_Bundle, out var entry) ? entry.m_Hash : default;

		public string[] GetDirectDependencies(string i_Bundle) => m_Bundles.TryGetValue(i_Bundle, out var entry) ? entry.m_Dependencies : Array.Empty<string>();
	}

	/// <summary>A 128-bit hash; all zero is invalid.</summary>
	public struct Hash128 : IEquatable<Hash128>
	{
		ulong m_High, m_Low;

		public bool isValid => m_High != 0 || m_Low != 0;

		/// <summary>Reads up to 32 hex digits (missing digits are zero).</summary>
		public static Hash128 Parse(string i_Hex)
		{
			string hex = (i_Hex ?? "").PadRight(32, '0');
			return new Hash128 { m_High = Convert.ToUInt64(hex.Substring(0, 16), 16), m_Low = Convert.ToUInt64(hex.Substring(16, 16), 16) };
		}

		public bool Equals(Hash128 i_Other) => m_High == i_Other.m_High && m_Low == i_Other.m_Low;
		public override bool Equals(object i_Other) => i_Other is Hash128 other && Equals(other);
		public override int GetHashCode() => HashCode.Combine(m_High, m_Low);
		public override string ToString() => m_High.ToString("x16") + m_Low.ToString("x16");
		public static bool operator ==(Hash128 i_A, Hash128 i_B) => i_A.Equals(i_B);
		public static bool operator !=(Hash128 i_A, Hash128 i_B) => !i_A.Equals(i_B);
	}
}
