/*
 * Draws a jagged line between two joints with a LineRenderer and redraws it on a timer. Show
 * starts a looping coroutine through the app's task runner. Every interval seconds it enables the
 * renderer from the screen rotation and the joint positions, rebuilds the line by recursive
 * midpoint displacement, and advances the texture frame. SetTexUV splits the texture into a grid
 * of frames, and SetAnimMode picks among those frames by mode. SetTexUV must run before the first
 * rebuild, because SetAnimMode reads texOffset.Length. Hide stops the loop and deactivates the
 * object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Skeleton
{
    public enum AnimMode
    {
        None,
        Random,
        Loop,
        PingPong,
    }

    /// <summary>
    /// Seconds to wait between rebuilds of the line in LoopTask.
    /// </summary>
    public float interval = 0.05f;
    /// <summary>
    /// Number of subdivision rounds. Only values from 1 to 8 subdivide, and each round doubles the
    /// piece count, so 8 rounds give 256 pieces.
    /// </summary>
    public int segmentCount = 0;
    /// <summary>
    /// First displacement as a fraction of the line length; each later round halves it.
    /// </summary>
    public float chaosFactor;
    public AnimMode animMode = AnimMode.Random;
    /// <summary>
    /// Frame cursor and step direction, kept across calls for the Loop and PingPong modes.
    /// </summary>
    int animOffsetIndex = 0;
    int animPingPongDir = 1;

    public int texRows = 1;
    public int texCols = 1;
    public Vector2 texScale;
    public Vector2[] texOffset;

    System.Random random = new System.Random();

    Task task;
    LineRenderer lr;
    GameObject gameObj;

    Joint start;
    Joint end;

    public Skeleton(GameObject gameObj, Joint start, Joint end)
    {
        this.gameObj = gameObj;
        this.start = start;
        this.end = end;

        // Each Skeleton adds its own LineRenderer to the given object, and all drawing goes
        // through it.
        lr = gameObj.AddComponent<LineRenderer>();
    }

    public void Show()
    {
        gameObj.SetActive(true);

        // The null check stops repeated Show calls from starting a second loop on the same
        // renderer.
        if (task == null)
        {
            task = App.Ins.Mono.Call(LoopTask());
        }
    }

    public void Hide()
    {
        if (task != null) task.Stop();
        task = null;

        gameObj.SetActive(false);
    }

    IEnumerator LoopTask()
    {
        while (true)
        {
            // Each rotation value from 0 to 3 tests both joints' pos against different device
            // edges; any other value leaves enabled unchanged.
            switch (App.Ins.Orientation.rotation)
            {
                case 0:
                    lr.enabled = start.pos.x >= 0 && start.pos.y <= App.Ins.Device.height && end.pos.x >= 0 && end.pos.y <= App.Ins.Device.height;
                    break;
                case 1:
                    lr.enabled = start.pos.x >= 0 && start.pos.y >= 0 && end.pos.x >= 0 && end.pos.y >= 0;
                    break;
                case 2:
                    lr.enabled = start.pos.x <= App.Ins.Device.width && start.pos.y >= 0 && end.pos.x <= App.Ins.Device.width && end.pos.y >= 0;
                    break;
                case 3:
                    lr.enabled = start.pos.x <= App.Ins.Device.width && start.pos.y <= App.Ins.Device.height && end.pos.x <= App.Ins.Device.width && end.pos.y <= App.Ins.Device.height;
                    break;
            }

            // The geometry uses the joint objects' world positions, not the pos values tested
            // above.
            SetSegments(start.gameObj.transform.position, end.gameObj.transform.position, segmentCount);

            yield return new WaitForSeconds(interval);
        }
    }

    public void SetSegments(Vector3 start, Vector3 end, int segmentCount)
    {
        List<(Vector3, Vector3)> result = new List<(Vector3, Vector3)>();
        result.Add((start, end));

        if (segmentCount > 0 && segmentCount <= 8)
        {
            // start1 marks where the newest round begins, and end0 keeps its old value, so each
            // round splits only the pieces made by the round before. For 2 rounds, piece 0 becomes
            // pieces 1 and 2, and those become pieces 3 to 6.
            int start1 = 0;
            float off = (end - start).magnitude * chaosFactor;
            for (int i = 0; i < segmentCount; ++i)
            {
                int end0 = start1;
                start1 = result.Count;

                for (int j = end0; j < start1; ++j)
                {
                    (start, end) = result[j];
                    Vector3 mid = (start + end) * 0.5f;
                    // The midpoint is pushed sideways by the current offset, which is halved after
                    // every round so finer levels wobble less.
                    mid += GetRandom(start, end, off);
                    result.Add((start, mid));
                    result.Add((mid, end));
                }

                off *= 0.5f;
            }

            // Drops the pieces from earlier rounds and keeps the finest level in order from start
            // to end: 4 pieces for 2 rounds.
            result.RemoveRange(0, start1);
        }

        if (result.Count == 0)
        {
            lr.positionCount = 0;
        }
        else
        {
            // Pieces join end to start, so n pieces need n+1 points: the first start point, then
            // each end point.
            lr.positionCount = result.Count + 1;
            lr.SetPosition(0, result[0].Item1);
            for (int i = 0; i < result.Count; ++i)
            {
                lr.SetPosition(i + 1, result[i].Item2);
            }
        }

        // The texture frame advances once per rebuild.
        SetAnimMode(animMode);
    }

    public void SetTexUV(int texCol, int texRow)
    {
        this.texCols = texCol;
        this.texRows = texRow;

        if (this.texCols < 1) this.texCols = 1;
        if (this.texRows < 1) this.texRows = 1;

        // A one-frame grid cannot animate, so the mode is forced to None.
        if (this.texRows * this.texCols < 2 && this.animMode != AnimMode.None)
        {
            this.animMode = AnimMode.None;
        }

        this.texScale = new Vector2(1.0f / this.texCols, 1.0f / this.texRows);
        this.texOffset = new Vector2[this.texRows * this.texCols];
        for (int i = 0; i < this.texRows; ++i)
        {
            for (int j = 0; j < this.texCols; ++j)
            {
                // Frames are stored row by row. With 2 columns and 2 rows, the offsets are (0,0),
                // (0.5,0), (0,0.5) and (0.5,0.5), each with scale (0.5,0.5).
                this.texOffset[j + i * this.texCols] = new Vector2((float)j / this.texCols, (float)i / this.texRows);
            }
        }
    }

    public void SetAnimMode(AnimMode animMode)
    {
        this.animMode = animMode;

        int index = 0;

        switch (this.animMode)
        {
            case AnimMode.None:
                index = 0;
                break;

            case AnimMode.Random:
                index = random.Next(0, this.texOffset.Length);
                break;
            case AnimMode.Loop:
                // The cursor is post-incremented and wraps. With 3 frames the sequence is 0, 1, 2,
                // 0, 1, and so on.
                index = animOffsetIndex++;
                if (animOffsetIndex >= this.texOffset.Length)
                {
                    animOffsetIndex = 0;
                }
                break;
            case AnimMode.PingPong:
                // The cursor bounces at both ends without repeating the end frames. With 3 frames
                // the sequence is 0, 1, 2, 1, 0, 1, 2.
                index = animOffsetIndex;
                animOffsetIndex += animPingPongDir;
                if (animOffsetIndex >= this.texOffset.Length)
                {
                    animOffsetIndex = this.texOffset.Length - 2;
                    animPingPongDir = -1;
                }
                else if (animOffsetIndex < 0)
                {
                    animOffsetIndex = 1;
                    animPingPongDir = 1;
                }
                break;
        }

        // Frame 0 is used whenever the cursor is out of range, for example after a later SetTexUV
        // call shrinks the grid.
        if (index < 0 || index >= this.texOffset.Length)
        {
            index = 0;
        }

        // In None mode, the material's current offset and scale are left untouched.
        if (animMode != AnimMode.None)
        {
            lr.material.mainTextureOffset = this.texOffset[index];
            lr.material.mainTextureScale = this.texScale;
        }
    }

    public void SetShader(string shaderName)
    {
        if (lr.material == null)
        {
            lr.material = new Material(Shader.Find(shaderName));
        }
        else
        {
            lr.material.shader = Shader.Find(shaderName);
        }
    }

    public void SetWidth(float width)
    {
        lr.startWidth = width;
        lr.endWidth = width;
    }

    public void SetTex(Texture tex)
    {
        lr.material.mainTexture = tex;
    }

    public void SetColor(Color color)
    {
        lr.material.color = color;
    }

    Vector3 GetRandom(Vector3 start, Vector3 end, float offsetAmount)
    {
        var dir = (end - start).normalized;
        var perpendicular = GetPerpendicular(dir);
        // NextDouble lies in [0,1), so the displacement is between 0.1 and 1.1 times offsetAmount,
        // and every midpoint moves whenever offsetAmount is nonzero.
        var result = (((float)random.NextDouble() + 0.1f) * offsetAmount);
        // The perpendicular is rotated by a random angle around the segment direction, so
        // displacements fall on all sides of the line in 3D.
        return Quaternion.AngleAxis((float)random.NextDouble() * 360.0f, dir) * perpendicular * result;
    }

    Vector3 GetPerpendicular(Vector3 dir)
    {
        // A zero direction, when both ends are equal, has no perpendicular, so a fixed axis is
        // returned.
        if (dir == Vector3.zero)
        {
            return Vector3.right;
        }

        float a = dir.x;
        float b = dir.y;
        float c = dir.z;

        float x, y, z;

        float absa = Mathf.Abs(a);
        float absb = Mathf.Abs(b);
        float absc = Mathf.Abs(c);

        // Two components are set to 1, and the dot product with dir is solved for the third. The
        // branch conditions keep the divisor nonzero. For example, dir (0,0,1) takes the last
        // branch and gives (1,1,0), normalized.
        if (absa >= absb && absb >= absc)
        {
            y = 1;
            z = 1;

            x = -(b * y + c * z) / a;
        }
        else if (absb >= absc)
        {
            x = 1;
            z = 1;

            y = -(a * x + c * z) / b;
        }
        else
        {
            x = 1;
            y = 1;

            z = -(a * x + b * y) / c;
        }

        return new Vector3(x, y, z).normalized;
    }
}
