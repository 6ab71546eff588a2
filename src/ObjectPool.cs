using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Holds the prefabs by name and the inactive instances kept for reuse.
/// </summary>
public class ObjectPool : MonoBehaviour {

    public static ObjectPool current;

    /// <summary>
    /// Set in the scene: "Box", "Gem", "Trophy", "Penguin" and any other character.
    /// </summary>
    public GameObject[] prefabs;
    public Dictionary<string, GameObject> dictionary_objects;

    // Pooled instances by prefab name; an instance is named after its prefab.
    Dictionary<string, List<GameObject>> pooled_objects;

    void Awake()
    {
        current = this;
        dictionary_objects = new Dictionary<string, GameObject>();
        pooled_objects = new Dictionary<string, List<GameObject>>();
        foreach (GameObject prefab in prefabs)
        {
            dictionary_objects[prefab.name] = prefab;
            pooled_objects[prefab.name] = new List<GameObject>();
        }
    }

    /// <summary>
    /// A pooled instance of the prefab, else a new one, handed back inactive.
    /// </summary>
    public GameObject GetObject(GameObject prefab)
    {
        List<GameObject> list = pooled_objects[prefab.name];
        if (list.Count > 0)
        {
            GameObject pooled = list[list.Count - 1];
            list.RemoveAt(list.Count - 1);
            return pooled;
        }
        GameObject newobject = Instantiate(prefab);
        newobject.name = prefab.name;
        return newobject;
    }

    public void PoolObject(GameObject obj)
    {
        obj.SetActive(false);
        pooled_objects[obj.name].Add(obj);
    }
}
