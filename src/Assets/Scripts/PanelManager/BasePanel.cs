using UnityEngine;

/// <summary>   界面父类
/// 由 UIManager 推入 弹出
/// </summary>
public class BasePanel : MonoBehaviour
{
    protected GlobalControl globalControl;
    protected UIManager uIManager;
    protected CanvasGroup canvasGroup;

    /// <summary>
    /// A CanvasGroup must be on the same object, and subclasses must call base.Awake.
    /// </summary>
    public virtual void Awake()
    {
        canvasGroup = GetComponent<CanvasGroup>();
    }

    public virtual void Start()
    {
    }

    public virtual void Update()
    {
    }

    /// <summary>   初始化
    /// 
    /// </summary>
    public void PanelInit(GlobalControl globalControl, UIManager uIManager)
    {
        // This must run before OnEnter or GoBack, which use both fields.
        this.globalControl = globalControl;
        this.uIManager = uIManager;
    }

    /// <summary>   进入 显示在最上层
    /// 
    /// </summary>
    public virtual void OnEnter()
    {
        // Panels are hidden by alpha and raycasts, not by deactivation. An exited panel stays
        // active but takes no taps.
        canvasGroup.alpha = 1;
        canvasGroup.blocksRaycasts = true;
        // Last sibling draws on top.
        transform.SetAsLastSibling();
    }

    /// <summary>   暂停 被其它界面盖住
    /// 
    /// </summary>
    public virtual void OnPause()
    {
        // A paused panel stays visible but takes no input.
        canvasGroup.blocksRaycasts = false;
    }

    /// <summary>   恢复
    /// 
    /// </summary>
    public virtual void OnResume()
    {
        canvasGroup.blocksRaycasts = true;
    }

    /// <summary>   退出 隐藏并回收资源
    /// 
    /// </summary>
    public virtual void OnExit()
    {
        canvasGroup.alpha = 0;
        canvasGroup.blocksRaycasts = false;
        RecyclingResources();
    }

    /// <summary>   回收资源
    /// 
    /// </summary>
    public virtual void RecyclingResources()
    {
    }

    /// <summary>   返回
    /// 
    /// </summary>
    public virtual void GoBack()
    {
    }
}
