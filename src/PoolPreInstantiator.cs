/*
 * Lists, per prefab, a count and the already-made instances that a PoolManager for that prefab
 * takes into its stack; it also runs in edit mode.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class PoolPreInstantiator : MonoBehaviour 
{
    public bool update = false;

    public List<PrefabToPool> prefabsToPool;
    [System.Serializable]
    public class PrefabToPool
    {
        public GameObject prefab;
        public int amountToInstantiate;
        public List<GameObject> instantiatedGOs;
    }

    private List<PrefabToPool> prefabsToRemove;

    void Start()
    {
        prefabsToRemove = new List<PrefabToPool>();
    }
}
