/*
 * A popup panel whose only behaviour is a close button. The button is wired once in OnCreate and
 * destroys the panel through the panel manager.
 */
using UnityEngine;
using UnityEngine.UI;

public class CheckWifiPanel : BasePanel
{
    public override PanelLevel level { get { return PanelLevel.Popup; } }
    public override string path { get { return "Prefabs/Panels/CheckWifiPanel"; } }

    public override void OnCreate()
    {
        base.OnCreate();
        var closeBtn = transform.Find("btn_close").GetComponent<Button>();
        closeBtn.onClick.AddListener(() =>
        {
            App.Ins.PanelMgr.Destroy(this);
        });
    }
}
