/*
 * Six keys, numbered 0 to 5 in order because none sets a value.
 */
using UnityEngine;

/// <summary>
/// 统计事件的参数名
/// </summary>
public enum MyUMKey
{
    KW_Key_Name,
    KW_Key_ButtonClick,
    KW_Key_ConnectTVKPResult,
    KW_Key_WIFIConnect,
    KW_Key_UseTime,
    KW_Key_Action,
}
