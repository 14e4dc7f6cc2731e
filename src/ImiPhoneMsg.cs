/*
 * Enumerates eleven phone message kinds, valued from zero in declared order.
 */
using UnityEngine;

public enum ImiPhoneMsg
{
    PlayerInfo, //近程玩法
    Calorie,
    Connect,
    Disconnect,
    Notconnect,
    EnterGame,
    ExitGame,
    Rotation,
    Catch,
    StrengthenEffect,
    PermissionRequested, // 权限获取
}
