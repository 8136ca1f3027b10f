/*
 * Keeps one pool of reusable instances for each prefab_id listed in the ObjectPool data schema.
 * Awake builds the pools and may create idle instances ahead of time. GetGameObject pops an idle
 * instance or creates a new one and activates it, and the caller must then call OnUsed with a
 * parent. ReturnGameObject notifies each ObjectPoolEntry on the object, deactivates it, reparents
 * it and pushes it back. _owners maps the instance id of each object created here to its pool,
 * which is how a returned object finds its pool.
 */
using UnityEngine;
using System.Collections.Generic;
using GameDataEditor;

/// <summary>
/// GDEObjectPoolData 로 정의된 프리팹들을 prefab_id 로 꺼내 주고 돌려 받는다.
/// </summary>
public class ObjectPoolManager : MonoBehaviour
{
    /// <summary>
    /// Prefab and Parent stay null until this pool's first Create loads them.
    /// </summary>
    private class Pool
    {
        public GDEObjectPoolData Data;
        public GameObject Prefab;
        public Transform Parent;
        public Stack<GameObject> Idle = new Stack<GameObject>();
    }

    private static ObjectPoolManager _instance;

    private Dictionary<string, Pool> _pools;
    /// <summary>
    /// Only Create fills this map, so objects made elsewhere are destroyed when returned.
    /// </summary>
    private Dictionary<int, Pool> _owners;

    public static ObjectPoolManager Instance
    {
        get
        {
            if (_instance == null)
            {
                // The scene is searched while the instance is unset; the result is null if no
                // manager exists.
                _instance = FindObjectOfType(typeof(ObjectPoolManager)) as ObjectPoolManager;
            }
            return _instance;
        }
    }

    void Awake()
    {
        _pools = new Dictionary<string, Pool>();
        _owners = new Dictionary<int, Pool>();

        List<string> keys;
        if (!GDEDataManager.GetAllDataKeysBySchema("ObjectPool", out keys))
        {
            return;
        }

        for (int i = 0; i < keys.Count; ++i)
        {
            GDEObjectPoolData data = new GDEObjectPoolData(keys[i]);
            // Rows with an empty or already seen prefab_id are skipped, so the first row for an id
            // wins.
            if (string.IsNullOrEmpty(data.prefab_id) || _pools.ContainsKey(data.prefab_id))
            {
                continue;
            }

            Pool pool = new Pool();
            pool.Data = data;
            _pools.Add(data.prefab_id, pool);

            if (data.initial_load)
            {
                // Pre-loading stops at the first failed creation, such as a missing prefab.
                for (int n = 0; n < data.pre_load_count; ++n)
                {
                    GameObject obj = Create(pool);
                    if (obj == null)
                    {
                        break;
                    }
                    obj.SetActive(false);
                    pool.Idle.Push(obj);
                }
            }
        }
    }

    public GameObject GetGameObject(string prefab_id)
    {
        Pool pool;
        if (string.IsNullOrEmpty(prefab_id) || !_pools.TryGetValue(prefab_id, out pool))
        {
            Debug.LogWarningFormat("ObjectPoolManager: unknown prefab id {0}", prefab_id);
            return null;
        }

        GameObject obj = null;
        // Destroyed instances compare equal to null in Unity, so they are popped and dropped here.
        while (obj == null && pool.Idle.Count > 0)
        {
            obj = pool.Idle.Pop();
        }
        if (obj == null)
        {
            obj = Create(pool);
            if (obj == null)
            {
                return null;
            }
        }

        // OnUsed(parent) 는 꺼내 간 쪽이 부른다.
        obj.SetActive(true);
        return obj;
    }

    public void ReturnGameObject(GameObject obj)
    {
        if (obj == null)
        {
            return;
        }

        Pool pool;
        if (!_owners.TryGetValue(obj.GetInstanceID(), out pool))
        {
            Destroy(obj);
            return;
        }

        // Returning an object that is already idle does nothing, so it is never pushed twice.
        if (!obj.activeSelf && pool.Idle.Contains(obj))
        {
            return;
        }

        ObjectPoolEntry[] entries = obj.GetComponents<ObjectPoolEntry>();
        for (int i = 0; i < entries.Length; ++i)
        {
            entries[i].OnReturnToObjectPool();
        }

        obj.SetActive(false);
        // Passing false keeps the object's local transform values instead of its world position.
        obj.transform.SetParent(pool.Parent, false);
        pool.Idle.Push(obj);
    }

    private GameObject Create(Pool pool)
    {
        if (pool.Prefab == null)
        {
            pool.Prefab = Resources.Load<GameObject>(pool.Data.prefab_path);
            if (pool.Prefab == null)
            {
                Debug.LogWarningFormat("ObjectPoolManager: no prefab at {0}", pool.Data.prefab_path);
                return null;
            }

            // The parent comes from a scene path when one is given and found; otherwise it is this
            // manager.
            GameObject parent = string.IsNullOrEmpty(pool.Data.parent_path) ? null : GameObject.Find(pool.Data.parent_path);
            pool.Parent = parent != null ? parent.transform : transform;
        }

        GameObject obj = Instantiate(pool.Prefab, pool.Parent) as GameObject;
        // The instance is named by its prefab_id instead of Unity's clone name.
        obj.name = pool.Data.prefab_id;
        _owners[obj.GetInstanceID()] = pool;
        return obj;
    }
}
