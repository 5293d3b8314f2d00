using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pools set in the Inspector (tag, prefab, size). Awake makes size copies of each prefab, put
/// away inactive; SpawnFromPool hands them out in turn, so once every copy is out the oldest is
/// reused.
/// </summary>
public class ObjectPooler : MonoBehaviour
{
    [System.Serializable]
    public class Pool
    {
        public string tag;
        public GameObject prefab;
        public int size;
    }

    public static ObjectPooler oP;
    public List<Pool> pools = new List<Pool>();
    private Dictionary<string, Queue<GameObject>> poolDictionary;

    void Awake()
    {
        oP = this;
        poolDictionary = new Dictionary<string, Queue<GameObject>>();
        foreach (Pool pool in pools)
        {
            Queue<GameObject> objectPool = new Queue<GameObject>();
            for (int i = 0; i < pool.size; i++)
            {
                GameObject obj = Instantiate(pool.prefab);
                obj.SetActive(false);
                objectPool.Enqueue(obj);
            }
            poolDictionary[pool.tag] = objectPool;
        }
    }

    /// <summary>
    /// Takes the next copy of the tag's pool (deactivated first if still out), places it free of
    /// the parent its last spawn gave it and re-enables it. An unknown tag gives a warning and
    /// null; a pool with no copy left gives null.
    /// </summary>
    public GameObject SpawnFromPool(string tag, Vector3 position, Quaternion rotation)
    {
        if (!poolDictionary.ContainsKey(tag))
        {
            Debug.LogWarning("Pool with tag " + tag + " doesn't exist.");
            return null;
        }

        // A copy destroyed while out (with a parent that went, or its scene unloading) leaves the
        // pool.
        Queue<GameObject> objectPool = poolDictionary[tag];
        GameObject objectToSpawn = null;
        while (objectToSpawn == null && objectPool.Count > 0)
        {
            objectToSpawn = objectPool.Dequeue();
        }
        if (objectToSpawn == null)
        {
            return null;
        }
        if (objectToSpawn.activeSelf)
        {
            objectToSpawn.SetActive(false);
        }
        objectToSpawn.transform.SetParent(null);
        objectToSpawn.transform.position = position;
        objectToSpawn.transform.rotation = rotation;
        objectToSpawn.SetActive(true);

        objectPool.Enqueue(objectToSpawn);
        return objectToSpawn;
    }
}
