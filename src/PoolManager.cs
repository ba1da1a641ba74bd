using System.Collections.Generic;
using UnityEngine;
using DRAVATRO;

/// <summary>
/// Reusable objects by prefab name. A prefab is loaded from the Resources root by its name on
/// first use, or added as a loaded object. A fetched object is active and gets "PoolOnStart";
/// a pooled one gets "PoolOnDestroy" and waits, inactive, under the pool's parent.
/// </summary>
public class PoolManager : Singleton<PoolManager>
{
	private class Pool
	{
		public GameObject		m_Prefab;
		public Transform		m_Parent;
		public List<GameObject>	m_Free = new List<GameObject>();
		public List<GameObject>	m_Used = new List<GameObject>();
	}

	private Dictionary<string, Pool> m_Pools = new Dictionary<string, Pool>();

	/// <summary>
	/// A waiting object of the pool, else (unless i_OnlyPooled) a new copy of the prefab; null if
	/// there is none.
	/// </summary>
	public GameObject GetObjectForType(string i_Name, bool i_OnlyPooled = false)
	{
		Pool pool = GetPool(i_Name, i_OnlyPooled);
		if (pool == null)
		{
			return null;
		}
		GameObject obj = TakeFree(pool);
		if (obj == null && !i_OnlyPooled)
		{
			obj = Instantiate(pool.m_Prefab);
		}
		return StartObject(pool, obj);
	}

	public GameObject GetObjectForType(string i_Name, Vector3 i_Position, Quaternion i_Rotation, bool i_OnlyPooled)
	{
		Pool pool = GetPool(i_Name, i_OnlyPooled);
		if (pool == null)
		{
			return null;
		}
		GameObject obj = TakeFree(pool);
		if (obj != null)
		{
			obj.transform.position = i_Position;
			obj.transform.rotation = i_Rotation;
		}
		else if (!i_OnlyPooled)
		{
			obj = Instantiate(pool.m_Prefab, i_Position, i_Rotation);
		}
		return StartObject(pool, obj);
	}

	/// <summary>
	/// Sends "PoolOnDestroy", then deactivates the object and keeps it for reuse. An object already
	/// waiting is left as it is; an object of no pool is destroyed.
	/// </summary>
	public void PoolObject(GameObject i_Object)
	{
		foreach (Pool pool in m_Pools.Values)
		{
			if (pool.m_Free.Contains(i_Object))
			{
				return;
			}
			if (pool.m_Used.Remove(i_Object))
			{
				i_Object.SendMessage("PoolOnDestroy", SendMessageOptions.DontRequireReceiver);
				i_Object.SetActive(false);
				i_Object.transform.SetParent(pool.m_Parent);
				pool.m_Free.Add(i_Object);
				return;
			}
		}
		Destroy(i_Object);
	}

	/// <summary>
	/// Makes an already loaded object the prefab of pool i_Name, with i_Amount waiting copies under
	/// i_Parent (this manager if null). An existing pool of that name is kept.
	/// </summary>
	public void AddLoadedPrefabToPool(GameObject i_Prefab, string i_Name, Transform i_Parent, int i_Amount)
	{
		if (m_Pools.ContainsKey(i_Name))
		{
			return;
		}
		Pool pool		= new Pool();
		pool.m_Prefab	= i_Prefab;
		pool.m_Parent	= i_Parent != null ? i_Parent : transform;
		m_Pools.Add(i_Name, pool);
		for (int i = 0; i < i_Amount; i++)
		{
			GameObject obj = Instantiate(i_Prefab, pool.m_Parent);
			obj.SetActive(false);
			pool.m_Free.Add(obj);
		}
	}

	/// <summary>Drops pool i_Name and destroys its copies, if i_Prefab is its prefab.</summary>
	public void RemovePrefabFromPool(string i_Name, GameObject i_Prefab)
	{
		Pool pool;
		if (!m_Pools.TryGetValue(i_Name, out pool) || pool.m_Prefab != i_Prefab)
		{
			return;
		}
		m_Pools.Remove(i_Name);
		foreach (GameObject obj in pool.m_Free)
		{
			Destroy(obj);
		}
		foreach (GameObject obj in pool.m_Used)
		{
			Destroy(obj);
		}
	}

	/// <summary>The object of pool i_Name in use the longest, or null.</summary>
	public GameObject GetUsePoolFirstObject(string i_Name)
	{
		Pool pool;
		if (m_Pools.TryGetValue(i_Name, out pool))
		{
			pool.m_Used.RemoveAll(obj => obj == null);
			if (pool.m_Used.Count > 0)
			{
				return pool.m_Used[0];
			}
		}
		return null;
	}

	/// <summary>The objects of pool i_Name in use, oldest first; null if there is no such pool.</summary>
	public GameObject[] GetUsePoolObject(string i_Name)
	{
		Pool pool;
		if (!m_Pools.TryGetValue(i_Name, out pool))
		{
			return null;
		}
		pool.m_Used.RemoveAll(obj => obj == null);
		return pool.m_Used.ToArray();
	}

	/// <summary>The pool of i_Name; unless i_OnlyPooled, a missing one is made from the prefab Resources holds under that name.</summary>
	private Pool GetPool(string i_Name, bool i_OnlyPooled)
	{
		Pool pool;
		if (!m_Pools.TryGetValue(i_Name, out pool) && !i_OnlyPooled)
		{
			pool			= new Pool();
			pool.m_Prefab	= Resources.Load<GameObject>(i_Name);
			pool.m_Parent	= transform;
			m_Pools.Add(i_Name, pool);
		}
		return pool;
	}

	/// <summary>A waiting object, skipping any destroyed meanwhile, or null.</summary>
	private GameObject TakeFree(Pool i_Pool)
	{
		while (i_Pool.m_Free.Count > 0)
		{
			GameObject obj = i_Pool.m_Free[0];
			i_Pool.m_Free.RemoveAt(0);
			if (obj != null)
			{
				return obj;
			}
		}
		return null;
	}

	private GameObject StartObject(Pool i_Pool, GameObject i_Object)
	{
		if (i_Object != null)
		{
			i_Pool.m_Used.Add(i_Object);
			i_Object.SetActive(true);
			i_Object.SendMessage("PoolOnStart", SendMessageOptions.DontRequireReceiver);
		}
		return i_Object;
	}
}
