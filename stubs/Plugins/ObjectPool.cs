// Stand-in for the ObjectPool plugin (static class ObjectPoolExtensions): pools for real. Spawn
// reuses a recycled instance with its old field values, or clones the prefab; Recycle deactivates.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class ObjectPoolExtensions
{
	static readonly Dictionary<GameObject, List<GameObject>> pooled = new Dictionary<GameObject, List<GameObject>>();
	static readonly Dictionary<GameObject, GameObject> spawned = new Dictionary<GameObject, GameObject>();

	/// <summary>
	/// The size argument is ignored, so the pool starts empty and grows only through Recycle. The
	/// plugin instead instantiates that many inactive copies up front.
	/// </summary>
	public static void CreatePool(this GameObject prefab, int size)
	{
		if (prefab == null || pooled.ContainsKey(prefab)) return;
		pooled[prefab] = new List<GameObject>();
	}

	public static GameObject Spawn(this GameObject prefab) { return Spawn(prefab, Vector3.zero, Quaternion.identity); }

	public static GameObject Spawn(this GameObject prefab, Vector3 position, Quaternion rotation)
	{
		CreatePool(prefab, 0);
		var list = pooled[prefab];
		list.RemoveAll(g => g == null);
		GameObject obj = list.FirstOrDefault();
		if (obj != null)
		{
			list.Remove(obj);
			obj.transform.SetParent(null);
			obj.transform.position = position;
			obj.transform.rotation = rotation;
			obj.SetActive(true);
		}
		else
		{
			obj = (GameObject)Object.Instantiate(prefab, position, rotation);
			obj.SetActive(true);
		}
		spawned[obj] = prefab;
		return obj;
	}

	public static void Recycle(this GameObject obj)
	{
		GameObject prefab;
		if (obj != null && spawned.TryGetValue(obj, out prefab))
		{
			spawned.Remove(obj);
			obj.SetActive(false);
			if (!pooled[prefab].Contains(obj)) pooled[prefab].Add(obj);
		}
		else if (obj != null) Object.Destroy(obj);
	}

	public static void Recycle<T>(this T obj) where T : Component { Recycle(obj.gameObject); }

	public static void DestroyAll(this GameObject prefab)
	{
		List<GameObject> list;
		if (pooled.TryGetValue(prefab, out list)) { foreach (var g in list) if (g != null) Object.Destroy(g); list.Clear(); }
		foreach (var s in spawned.Where(s => s.Value == prefab).Select(s => s.Key).ToList()) { spawned.Remove(s); if (s != null) Object.Destroy(s); }
	}
}
