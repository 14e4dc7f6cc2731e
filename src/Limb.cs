/// <summary>
/// Count is 13, the number of limbs, and is not a limb; it must stay last.
/// </summary>
public enum Limb
{
    Left_Forearm,   //左小臂
    Left_Forearm_Wrist, //左手碰撞器
    Left_Postbrachium,  //左大臂
    Right_Forearm,  //右小臂
    Right_Forearm_Wrist,    //右手碰撞器
    Right_Postbrachium, //右大臂
    Left_Calf,  //左小腿
    Left_Calf_Ankle,    //左脚碰撞器
    Left_Thigh, //左大腿
    Right_Calf, //右小腿
    Right_Calf_Ankle,   //右脚碰撞器
    Right_Thigh, //右大腿
    Spine,       //脊柱
    Count
}
