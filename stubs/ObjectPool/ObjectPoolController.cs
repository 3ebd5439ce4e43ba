// Stand-in for ClockStone's ObjectPoolController (global static class): a pool of inactive clones per prefab.
using System.Collections.Generic;
using UnityEngine;

public static class ObjectPoolController
{
    static readonly Dictionary<GameObject, List<GameObject>> free = new Dictionary<GameObject, List<GameObject>>();
    static readonly Dictionary<GameObject, GameObject> prefabOf = new Dictionary<GameObject, GameObject>();

    static List<GameObject> Pool(GameObject prefab)
    {
        if (!free.TryGetValue(prefab, out var list)) free[prefab] = list = new List<GameObject>();
        return list;
    }

    static GameObject Clone(GameObject prefab)
    {
        var obj = Object.Instantiate(prefab);
        prefabOf[obj] = prefab;
        return obj;
    }

    public static void Preload(GameObject prefab)
    {
        var obj = Clone(prefab);
        obj.SetActive(false);
        Pool(prefab).Add(obj);
    }

    public static GameObject Instantiate(GameObject prefab)
    {
        var pool = Pool(prefab);
        pool.RemoveAll(o => o == null);
        if (pool.Count == 0) return Clone(prefab);
        var obj = pool[pool.Count - 1];
        pool.RemoveAt(pool.Count - 1);
        obj.SetActive(true);
        return obj;
    }

    public static void Destroy(GameObject obj)
    {
        if (!prefabOf.TryGetValue(obj, out var prefab)) { Object.Destroy(obj); return; }
        obj.SetActive(false);
        if (!Pool(prefab).Contains(obj)) Pool(prefab).Add(obj);
    }
}
