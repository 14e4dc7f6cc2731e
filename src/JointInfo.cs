using UnityEngine;
using HjStream;

/// <summary>
/// 关节信息结构体
/// </summary>
public struct JointInfo
{
    /// <summary>
    /// 躯干校正系数Z
    /// </summary>
    public float fixPosZ;
    /// <summary>
    /// 躯干校正系数Y
    /// </summary>
    public float fixHipPosY;
    /// <summary>
    /// 左侧膝关节校正系数Y
    /// </summary>
    public float fixLeftKneePosY;
    /// <summary>
    /// 右侧膝关节校正系数Y
    /// </summary>
    public float fixRightKneePosY;
    /// <summary>
    /// 校正帧数
    /// </summary>
    public long fixFrameCount;
}
