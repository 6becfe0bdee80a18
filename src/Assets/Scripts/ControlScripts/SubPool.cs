/*
 * Pools clones of one prefab loaded from Resources by path, reusing inactive clones before
 * instantiating new ones. Spawn activates and parents a clone, and UnSpawn or UnSpawnAll
 * deactivate clones and move them back under a holder transform that each pool creates for itself.
 * Clones are only ever added to the list, so the pool grows to the largest number active at once.
 */
using System.Collections.Generic;
using UnityEngine;

//子对象池：一个类型的一个子池，需要自己管理GameObject与UnGameObject
public class SubPool
{
    private GameObject objPrefab;                   //预设对象
    /// <summary>
    /// Every clone this pool created, active or not; an inactive entry counts as free.
    /// </summary>
    private List<GameObject> objectsList;           //活动对象列表
    /// <summary>
    /// A new scene object created per pool; it holds idle clones and is the parent when Spawn gets
    /// none.
    /// </summary>
    private Transform defaultParent;                //默认父对象
    public string ObjFullName { get; private set; }

    public SubPool(string fullName)
    {
        ObjFullName = fullName;
        objPrefab = Resources.Load<GameObject>(fullName);
        if (objPrefab == null)
        {
            Debug.LogError("resources is not find:" + fullName);
        }
        objectsList = new List<GameObject>();
        defaultParent = new GameObject("_defaultParent-" + fullName).transform;
    }

    /// <summary>
    /// 输入父对象，决定实例化结果
    /// </summary>
    public GameObject Spawn(Transform parent = null)
    {
        GameObject go = null;
        //查找未使用对象
        foreach (GameObject o in objectsList)
        {
            if (!o.activeSelf)
            {
                go = o;
                break;
            }
        }
        if (go == null)
        {
            go = Object.Instantiate(objPrefab);
            objectsList.Add(go);
        }
        // worldPositionStays false keeps the prefab's local layout values relative to the new
        // parent instead of preserving its world placement.
        go.transform.SetParent(parent ?? defaultParent, false);
        go.SetActive(true);
        return go;
    }

    public void UnSpawn(GameObject go)
    {
        // A clone from another pool is rejected with an error and left active.
        if (!objectsList.Contains(go))
        {
            Debug.LogError("当前池不包含该对象");
            return;
        }
        // Deactivating is what marks it free for the next Spawn.
        go.SetActive(false);
        go.transform.SetParent(defaultParent, false);
    }

    public void UnSpawnAll()
    {
        foreach (var o in objectsList)
        {
            if (o.activeSelf)
            {
                o.SetActive(false);
                o.transform.SetParent(defaultParent, false);
            }
        }
    }


    public bool Contains(GameObject go)
    {
        return objectsList.Contains(go);
    }
}
