/*
 * Runs as the one MonoBehaviour that owns every subsystem and drives it. Awake publishes the
 * instance in Ins, and other classes reach the managers through App.Ins. Start is a coroutine that
 * initialises the subsystems in a fixed order, waits for the asset bundle manifest when
 * assetBundle is set, then starts the services and shows MainPanel2. Update and OnGUI do nothing
 * until inited is set at the end of Start, so per-frame work never reaches a half-initialised
 * subsystem.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class App : MonoBehaviour
{
    private bool inited;

    public static App Ins;

    public bool test;
    public bool console;
    public bool update;
    public bool assetBundle;

    public string channelId = "vallanix";

    public int version;
    public Messenger Msg = new Messenger();
    public MyBugly Bugly = new MyBugly();
    public MyUmeng Umeng = new MyUmeng();
    public MonoDispatcher Mono = new MonoDispatcher();
    public Console Console = new Console();
    public Orientation Orientation = new Orientation();
    public ImiPhone Phone = new ImiPhone();

    public ServiceManager ServiceMgr = new ServiceManager();

    public ResourceManager ResMgr = new ResourceManager();
    public AssetBundleHolder ABHolder = new AssetBundleHolder();
    public AssetBundleManager ABMgr = new AssetBundleManager();

    public ConfigManager CfgMgr = new ConfigManager();

    public ToastManager ToastMgr = new ToastManager();
    public PanelManager PanelMgr = new PanelManager();
    public WebCam WebCam = new WebCam();
    public Replay Replay = new Replay();

    public ImiDecive Device = new ImiDecive();
    public IMIPlayerManager PlayerMgr = new IMIPlayerManager();
    public PlayerDetecter PlayerDetecter = new PlayerDetecter();
    public PlayerRenderer PlayerRenderer = new PlayerRenderer();

    public UpdateManager UpdateMgr = new UpdateManager();

    public AndroidUtils AndroidUtils = new AndroidUtils();
    public AudioManager AudioMgr = new AudioManager();

    private void Awake()
    {
        Ins = this;
    }

    private IEnumerator Start()
    {
        UpdateMgr.Init(version);

        AndroidUtils.Init();

        if (console)
        {
            Console.Start();
        }

        Bugly.Init();

        Umeng.Init(channelId);

        Mono.Init(this);
        Orientation.Start();
        Phone.Start();
        if (assetBundle)
        {
            // Start resumes only after the holder's coroutine finishes, so the manifest is set
            // before anything later asks ABHolder for a bundle, since its lookups read the
            // manifest.
            yield return ABHolder.Init();
        }
        CfgMgr.LoadAll();
        ToastMgr.Init();
        PanelMgr.Init();
        WebCam.Init();
        PlayerDetecter.Init();
        PlayerMgr.Init();
        PlayerRenderer.Init();
        Replay.Init();

        ServiceMgr.Start<QuitChecker>();
        ServiceMgr.Start<ImiPhoneHandler>();
        if (update)
        {
            ServiceMgr.Start<UpdateHandler>();
        }
        else
        {
            // With updates off, the update manager is marked done here, because no UpdateHandler
            // will start it.
            UpdateMgr.done = true;
        }

        PanelMgr.Show<MainPanel2>();

        inited = true;
    }

    // Update is called once per frame
    void Update()
    {
        // Frames are skipped until Start finishes, and Start can span several frames while it
        // waits on the bundle load.
        if (!inited)
        {
            return;
        }

        Mono.Update();
        Orientation.Update();
        ServiceMgr.Update();

        ToastMgr.Update();
        PanelMgr.Update();

        if (console)
        {
            Console.Update();
        }
    }

    private void OnGUI()
    {
        if (!inited)
        {
            return;
        }

        if (console)
        {
            Console.OnGUI();
        }

        if (test)
        {
            // Each button is half the screen width minus 100 wide and 300 high; on a
            // 1080-pixel-wide screen that is 440. Only Test1 acts: it clears all panels and opens
            // PlayingPanel1, and the other three results are ignored.
            if (GUI.Button(new Rect(50, 50, Screen.width / 2 - 100, 300), "Test1"))
            {
                PanelMgr.DestroyAll();
                PanelMgr.Show<PlayingPanel1>();
            }
            GUI.Button(new Rect(Screen.width / 2 + 50, 50, Screen.width / 2 - 100, 300), "Test2");
            GUI.Button(new Rect(Screen.width / 2 + 50, 400, Screen.width / 2 - 100, 300), "Test3");
            GUI.Button(new Rect(50, 400, Screen.width / 2 - 100, 300), "Test4");
        }
    }
}
