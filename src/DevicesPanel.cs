/*
 * Popup listing the providers from a DevicesPanelSetting passed as the first show argument. OnShow
 * loads the item prefab, rebuilds one DeviceItem per provider under the scroll content, and wires
 * the refresh and cancel buttons. Every button runs its setting callback, if there is one, and
 * then destroys the panel. OnHide unloads the item prefab and frees unused assets.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 设备选择界面
/// </summary>
public class DevicesPanel : BasePanel
{
    public override PanelLevel level { get { return PanelLevel.Popup; } }
    public override string path { get { return "Prefabs/Panels/DevicesPanel"; } }

    public Transform deviceItemParent;
    public Button refestBtn;
    public Button cancelBtn;
    public GameObject deviceItemPrefab;

    public override void OnCreate()
    {
        base.OnCreate();
        refestBtn = transform.Find("btn_refesh").GetComponent<Button>();
        cancelBtn = transform.Find("btn_cancel").GetComponent<Button>();
        deviceItemParent = transform.Find("sv_devices/Viewport/Content");
    }
    public override void OnShow( params object[] args)
    {
        base.OnShow(args);
        deviceItemPrefab = App.Ins.ResMgr.Load("Prefabs/Widgets/DeviceItem", typeof(GameObject)) as GameObject;

        DevicesPanelSetting setting = args[0] as DevicesPanelSetting;
        //刷新按钮
        refestBtn.onClick.RemoveAllListeners();
        refestBtn.onClick.AddListener(() =>
        {
            if (setting.refeshOnClick != null) setting.refeshOnClick();
            App.Ins.PanelMgr.Destroy(this);
        });

        //关闭按钮
        cancelBtn.onClick.RemoveAllListeners();
        cancelBtn.onClick.AddListener(() =>
        {
            if (setting.cancelOnClick != null) setting.cancelOnClick();
            App.Ins.PanelMgr.Destroy(this);
        });

        //销毁设备预制件
        for (int i = 0; i < this.deviceItems.Count; i++)
        {
            GameObject.Destroy(deviceItems[i].gameObject);
        }
        this.deviceItems.Clear();

        //生成设备预制件
        for (int i = 0; i < setting.providers.Count; i++)
        {
            GameObject obj = GameObject.Instantiate(deviceItemPrefab);
            // SetParent keeps the world transform by default, so the local scale, position and
            // rotation are reset afterwards to fit under the content.
            obj.transform.SetParent(deviceItemParent);
            obj.transform.localScale = Vector3.one;
            obj.transform.localPosition = Vector3.zero;
            obj.transform.localEulerAngles = Vector3.zero;
            // The index i in the providers list is the id passed back on a click. For example, the
            // third provider listed reports 2.
            DeviceItem deviceItem = new DeviceItem(obj, i, setting.providers[i], (int deviceId) => {
                if (setting.deviceOnClick != null) setting.deviceOnClick(deviceId);
                App.Ins.PanelMgr.Destroy(this);
            });
            this.deviceItems.Add(deviceItem);
        }
    }

    public override void OnHide()
    {
        base.OnHide();
        App.Ins.ResMgr.Unload("Prefabs/Widgets/DeviceItem");
        Resources.UnloadUnusedAssets();
        System.GC.Collect();
    }

    /// <summary>
    /// Holds the items built by the latest OnShow. It is initialised here, so the first clearing
    /// loop runs over an empty list.
    /// </summary>
    public List<DeviceItem> deviceItems = new List<DeviceItem>();

    /// <summary>
    /// 设备适配器
    /// </summary>
    public class DeviceItem
    {
        public GameObject gameObject;

        public DeviceItem(GameObject gameObject, int providerId, GameProvider provider, Action<int> onClick)
        {
            this.gameObject = gameObject;
            Text text = gameObject.transform.Find("Text").GetComponent<Text>();
            Button button = gameObject.GetComponent<Button>();
            // The label is the provider's name, a space, then ip:port.
            text.text = provider.gameName + " " + provider.gameProviderIP + ":" + provider.gameProviderPort;
            button.onClick.AddListener(() => { if (onClick != null) onClick(providerId); });
        }
    }


}
