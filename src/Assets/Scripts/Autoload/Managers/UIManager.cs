/*
 * Keeps a stack of panels with the top one active, creating each panel type once from a prefab and
 * reusing it afterwards. Pushing pauses the current top and enters the new panel; popping exits
 * the top and resumes the one beneath. Awake pushes SplashPanel, so a "Canvas" object must already
 * be in the scene when GlobalControl wakes.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>   UI管理器
/// 管理【界面的加载】
/// 负责页面的穿插，推出
/// </summary>
public class UIManager : BaseManager
{
    //界面存储容器
    private Stack<BasePanel> uiPanelStack;

    //界面预制体容器
    private Dictionary<PanelType, BasePanel> uiPanelDict;

    public UIManager(GlobalControl globalControl) : base(globalControl)
    {
        uiPanelStack = new Stack<BasePanel>();
        uiPanelDict = new Dictionary<PanelType, BasePanel>();
    }

    public override void Awake()
    {
        base.Awake();
        PushPanel(PanelType.SplashPanel);
    }

    public override void Start()
    {
        base.Start();
    }

    public override void Update()
    {
        base.Update();
    }

    /// <summary>   推入
    ///  
    /// </summary>
    /// <param name="panelType"></param>
    public void PushPanel(PanelType panelType) 
    {
        if (uiPanelStack.Count > 0)
        {
            BasePanel topPanel = uiPanelStack.Peek();

            //暂停上一个界面
            topPanel.OnPause();
        }

        // The prefab name must equal the PanelType name; for example, SplashPanel loads
        // UIPanelPrefabs/SplashPanel. Parenting with false keeps the prefab's UI layout under the
        // Canvas.
        if (!uiPanelDict.ContainsKey(panelType))
        {
            //如果没有 就先创建
            BasePanel instantiatePanel = GameObject.Instantiate<BasePanel>(Resources.Load<BasePanel>(Path.Combine("UIPanelPrefabs", panelType.ToString())));

            //设置画布里面
            instantiatePanel.transform.SetParent(GameObject.Find("Canvas").transform,false);

            //初始化
            instantiatePanel.PanelInit(globalControl,this);

            uiPanelDict.Add(panelType,instantiatePanel);
        }


        BasePanel panel = uiPanelDict[panelType];

        //推入
        uiPanelStack.Push(panel);

        //进入
        panel.OnEnter();

    }

    /// <summary>   弹出
    /// 
    /// </summary>
    public void PopPanel()
    {
        if (uiPanelStack.Count <= 0) { return; }

        //弹出
        BasePanel popPanel = uiPanelStack.Pop();
        popPanel.OnExit();

        // After the last panel is popped there is nothing left to resume.
        if (uiPanelStack.Count <= 0) { return; }

        BasePanel newPanel = uiPanelStack.Peek();
        newPanel.OnResume();
    }
}
