/*
 * On entry it starts a two-second wait, then replaces itself with the selection panel.
 */
using System.Collections;
using UnityEngine;

/// <summary>   启动界面
/// 显示两秒后 进入相册界面
/// </summary>
public class SplashPanel : BasePanel
{
    public override void OnEnter()
    {
        base.OnEnter();
        StartCoroutine(EnterSelectionPanel());
    }

    private IEnumerator EnterSelectionPanel()
    {
        yield return new WaitForSeconds(2f);
        // The pop comes first, so the splash leaves the stack instead of lying paused below.
        uIManager.PopPanel();
        uIManager.PushPanel(PanelType.SelectionPanel);
    }
}
