using UnityEngine;

/// <summary>
/// 骨骼数据结构体定义
/// </summary>
public struct ImiSkeleton
{
    /// <summary>
    /// 骨骼编号
    /// </summary>
    public enum Index
    {
        /// <summary>
        /// Joints are numbered 0 to 19 in this order. COUNT is 20, the joint total, and is not a
        /// joint.
        /// </summary>
        HIP_CENTER = 0,
        SPINE,
        SHOULDER_CENTER,
        HEAD,
        SHOULDER_LEFT,
        ELBOW_LEFT,
        WRIST_LEFT,
        HAND_LEFT,
        SHOULDER_RIGHT,
        ELBOW_RIGHT,
        WRIST_RIGHT,
        HAND_RIGHT,
        HIP_LEFT,
        KNEE_LEFT,
        ANKLE_LEFT,
        FOOT_LEFT,
        HIP_RIGHT,
        KNEE_RIGHT,
        ANKLE_RIGHT,
        FOOT_RIGHT,
        COUNT
    }
    /// <summary>
    /// 骨骼编号
    /// </summary>
    public Index id;
    /// <summary>
    /// 骨骼是否追踪中
    /// </summary>
    public bool isTracked;
    /// <summary>
    /// 骨骼追踪状态
    /// </summary>
    public HjStream.ImiSkeletonPositionTrackingState jointTrackingState;
    /// <summary>
    /// 骨骼位置
    /// </summary>
    public Vector3 position;
    /// <summary>
    /// 骨骼速度
    /// </summary>
    public Vector3 speed;
    /// <summary>
    /// 骨骼位置
    /// </summary>
    public HjStream.ImiVector4 positionV4;
    
}
