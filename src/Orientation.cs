/*
 * Turns the gyroscope's gravity vector into a rotation code from 0 to 3, which PlayerDetecter
 * passes on each frame. Start enables the gyro that Update reads. Update checks the vertical
 * component y in bands and then the horizontal component x, and it leaves rotation unchanged when
 * no band matches.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

/// <summary>
/// 屏幕方向管理器
/// </summary>
public class Orientation
{
    public int rotation;

    public void Start()
    {
        Input.gyro.enabled = true;
    }

    public void Stop()
    {
        Input.gyro.enabled = false;
    }

    /// <summary>
    /// For gravity (0.8, -0.2), y lies in [-0.5, 0] and x is above 0.5, so rotation becomes 1. At
    /// (0, 0) no band matches, so the previous value stays.
    /// </summary>
    public void Update()
    {
        // 310横屏手持适配
        if (Input.gyro.gravity.y < -0.5f && Input.gyro.gravity.y >= -1)
        {
            if (Input.gyro.gravity.x <= 0 && Input.gyro.gravity.x >= -0.5)
            {
                rotation = 0;
            }

            if (Input.gyro.gravity.x <= 0.5 && Input.gyro.gravity.x >= 0)
            {
                rotation = 0;
            }
        }

        //游戏界面右横屏
        if (Input.gyro.gravity.y <= 0 && Input.gyro.gravity.y >= -0.5)
        {
            if (Input.gyro.gravity.x < -0.5 && Input.gyro.gravity.x >= -1)
            {
                rotation = 3;
            }

            if (Input.gyro.gravity.x <= 1 && Input.gyro.gravity.x > 0.5)
            {
                rotation = 1;
            }
        }

        //游戏界面斜横屏
        if (Input.gyro.gravity.y <= 0.5 && Input.gyro.gravity.y >= 0)
        {
            if (Input.gyro.gravity.x < -0.5 && Input.gyro.gravity.x >= -1)
            {
                rotation = 3;
            }

            if (Input.gyro.gravity.x <= 1 && Input.gyro.gravity.x > 0.5)
            {
                rotation = 1;
            }
        }

        if (Input.gyro.gravity.y <= 1 && Input.gyro.gravity.y > 0.5)
        {
            if (Input.gyro.gravity.x <= 0 && Input.gyro.gravity.x >= -0.5)
            {
                rotation = 2;
            }

            if (Input.gyro.gravity.x <= 0.5 && Input.gyro.gravity.x >= 0)
            {
                rotation = 2;
            }
        }
    }
}
