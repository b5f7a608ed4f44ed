/*
 * Spawn and despawn share pools through activeSelf. SpwanObject reuses the first inactive object
 * made from the same prefab, otherwise instantiates a new one and records it. DespwanObject only
 * deactivates an object, making it available again.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the objects made from each prefab and hands an inactive one out again before making more.
/// </summary>
[Singleton(CreateInstance = true)]
public class ObjectPoolManager : SingletonBehaviour<ObjectPoolManager>
{
    /// <summary>
    /// Keyed by the prefab object itself, so different prefabs never share copies.
    /// </summary>
    private Dictionary<GameObject, List<GameObject>> pools = new Dictionary<GameObject, List<GameObject>>();

    public T SpwanObject<T>(T prefab, Transform parent, Vector3 position) where T : Component
    {
        return SpwanObject(prefab.gameObject, parent, position).GetComponent<T>();
    }

    public GameObject SpwanObject(GameObject prefab, Transform parent, Vector3 position)
    {
        List<GameObject> pool;
        if (!this.pools.TryGetValue(prefab, out pool))
        {
            pool = new List<GameObject>();
            this.pools.Add(prefab, pool);
        }

        // Destroyed entries compare equal to null and are passed over, though they stay in the
        // list.
        var obj = pool.Find(e => e != null && !e.activeSelf);
        if (obj == null)
        {
            obj = Instantiate(prefab);
            pool.Add(obj);
        }

        // The object is reparented first, then placed at position in world space.
        obj.transform.SetParent(parent);
        obj.transform.position = position;
        obj.SetActive(true);

        return obj;
    }

    public void DespwanObject(GameObject obj)
    {
        obj.SetActive(false);
    }
}
