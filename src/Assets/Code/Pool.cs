/*
 * Keeps reusable GameObjects. At Start it instantiates each configured prefab the configured
 * number of times, stores the copies inactive and raises the ready event. Get then hands out an
 * inactive instance with a matching tag, or makes one more when that prefab is expandable.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using static UnityEngine.Debug;
using Object = UnityEngine.Object;

[Serializable]
public class PoolItem
{
    public GameObject prefab;
    public int amount;
    public bool expandable;
}
public class Pool : MonoBehaviour
{
    [SerializeField] private Event onPoolReady;
    
    public static Pool singleton;
    public List<PoolItem> items;
    
    public List<GameObject> pooledItems;

    private void Awake()
    {
        singleton = this;
    }
    

    /// <summary>
    /// The object is returned still inactive, so the caller activates it; until it is deactivated
    /// again, Get skips it. Returns null when no inactive match exists and no matching prefab is
    /// expandable.
    /// </summary>
    public GameObject Get(string tag)
    {
        for (int i = 0; i < pooledItems.Count; i++)
        {
            if (!pooledItems[i].activeInHierarchy && pooledItems[i].tag == tag)
            {
                return pooledItems[i];
            }
        }

        foreach (var item in items)
        {
            // The first expandable item whose prefab tag matches is the one instantiated.
            if(item.prefab.tag == tag)
                if (item.expandable)
                {
                    GameObject obj = Instantiate(item.prefab);
                    obj.SetActive(false);
                    pooledItems.Add(obj);
                    return obj;
                }
        }

        return null;
    }

    void Start()
    {
        pooledItems = new List<GameObject>();
        foreach (var item in items)
        {
            for (int i = 0; i < item.amount; i++)
            {
                GameObject obj = Instantiate(item.prefab);
                obj.SetActive(false);
                pooledItems.Add(obj);
            }
        }
       onPoolReady.Occurred();
    }
}
