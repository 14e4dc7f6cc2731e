using UnityEngine;

/// <summary>
/// Each name is the child of App/UI/Canvas/Panel that PanelManager puts a panel under.
/// </summary>
public enum PanelLevel
{
    Full,
    Popup,
    Top,
}
