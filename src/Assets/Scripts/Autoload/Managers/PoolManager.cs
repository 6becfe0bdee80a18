/*
 * Maps each prefab path to its own SubPool, created the first time that path is spawned. UnSpawn
 * searches the pools for one that contains the object, so an object must have come from Spawn
 * here. UnSpawnAll(fullName) needs that path to have been spawned before, since it indexes the
 * dictionary directly.
 */
using System.Collections.Generic;
using UnityEngine;

public class PoolManager : BaseManager
{
    //缓存池容器   string代表的是 全路径的 和SubPool的对应关系 使用的时候直接 拿到全路径即可
    private Dictionary<string, SubPool> allPools;

    public PoolManager(GlobalControl globalControl) : base(globalControl)
    {
        allPools = new Dictionary<string, SubPool>();
    }

    public override void Awake()
    {
        base.Awake();
    }

    public override void Start()
    {
        base.Start();
    }

    public override void Update()
    {
        base.Update();
    }

    public GameObject Spawn(string fullName, Transform parent = null) 
    {
        //拿到或创建
        SubPool subPool = null;
        if (!allPools.ContainsKey(fullName))
        {
            allPools.Add(fullName, new SubPool(fullName));
        }
        subPool = allPools[fullName];

        return subPool.Spawn(parent);
    }

    public void  UnSpawn(GameObject go) 
    {
        SubPool subPool = null;
        // This is a linear search over the pools, and the first pool that claims the object takes
        // it back.
        foreach (var item in allPools.Values)
        {
            if (item.Contains(go))
            {
                subPool = item;
                break;
            }
        }
        subPool.UnSpawn(go);
    }

    public void UnSpawnAll() 
    {
        foreach (var item in allPools.Values)
        {
            item.UnSpawnAll();
        }
    }

    public void UnSpawnAll(string fullName) 
    {
        allPools[fullName].UnSpawnAll();
    }



}
