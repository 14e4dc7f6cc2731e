/*
 * Fluent builder for AlertPanel: each setter stores values and returns the same instance so calls
 * chain. Show hands the instance to the panel manager as the panel's first show argument and
 * returns the panel it creates.
 */
using System;
using UnityEngine;

/// <summary>
/// 提示框设置
/// </summary>
public class AlertPanelSetting
{
    public Action leftOnClick;
    public Action centerOnClick;
    public Action rightOnClick;

    public string leftText;
    public string centerText;
    public string rightText;

    public string titleText;
    public string descText;
    /// <summary>
    /// Stays TextAnchor.UpperLeft, the enum's default value, unless SetDescribe passes another
    /// anchor.
    /// </summary>
    public TextAnchor descAnchor;

    /// <summary>
    /// The active flags start false, so any button whose setter is never called stays hidden.
    /// </summary>
    public bool leftActive;
    public bool centerActive;
    public bool rightActive;

    /// <summary>
    /// When SetDirection is never called, this keeps the enum's default value, which the panel then
    /// uses for its rotation.
    /// </summary>
    public AlertPanelDirection direction;

    /// <summary>
    /// 设置左按钮
    /// </summary>
    /// <param name="text">按钮文本</param>
    /// <param name="onClick">按钮回调</param>
    public AlertPanelSetting SetLeftButton(string text, Action onClick)
    {
        // Showing the button here ties its visibility to configuring it. The text and the callback
        // may be null, and the panel skips a null callback.
        leftActive = true;
        leftText = text;
        leftOnClick = onClick;
        return this;
    }

    /// <summary>
    /// 设置中按钮
    /// </summary>
    /// <param name="text">按钮文本</param>
    /// <param name="onClick">按钮回调</param>
    public AlertPanelSetting SetCenterButton(string text, Action onClick)
    {
        centerActive = true;
        centerText = text;
        centerOnClick = onClick;
        return this;
    }

    /// <summary>
    /// 设置右按钮
    /// </summary>
    /// <param name="text">按钮文本</param>
    /// <param name="onClick">按钮回调</param>
    public AlertPanelSetting SetRightButton(string text, Action onClick)
    {
        rightActive = true;
        rightText = text;
        rightOnClick = onClick;
        return this;
    }

    /// <summary>
    /// 设置标题
    /// </summary>
    public AlertPanelSetting SetTitle(string text)
    {
        titleText = text;
        return this;
    }

    /// <summary>
    /// 设置描述
    /// </summary>
    public AlertPanelSetting SetDescribe(string text, TextAnchor anchor = TextAnchor.UpperLeft)
    {
        descText = text;
        descAnchor = anchor;
        return this;
    }

    /// <summary>
    /// 设置屏幕方向
    /// </summary>
    public AlertPanelSetting SetDirection(AlertPanelDirection direction)
    {
        this.direction = direction;
        return this;
    }

    /// <summary>
    /// 显示提示框
    /// </summary>
    public BasePanel Show()
    {
        return App.Ins.PanelMgr.Show<AlertPanel>(this);
    }
}
