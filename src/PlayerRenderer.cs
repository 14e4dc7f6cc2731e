/*
 * Builds and drives an on-screen overlay for two players, keyed by ids 1 and 2: a head sticker, a
 * hat, 20 joint markers and 19 skeleton segments each. Init finds the canvas and camera, and
 * Create instantiates everything hidden. Show starts the Update coroutine, which each frame reads
 * player data from PlayerMgr, maps joints into canvas space and toggles visibility on tracking
 * loss. SetHead and SetSkeleton swap assets through ResMgr reference counts. Start runs OnFrame,
 * which renders the effect camera into a texture for the RawImage given to SetDraw.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class PlayerRenderer
{
    // 所有玩家部位物体
    private Dictionary<int, List<Joint>> allJoints = new Dictionary<int, List<Joint>>();

    // 所有玩家骨骼连线
    private Dictionary<int, List<Skeleton>> allSkeletons = new Dictionary<int, List<Skeleton>>();

    // 头部组件
    private Dictionary<int, Head> allHeads = new Dictionary<int, Head>();

    // 皇冠组件
    private Dictionary<int, Hat> allHats = new Dictionary<int, Hat>();

    // UI画布
    private Canvas canvas;

    // UI相机
    private Camera camera;

    // 特效容器
    private RectTransform parent;

    // 预览游戏渲染纹理
    private RenderTexture targetRT;

    // 游戏渲染画质
    private RenderTextureDescriptor frameDescriptor;

    // 游戏渲染图片
    private RawImage draw;

    // 帧任务
    private Task frameTask;

    // 游戏任务
    private Task task;

    // 是否已创建
    private bool created = false;

    // 头部贴纸配置
    public PlayerEffectConfig headCfg;

    // 骨骼特效配置
    public PlayerEffectConfig skeletonCfg;

    public void Init()
    {
        canvas = GameObject.Find("App/PlayerEffect/Canvas").GetComponent<Canvas>();
        camera = GameObject.Find("App/PlayerEffect/Camera").GetComponent<Camera>();
        parent = GameObject.Find("App/PlayerEffect/Canvas").GetComponent<RectTransform>();
        frameDescriptor = new RenderTextureDescriptor(720, 1280, RenderTextureFormat.ARGB32, 24);
        targetRT = RenderTexture.GetTemporary(frameDescriptor);
    }

    /// <summary>
    /// Reparents a UI element under the effect canvas while keeping its layout. SetParent keeps the
    /// world position by default, which rewrites local values, so size, anchored position, rotation
    /// and scale are saved first and written back after.
    /// </summary>
    private void SetRectParent(GameObject gameObj)
    {
        RectTransform rectTransform = gameObj.GetComponent<RectTransform>();

        Vector2 sizeDelta = rectTransform.sizeDelta;
        Vector3 anchoredPosition3D = rectTransform.anchoredPosition3D;
        Vector3 localEulerAngles = rectTransform.localEulerAngles;
        Vector3 localScale = rectTransform.localScale;

        rectTransform.transform.SetParent(parent.transform);

        rectTransform.sizeDelta = sizeDelta;
        rectTransform.anchoredPosition3D = anchoredPosition3D;
        rectTransform.localEulerAngles = localEulerAngles;
        rectTransform.localScale = localScale;
    }

    /// <summary>
    /// Places a plain object at the canvas origin with no rotation and unit scale, discarding
    /// whatever transform it had.
    /// </summary>
    private void SetParent(GameObject gameObj)
    {
        gameObj.transform.SetParent(parent);
        gameObj.transform.localPosition = Vector3.zero;
        gameObj.transform.localEulerAngles = Vector3.zero;
        gameObj.transform.localScale = Vector3.one;
    }

    /// <summary>
    /// 创建头部贴纸
    /// </summary>
    private Head CreateHead()
    {
        // Each call takes one ResMgr reference on the prefab and instantiates a copy. The head
        // starts hidden until Update shows it.
        GameObject obj = GameObject.Instantiate(App.Ins.ResMgr.Load("Prefabs/Head/Head", typeof(GameObject)) as GameObject);
        RectTransform trans = obj.GetComponent<RectTransform>();
        Image image = obj.GetComponent<Image>();
        SetRectParent(obj);

        Head head = new Head
        {
            image = image,
            gameObj = obj
        };
        head.gameObj.SetActive(false);
        head.transform = trans;

        return head;
    }

    /// <summary>
    /// 创建皇冠组件
    /// </summary>
    private Hat CreateHat()
    {
        GameObject obj = GameObject.Instantiate(App.Ins.ResMgr.Load("Prefabs/Hat/Hat", typeof(GameObject)) as GameObject);
        RectTransform trans = obj.GetComponent<RectTransform>();
        SetRectParent(obj);

        List<GameObject> orders = new List<GameObject>();

        // The prefab needs children named p1 and p2. Find returns null for a missing child, and
        // reading gameObject on it then throws. orders[0] is p1 and orders[1] is p2.
        for (int i = 1; i <= 2; i++)
        {
            orders.Add(trans.Find("p" + i).gameObject);
        }

        obj.SetActive(false);

        Hat hat = new Hat
        {
            gameObj = obj
        };
        hat.gameObj.SetActive(false);
        hat.transform = trans;
        hat.orders = orders;

        return hat;
    }

    /// <summary>
    /// 创建所有的关节
    /// </summary>
    private List<Joint> CreateJoints()
    {
        List<Joint> joints = new List<Joint>();

        // 一共20个关节
        for (int pos = 0; pos < 20; pos++)
        {
            GameObject obj = GameObject.Instantiate(App.Ins.ResMgr.Load("Prefabs/Joint/Joint", typeof(GameObject)) as GameObject);
            obj.layer = LayerMask.NameToLayer("UI");

            MeshRenderer render = obj.GetComponent<MeshRenderer>();
            render.material = new Material(Shader.Find("Unlit/Color"));
            render.material.color = Color.white;

            obj.transform.SetParent(parent);
            obj.transform.localPosition = Vector3.zero;
            obj.transform.localEulerAngles = Vector3.zero;
            obj.transform.localScale = new Vector3(50, 50, 50);

            Joint j = new Joint();
            j.gameObj = obj;
            j.gameObj.SetActive(false);
            joints.Add(j);
        }

        return joints;
    }

    /// <summary>
    /// 创建玩家骨骼
    /// </summary>
    private List<Skeleton> CreateSkeletons(int id)
    {
        List<Joint> jts = allJoints[id];
        List<Skeleton> skeletons = new List<Skeleton>();

        // 骨骼父节点，为玩家自己
        int[] p1 = new int[] { 0, 1, 2, 3 };

        // 右手子节点
        int[] p2 = new int[] { 7, 6, 5, 4, 2, 8, 9, 10, 11 };

        // 左脚子节点
        int[] p3 = new int[] { 15, 14, 13, 12, 0, 16, 17, 18, 19 };

        // Each array is a chain joined pairwise in order, so n indexes give n - 1 segments: 3 + 8
        // + 8 = 19 per player. Joint 2 is shared by the first two chains and joint 0 by the first
        // and third, which joins them into one figure.
        List<int[]> points = new List<int[]>() { p1, p2, p3 };

        for (int i = 0; i < points.Count; i++)
        {
            int[] p = points[i];

            // 逐级连线
            for (int j = 0; j < p.Length; j++)
            {
                // The last index has no successor, so it only ends the previous segment.
                if (j + 1 < p.Length)
                {
                    GameObject go = new GameObject("Skeleton");
                    go.layer = LayerMask.NameToLayer("UI");
                    SetParent(go);

                    // Segments start hidden, and Update shows them only while the player is
                    // tracked.
                    Skeleton s = new Skeleton(go, jts[p[j]], jts[p[j + 1]]);
                    s.Hide();
                    skeletons.Add(s);
                }
            }
        }

        return skeletons;
    }

    /// <summary>
    /// 创建所有玩家元素
    /// </summary>
    public void Create()
    {
        // The flag makes Create run only once. A second pass would call Dictionary.Add with ids
        // that already exist and throw.
        if (!created)
        {
            // 玩家从1开始编号
            for (int i = 1; i <= 2; i++)
            {
                allHeads.Add(i, CreateHead());
                allHats.Add(i, CreateHat());
                allJoints.Add(i, CreateJoints());
                // This must follow the joints line, because CreateSkeletons looks up allJoints[i].
                allSkeletons.Add(i, CreateSkeletons(i));
            }

            created = true;
        }
    }

    /// <summary>
    /// 刷新玩家元素
    /// </summary>
    public IEnumerator Update()
    {
        while (true)
        {
            Dictionary<int, IPlayerInfo> infos = App.Ins.PlayerMgr.GetAllPlayerInfo();

            // Every id in infos must be 1 or 2, the ids Create built, or the lookups below throw
            // KeyNotFoundException. An id missing from infos is skipped, so its objects keep their
            // last state.
            foreach (int id in infos.Keys)
            {
                IPlayerInfo info = infos[id];

                List<Skeleton> skeletons = allSkeletons[id];
                Head head = allHeads[id];
                Hat hat = allHats[id];
                List<Joint> jts = allJoints[id];

                Vector3[] poss = info.GetPlayerJointsPos();

                // poss may hold at most 20 entries, the size of jts. Joints past poss.Length keep
                // their old positions.
                for (int i = 0; i < poss.Length; i++)
                {
                    //jts[0]是脊柱，位于中心5
                    Vector3 pos = poss[i];

                    // Player coordinates are scaled from the device resolution to the screen, then
                    // converted into the canvas's local space through the effect camera.
                    Vector2 sp = ParsePos(pos, App.Ins.Device.width, App.Ins.Device.height);
                    Vector2 up = Vector2.zero;
                    RectTransformUtility.ScreenPointToLocalPointInRectangle(parent, sp, camera, out up);

                    // Joint.pos is a Vector2, so the z of the incoming position is dropped here.
                    jts[i].pos = pos;
                    jts[i].screenPos = sp;
                    jts[i].uiPos = up;
                    jts[i].gameObj.transform.localPosition = new Vector3(jts[i].uiPos.x, jts[i].uiPos.y, -1);
                }

                //显示第几号玩家 （好像没什么用）
                for (int i = 0; i < hat.orders.Count; i++)
                {
                    // userId 1 shows p1 and userId 2 shows p2. Any other id hides both.
                    if (i == info.GetUserId() - 1)
                    {
                        hat.orders[i].SetActive(true);
                    }
                    else
                    {
                        hat.orders[i].SetActive(false);
                    }
                }

                //皇冠定位
                // 下3/2/16
                Vector2 shoulderToHead = jts[3].uiPos - jts[2].uiPos;
                // The hat sits beyond joint 3 by 1.5 times the vector from joint 2 to joint 3.
                // With joint 2 at (0,0) and joint 3 at (0,40), it lands at (0,100).
                Vector2 hatPos = jts[3].uiPos + shoulderToHead * 1.5f;
                hat.transform.anchoredPosition = hatPos;
                float angle = Angle180To360(PointToAngle(jts[2].uiPos, jts[3].uiPos));
                // When joint 3 is straight above joint 2 the angle is 90, so subtracting 90 leaves
                // the hat unrotated. A rightward direction gives 0 and tilts the hat by -90.
                hat.transform.localEulerAngles = new Vector3(0, 0, angle - 90);

                //头部定位
                // 下3/2/16
                head.transform.anchoredPosition = jts[3].uiPos;
                float angle1 = Angle180To360(PointToAngle(jts[2].uiPos, jts[3].uiPos));
                head.transform.localEulerAngles = new Vector3(0, 0, angle1 - 90);

                //tvkp是否跟踪
                if (!info.GetIsLostTime())
                {
                    for (int i = 0; i < skeletons.Count; i++)
                    {
                        skeletons[i].Show();
                    }

                    for (int i = 0; i < jts.Count; i++)
                    {
                        jts[i].gameObj.SetActive(true);
                    }
                }
                else
                {
                    for (int i = 0; i < skeletons.Count; i++)
                    {
                        skeletons[i].Hide();
                    }

                    for (int i = 0; i < jts.Count; i++)
                    {
                        jts[i].gameObj.SetActive(false);
                    }
                }

                //头部播放
                if (!info.GetIsLostTime() && headCfg != null)
                {
                    head.gameObj.SetActive(true);
                }
                else
                {
                    head.gameObj.SetActive(false);
                }

                //皇冠3秒播放
                if (!info.GetIsLostTime())
                {
                    // hat.timer stays non-null after it fires, so the hat shows only once per
                    // tracked stretch. Only losing tracking clears the timer and lets the hat show
                    // again.
                    if (hat.timer == null)
                    {
                        hat.gameObj.SetActive(true);

                        hat.timer = App.Ins.Mono.Call(3, () =>
                        {
                            hat.gameObj.SetActive(false);
                        });
                    }
                }
                else
                {
                    // 隐藏皇冠
                    if (hat.timer != null)
                    {
                        hat.timer.Cancel();
                    }
                    hat.timer = null;
                    hat.gameObj.gameObject.SetActive(false);
                }
            }

            // Yielding null resumes on the next frame, so the loop runs once per frame until Hide
            // stops the task.
            yield return null;
        }
    }

    /// <summary>
    /// 设置头部贴纸
    /// </summary>
    public void SetHead(PlayerEffectConfig cfg)
    {
        // The old sticker's reference is released, and every head loses its sprite, before the new
        // sprite loads. A null cfg just leaves the heads cleared.
        if (headCfg != null)
        {
            App.Ins.ResMgr.Unload(headCfg.Effect);
            Resources.UnloadUnusedAssets();
            GC.Collect();

            foreach (var item in allHeads)
            {
                item.Value.image.sprite = null;
            }
        }

        headCfg = cfg;

        if (headCfg != null)
        {
            // One Load takes one reference, shared by every head's Image, and the next call's
            // single Unload balances it.
            Sprite sprite = App.Ins.ResMgr.Load(headCfg.Effect, typeof(Sprite)) as Sprite;

            foreach (var item in allHeads)
            {
                item.Value.image.sprite = sprite;
            }
        }
    }

    /// <summary>
    /// 设置骨骼特效
    /// </summary>
    public void SetSkeleton(PlayerEffectConfig cfg)
    {
        // Every segment is first reset to the plain yellow style. A null cfg leaves that style,
        // and a non-null one overrides it below.
        foreach (List<Skeleton> ss in allSkeletons.Values)
        {
            for (int i = 0; i < ss.Count; i++)
            {
                ss[i].SetShader("Unlit/Color");
                ss[i].SetTexUV(1, 1);
                ss[i].SetColor(Color.yellow);
                ss[i].SetWidth(0.05f);
                ss[i].SetAnimMode(Skeleton.AnimMode.None);
            }
        }

        if (skeletonCfg != null)
        {
            App.Ins.ResMgr.Unload(skeletonCfg.Effect);
            Resources.UnloadUnusedAssets();
            GC.Collect();
        }

        skeletonCfg = cfg;

        if (skeletonCfg != null)
        {
            Texture texture = App.Ins.ResMgr.Load(skeletonCfg.Effect, typeof(Texture)) as Texture;

            foreach (List<Skeleton> ss in allSkeletons.Values)
            {
                for (int i = 0; i < ss.Count; i++)
                {
                    ss[i].SetShader("Mobile/Particles/Additive");
                    // The textured style uses a 1 by 4 UV setting, looping animation and a width
                    // of 0.5, ten times the plain 0.05.
                    ss[i].SetTexUV(1, 4);
                    ss[i].SetTex(texture);
                    ss[i].SetWidth(0.5f);
                    ss[i].SetAnimMode(Skeleton.AnimMode.Loop);
                }
            }
        }
    }

    /// <summary>
    /// 设置游戏渲染绘制目标
    /// </summary>
    public void SetDraw(RawImage draw)
    {
        this.draw = draw;
    }

    /// <summary>
    /// 启动帧刷新
    /// </summary>
    public void Start()
    {
        // The null check keeps repeated Start calls from launching a second OnFrame coroutine.
        // Stop clears frameTask so that Start can run again.
        if (frameTask == null)
        {
            frameTask = App.Ins.Mono.Call(OnFrame());
        }
    }

    /// <summary>
    /// 停止帧刷新
    /// </summary>
    public void Stop()
    {
        if (frameTask != null)
        {
            frameTask.Stop();
        }

        frameTask = null;
    }

    /// <summary>
    /// 显示玩家效果
    /// </summary>
    public void Show()
    {
        // Show starts Update only when no task is running. Create must already have run, or the
        // first lookup in Update throws.
        if (task == null)
        {
            task = App.Ins.Mono.Call(Update());
        }
    }

    /// <summary>
    /// 隐藏玩家效果
    /// </summary>
    public void Hide()
    {
        // Stopping the coroutine leaves every object in its last state, so everything is hidden
        // explicitly below.
        if (task != null)
        {
            task.Stop();
        }

        task = null;

        foreach (Head head in allHeads.Values)
        {
            head.gameObj.SetActive(false);
        }

        foreach (Hat hat in allHats.Values)
        {
            hat.gameObj.SetActive(false);
        }

        foreach (List<Joint> jts in allJoints.Values)
        {
            for (int j = 0; j < jts.Count; j++)
            {
                jts[j].gameObj.SetActive(false);
            }
        }

        foreach (List<Skeleton> skeletons in allSkeletons.Values)
        {
            for (int i = 0; i < skeletons.Count; i++)
            {
                skeletons[i].Hide();
            }
        }
    }

    // 从p1到p2，p1指向p2为角度
    public float PointToAngle(Vector2 p1, Vector2 p2)
    {
        Vector2 temp;
        temp.x = p2.x - p1.x;
        temp.y = p2.y - p1.y;
        // Returns degrees counterclockwise from the positive x axis, so a move from (0,0) to (0,1)
        // gives 90.
        return Mathf.Atan2(temp.y, temp.x) * 180 / Mathf.PI;
    }

    // 180度换算为360度
    public float Angle180To360(float angle)
    {
        // Atan2 yields values up to 180 in either direction. Negative values get 360 added, so -90
        // becomes 270.
        if (angle >= 0 && angle <= 180)
        {
            return angle;
        }

        return 360 + angle;
    }

    // 准确定位点
    public Vector2 ParsePos(Vector3 pos, int width, int height)
    {
        // With a 720x1280 device and a 1080x1920 screen, (360, 640) maps to (540, 960). The z of
        // pos is ignored. A zero width or height gives infinite or NaN values, because the
        // division is done in floats.
        float x = pos.x / width;
        float y = pos.y / height;
        float sx = x * Screen.width;
        float sy = y * Screen.height;
        return new Vector2(sx, sy);
    }

    /// <summary>
    /// 刷新到RawImage
    /// </summary>
    private IEnumerator OnFrame()
    {
        WaitForEndOfFrame yielder = new WaitForEndOfFrame();

        while (true)
        {
            //协程等待渲染结束
            yield return yielder;

            RenderTexture act = RenderTexture.active;
            RenderTexture cam = camera.targetTexture;

            // The render target is swapped only for this Render call and then restored, so the
            // camera's usual target and the active texture are unaffected for the rest of the
            // frame.
            RenderTexture.active = targetRT;
            camera.targetTexture = targetRT;
            camera.Render();

            //绘制到UGUI
            if (draw != null)
            {
                // The RawImage shows targetRT itself rather than a copy, so it always displays the
                // latest render.
                draw.texture = targetRT;
            }

            camera.targetTexture = cam;
            RenderTexture.active = act;
        }
    }
}

public class Joint
{
    public GameObject gameObj;
    public Vector2 pos;
    public Vector2 screenPos;
    public Vector2 uiPos;
}

public class Hat
{
    public GameObject gameObj;
    public RectTransform transform;
    public Timer timer;
    public List<GameObject> orders = new List<GameObject>();
}

public class Head
{
    public GameObject gameObj;
    public RectTransform transform;
    public Image image;
}
