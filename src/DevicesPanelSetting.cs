/*
 * Fluent builder for DevicesPanel: the setters store the callbacks and the provider list and
 * return the same instance. Show passes the instance to the panel manager as the first show
 * argument.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// 设备选择界面设置
/// </summary>
public class DevicesPanelSetting
{
    public Action refeshOnClick;
    public Action cancelOnClick;
    public Action<int> deviceOnClick;
    /// <summary>
    /// Starts empty, so without SetProviders the panel shows no items. SetProviders stores the
    /// caller's list reference rather than a copy.
    /// </summary>
    public List<GameProvider> providers = new List<GameProvider>();

    /// <summary>
    /// 设置刷新按钮回调
    /// </summary>
    public DevicesPanelSetting SetRefeshButtonOnClick(Action onClick)
    {
        refeshOnClick = onClick;
        return this;
    }

    /// <summary>
    /// 设置关闭按钮回调
    /// </summary>
    public DevicesPanelSetting SetCancelButtonOnClick(Action onClick)
    {
        cancelOnClick = onClick;
        return this;
    }

    /// <summary>
    /// 设置设备按钮回调
    /// </summary>
    public DevicesPanelSetting SetDeviceItemOnClick(Action<int> onClick)
    {
        deviceOnClick = onClick;
        return this;
    }

    /// <summary>
    /// 设置数据源
    /// </summary>
    public DevicesPanelSetting SetProviders(List<GameProvider> providers)
    {
        this.providers = providers;
        return this;
    }

    /// <summary>
    /// 显示
    /// </summary>
    public void Show()
    {
        App.Ins.PanelMgr.Show<DevicesPanel>(this);
    }
}
