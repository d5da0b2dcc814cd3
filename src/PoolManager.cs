/*
 * Keeps a stack of inactive instances of one prefab so they can be reused instead of instantiated
 * each time. The constructor finds or creates a parent object named "Pool Parent". If that parent
 * has a PoolPreInstantiator, the constructor moves the instances it lists for this prefab into the
 * stack and clears that list. GetObjectFromPool pops until it finds a live object, positions and
 * activates it, and instantiates a new child of the parent when the stack runs out.
 * ReturnObjectToPool deactivates an object and pushes it back.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using System;

public class PoolManager
{
    public GameObject prefab;
    public GameObject poolParent;

    private Stack<GameObject> pool = new Stack<GameObject>();

    private PoolPreInstantiator instantiator;

    public PoolManager(GameObject prefabToPool)
        : this(prefabToPool, null)
    {

    }

    public PoolManager(GameObject prefabToPool, GameObject newPoolParent)
    {
        prefab = prefabToPool;

        if (newPoolParent == null)
        {
            Find.GameobjectIfNull(ref poolParent, "Pool Parent");
        }
        else
        {
            poolParent = newPoolParent;
        }

        if (poolParent == null)
        {
            // A parent made here has no pre-instantiator, so the absorption step below is skipped.
            poolParent = new GameObject("Pool Parent");
        }
        else
        {
            instantiator = poolParent.GetComponent<PoolPreInstantiator>();
            if (instantiator != null)
            {
                foreach (PoolPreInstantiator.PrefabToPool p in instantiator.prefabsToPool)
                {
                    if (p.prefab == prefab)
                    {
                        foreach (GameObject go in p.instantiatedGOs)
                        {
                            ReturnObjectToPool(go);
                        }
                        p.instantiatedGOs.Clear();
                    }
                }
            }
        }
    }

    public int GetPoolCount()
    {
        return pool.Count;
    }

    public GameObject GetObjectFromPool(Vector3 position, Quaternion rotation)
    {
        GameObject newObject = null;
        // Entries destroyed while pooled compare equal to null, so they are discarded and popping
        // continues.
        while (newObject == null && pool.Count > 0)
        {
            newObject = pool.Pop();

            if (newObject == null)
            {
                Utils.GlobalUtils.DebugLogWarning("gameobject in pool is null, make sure stuff isn't getting destroyed when changing scenes");
            }
        }

        if (newObject != null)
        {
            newObject.transform.position = position;
            newObject.transform.rotation = rotation;
            newObject.SetActive(true);
            return newObject;
        }
        else
        {
            // Fresh instances are not tracked; they join the stack only when passed to
            // ReturnObjectToPool.
            GameObject go = GameObject.Instantiate(prefab, position, rotation);
            go.name = prefab.name;
            go.transform.SetParent(poolParent.transform, false);
            go.SetActive(true);
            return go;
        }
    }

    public GameObject GetObjectFromPool(Vector3 position)
    {
        return GetObjectFromPool(position, Quaternion.Euler(Vector3.zero));
    }

    public GameObject GetObjectFromPool()
    {
        return GetObjectFromPool(Vector3.zero, Quaternion.Euler(Vector3.zero));
    }

    public void ReturnObjectToPool(GameObject go)
    {
        // The Contains check stops a double return from pushing the same object twice and later
        // handing it out twice; it scans the whole stack.
        if (go != null && !pool.Contains(go))
        {
            if (go.activeInHierarchy && poolParent != null)
            {
                go.transform.SetParent(poolParent.transform, false);
            }

            go.SetActive(false);
            pool.Push(go);
        }
    }
}
