/*
 * A popup whose spinner turns every frame. It destroys itself when any code sends the message
 * named by Destroy, and it subscribes on show and unsubscribes on hide.
 */
using UnityEngine;

public class WaitingPanel : BasePanel
{
    /// <summary>
    /// Message key other code sends to close this panel.
    /// </summary>
    public static string Destroy = "DestroyWaitPanel";
    public RectTransform waiting;
    public override PanelLevel level => PanelLevel.Popup;
    public override string path => "Prefabs/Panels/WaitingPanel";

    public override void OnCreate()
    {
        base.OnCreate();
        waiting = transform.Find("waiting").GetComponent<RectTransform>();
    }

    public override void OnShow(params object[] args)
    {
        base.OnShow(args);
        App.Ins.Msg.Add(Destroy, OnDestroySelf);
    }

    void OnDestroySelf()
    {
        App.Ins.PanelMgr.Destroy(this);
    }

    public override void OnHide()
    {
        base.OnHide();
        App.Ins.Msg.Remove(Destroy, OnDestroySelf);
    }

    public override void OnUpdate()
    {
        base.OnUpdate();
        // Adds -180 degrees per second, a clockwise half turn each second whatever the frame rate.
        waiting.localEulerAngles += new Vector3(0, 0, -180 * Time.deltaTime);
    }
}
