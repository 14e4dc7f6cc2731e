/*
 * Enumerates nine statistics event keys; values follow declared order, so Step1 to Step4 are three
 * to six.
 */
using UnityEngine;

/// <summary>
/// 游戏的统计事件
/// </summary>
public enum MyUMEvent
{
    KW_Event_PageView,
    KW_Event_Main,
    KW_Event_Gaming,
    KW_Event_Step1_Start,
    KW_Event_Step2_TVKPOpenChecked,
    KW_Event_Step3_WIFINameChecked,
    KW_Event_Step4_NetLinePlugChecked,
    KW_Event_ConnectTVKPResult,
    KW_Event_Update,
}
