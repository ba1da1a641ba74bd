using System;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// A reference to an asset by its Resources path, loaded only when asked for.
/// </summary>
[Serializable]
public class ResourcesAsset
{
	public string m_Path = string.Empty;

	public Object Load()
	{
		return Resources.Load(m_Path);
	}

	public T Load<T>() where T : Object
	{
		return Resources.Load<T>(m_Path);
	}

	/// <summary>A new copy of the prefab at the path.</summary>
	public GameObject Instantiate()
	{
		return Object.Instantiate(Load<GameObject>());
	}

	public T Instantiate<T>() where T : Object
	{
		return Object.Instantiate(Load<T>());
	}

	/// <summary>The last segment of the path.</summary>
	public string GetName()
	{
		return m_Path.Substring(m_Path.LastIndexOf('/') + 1);
	}
}
