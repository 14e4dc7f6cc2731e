/*
 * Builds the object tree App expects: App/UI/Canvas/Panel with Full, Popup and Top under it (the
 * PanelLevel names), Toast beside Panel, and PlayerEffect and PlayerDetect with their cameras and
 * raw images. App is then added and the options are copied into its fields. Before building, Build
 * resets Host and the phone helper and sets the native pose to zero people. SetPose passes each
 * later pose on to the native library.
 */
using System;
using System.Runtime.InteropServices;
using com.vallanix.skeleton;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The host's part that Unity would do: builds the scene objects App looks up, adds App with its
/// inspector fields, and passes the device inputs that the stand-ins take. The tests use it too.
/// </summary>
public static class Scene
{
    public class Options
    {
        public bool update, test, console, assetBundle;
        public int version = 1;
        public string channelId = "vallanix";
        /// <summary>
        /// server and dataRoot stay null unless given. Build then keeps App's own update root and
        /// uses a motion-camera folder under the temp path.
        /// </summary>
        public string server;
        public string dataRoot;
    }

    /// <summary>
    /// setPose is bound to native-lib-kw at its first call, which Build makes through SetPose, so
    /// the first Build fails if that library can't be loaded.
    /// </summary>
    [DllImport("native-lib-kw")]
    static extern void setPose(int num, float[] points, int width, int height, int orientation);

    public static App Build(Options options)
    {
        // With no --data on Linux this gives, for example, /tmp/motion-camera.
        string dataRoot = options.dataRoot ?? System.IO.Path.Combine(System.IO.Path.GetTempPath(), "motion-camera");
        Host.Reset(dataRoot);
        ImiUDPGameSearcherHelper.Reset();
        SetPose(0, new float[0], 0, 0, 0);

        GameObject app = new GameObject("App");
        // Node returns the child it creates, so the calls nest from the inside out and panel ends
        // up as App/UI/Canvas/Panel.
        GameObject panel = Node("Panel", Node("Canvas", Node("UI", app)));
        Node("Full", panel);
        Node("Popup", panel);
        Node("Top", panel);
        // Toast is parented to Canvas, beside Panel rather than under it.
        Node("Toast", panel.transform.parent.gameObject);
        GameObject effect = Node("PlayerEffect", app);
        GameObject effectCanvas = Node("Canvas", effect);
        effectCanvas.AddComponent<Canvas>();
        Node("RawImage", effectCanvas).AddComponent<RawImage>();
        Node("Camera", effect).AddComponent<Camera>();
        GameObject detect = Node("PlayerDetect", app);
        Node("Camera", detect).AddComponent<Camera>();
        Node("RawImage", Node("Canvas", detect)).AddComponent<RawImage>();

        App component = app.AddComponent<App>();
        app.AddComponent<DontDestroyOnLoad>();
        app.AddComponent<UmengAndroidLifeCycleCallBack>();
        // The inspector fields are set from options only after App has been added.
        component.update = options.update;
        component.version = options.version;
        component.test = options.test;
        component.console = options.console;
        component.assetBundle = options.assetBundle;
        component.channelId = options.channelId;
        // Without --server, UpdateMgr.root keeps the value App gave it.
        if (options.server != null) component.UpdateMgr.root = options.server;
        // The gallery path is made absolute under the data root, for example
        // /tmp/motion-camera/DCIM/Camera/酷玩.
        component.Replay.gallery = System.IO.Path.GetFullPath(System.IO.Path.Combine(dataRoot, "DCIM/Camera/酷玩"));
        return component;
    }

    static GameObject Node(string name, GameObject parent)
    {
        // Every node gets a RectTransform, the transform UI objects use.
        GameObject go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent.transform);
        return go;
    }

    /// <summary>The pose the detector sees: num people, 28 floats (14 x,y points) each.</summary>
    public static void SetPose(int num, float[] points, int width, int height, int orientation)
    {
        setPose(num, points, width, height, orientation);
    }
}
