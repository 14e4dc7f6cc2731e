/*
 * Enumerates four direction values, Auto, Vertical, Horizontal and Top; Auto is zero and so the
 * default.
 */
using UnityEngine;
using UnityEngine.UI;


public enum AlertPanelDirection
{
    Auto, Vertical, Horizontal, Top
}
