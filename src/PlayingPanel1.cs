using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A state object shared with the playing fragments. It holds display flags, the head and skeleton
/// effect configs, and an elapsed-time callback driven by a coroutine.
/// </summary>
public class PlayingFragmentSetting
{
    public bool effect;
    public bool recordCtrl;
    public bool record;
    public int type;
    public PlayerEffectConfig head;
    public PlayerEffectConfig skeleton;
    public System.Action<float> onTimeDown;
    /// <summary>
    /// Handle of the running timer coroutine; null when none is running.
    /// </summary>
    public Task task;
    public float startTime;

    /// <summary>
    /// Clears the flags and effect configs and stops the timer. It does not touch onTimeDown or
    /// startTime.
    /// </summary>
    public void Reset()
    {
        effect = false;
        recordCtrl = false;
        record = false;
        type = 0;
        head = null;
        skeleton = null;
        StopTimeDown();
    }

    /// <summary>
    /// Always resets startTime, but starts a coroutine only if none is running, so a second call
    /// restarts the count without adding another task.
    /// </summary>
    public void StartTimeDown()
    {
        startTime = Time.time;
        if (task == null)
        {
            task = App.Ins.Mono.Call(TimeDownTask());
        }
    }

    public void StopTimeDown()
    {
        if (task != null)
        {
            task.Stop();
        }
        task = null;
    }

    /// <summary>
    /// Runs until stopped, passing the seconds elapsed since startTime to onTimeDown once per
    /// frame. The value counts up: started at Time.time 10, the call at 12.5 receives 2.5.
    /// </summary>
    System.Collections.IEnumerator TimeDownTask()
    {
        while (true)
        {
            float duration = Time.time - startTime;
            if (onTimeDown != null)
            {
                onTimeDown(duration);
            }
            yield return null;
        }
    }
}

public class PlayingPanel1 : BasePanel
{
    /// <summary>
    /// A single instance is passed to both orientation fragments, so its state carries over when
    /// they switch.
    /// </summary>
    public PlayingFragmentSetting setting = new PlayingFragmentSetting();
    public float startPlayingTime;

    /// <summary>
    /// Created lazily on the first frame of each orientation, then only shown or hidden after that.
    /// </summary>
    BaseFragment frag_v;
    BaseFragment frag_h;
    public override PanelLevel level => PanelLevel.Full;
    public override string path => "Prefabs/Panels/PlayingPanel1";

    public override void OnCreate()
    {
        base.OnCreate();
    }

    public override void OnShow(params object[] args)
    {
        base.OnShow(args);
        App.Ins.WebCam.Start();
        App.Ins.PlayerDetecter.Start();
        App.Ins.Device.Start();
        App.Ins.PlayerMgr.Start();
        // The renderer is created, started and then shown. OnHide hides and then stops it.
        App.Ins.PlayerRenderer.Create();
        App.Ins.PlayerRenderer.Start();
        App.Ins.PlayerRenderer.Show();
        App.Ins.PlayerRenderer.SetDraw(transform.Find("RawImage").GetComponent<RawImage>());
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        // Head and skeleton effects are cleared at show and again at hide.
        App.Ins.PlayerRenderer.SetHead(null);
        App.Ins.PlayerRenderer.SetSkeleton(null);
        startPlayingTime = Time.time;
        App.Ins.Umeng.Event(MyUMEvent.KW_Event_PageView, MyUMKey.KW_Key_Name, "游戏界面");
    }

    public override void OnHide()
    {
        base.OnHide();
        App.Ins.WebCam.Stop();
        App.Ins.PlayerDetecter.Stop();
        App.Ins.Device.Stop();
        App.Ins.PlayerMgr.Stop();
        App.Ins.PlayerRenderer.Hide();
        App.Ins.PlayerRenderer.Stop();
        App.Ins.PlayerRenderer.SetDraw(null);
        App.Ins.PlayerRenderer.SetHead(null);
        App.Ins.PlayerRenderer.SetSkeleton(null);
        App.Ins.Replay.Stop();
        Screen.sleepTimeout = SleepTimeout.SystemSetting;
        setting.Reset();
        // Truncated to whole minutes: 150 s gives 2 and is reported as "2分钟"; 45 s gives 0 and is
        // reported as the less-than-one-minute text.
        int gameTime = (int)((Time.time - startPlayingTime) / 60);
        App.Ins.Umeng.Event(MyUMEvent.KW_Event_Gaming, MyUMKey.KW_Key_UseTime, gameTime > 0 ? gameTime + "分钟" : "少于1分钟");
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
    }

    public override void OnUpdate()
    {
        base.OnUpdate();
        // Passed to both fragments. It destroys this panel and returns to MainPanel2.
        System.Action backAction = () =>
        {
            App.Ins.PanelMgr.Destroy(this);
            App.Ins.PanelMgr.Show<MainPanel2>();
        };
        // Rotations 0 and 2 use the vertical fragment, and 1 and 3 the horizontal one. Each frame
        // the wanted fragment is created or re-shown and the other is hidden if active. Other
        // values change nothing.
        switch (App.Ins.Orientation.rotation)
        {
            case 0:
            case 2:
                if (frag_v == null)
                {
                    frag_v = ShowFragment<PlayingFragment_Vertical>(null, setting, backAction);
                }
                else if (!frag_v.gameObject.activeSelf)
                {
                    frag_v.OnShow(setting, backAction);
                }
                if (frag_h != null && frag_h.gameObject.activeSelf)
                {
                    frag_h.OnHide();
                }
                break;
            case 1:
            case 3:
                if (frag_h == null)
                {
                    frag_h = ShowFragment<PlayingFragment_Horizontal>(null, setting, backAction);
                }
                else if (!frag_h.gameObject.activeSelf)
                {
                    frag_h.OnShow(setting, backAction);
                }
                if (frag_v != null && frag_v.gameObject.activeSelf)
                {
                    frag_v.OnHide();
                }
                break;
            default: break;
        }
    }
}
