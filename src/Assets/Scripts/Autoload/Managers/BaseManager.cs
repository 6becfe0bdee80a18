using UnityEngine;

/// <summary>   管理器父类
/// 
/// </summary>
public class BaseManager
{
    /// <summary>   全局控制器
    /// 
    /// </summary>
    protected GlobalControl globalControl;

    public BaseManager(GlobalControl globalControl) 
    {
        // Managers are not MonoBehaviours; this reference is what lets them start coroutines.
        this.globalControl = globalControl;
    }

    /// <summary>   初始化
    /// 
    /// </summary>
    public virtual void Awake() 
    {
    }

    /// <summary>   开始
    /// 
    /// </summary>
    public virtual void Start()
    {

    }

    /// <summary>   更新
    /// 
    /// </summary>
    public virtual void Update()
    {

    }
}
