using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Gives out inactive copies of the pooled prefabs by name, making more as needed.
/// </summary>
public class ObjectPooling : MonoBehaviour
{
    public static ObjectPooling instance;

    [SerializeField] GameObject[] pooledPrefabs;

    readonly Dictionary<string, List<GameObject>> pool = new Dictionary<string, List<GameObject>>();

    private void Awake()
    {
        instance = this;
    }

    public GameObject GetPooledObject(string objectName)
    {
        List<GameObject> copies;
        if (!pool.TryGetValue(objectName, out copies))
        {
            copies = pool[objectName] = new List<GameObject>();
        }
        copies.RemoveAll(o => o == null);
        GameObject free = copies.Find(o => !o.activeSelf);
        if (free != null)
        {
            return free;
        }
        // The prefab is copied while inactive, so the copy does not wake before it is used.
        GameObject prefab = System.Array.Find(pooledPrefabs, p => p.name == objectName);
        bool prefabActive = prefab.activeSelf;
        prefab.SetActive(false);
        GameObject copy = Instantiate(prefab);
        prefab.SetActive(prefabActive);
        copy.name = objectName;
        copy.transform.SetParent(transform);
        copies.Add(copy);
        return copy;
    }
}
