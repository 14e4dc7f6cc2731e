// Stand-in for the Unity player loop, and the host's side of it (frames, input, taps, the screen).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    internal static class Engine
    {
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<AudioSource> audioSources = new List<AudioSource>();
        private static readonly List<Object> toDestroy = new List<Object>();
        private static readonly ConcurrentQueue<Action> mainThread = new ConcurrentQueue<Action>();

        /// <summary>Runs work on the main thread at the start of the next frame.</summary>
        internal static void Post(Action action) => mainThread.Enqueue(action);

        internal static void Destroy(Object obj)
        {
            if (obj != null) toDestroy.Add(obj);
        }

        internal static object Call(MonoBehaviour b, string method, params object[] args)
        {
            MethodInfo m = b.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (m == null || m.GetParameters().Length != args.Length) return null;
            try
            {
                return m.Invoke(b, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        private static List<MonoBehaviour> Live() => behaviours.Where(b => b.isActiveAndEnabled && b.awoken).ToList();

        internal static void Frame(float dt)
        {
            Time.deltaTime = dt;
            Time.time += dt;
            Time.frameCount++;
            while (mainThread.TryDequeue(out Action a))
            {
                try { a(); } catch (Exception e) { Debug.LogException(e); }
            }
            foreach (AudioSource s in audioSources.ToList()) s.Advance(dt);

            foreach (MonoBehaviour b in Live())
            {
                if (b.started) continue;
                b.started = true;
                if (Call(b, "Start") is System.Collections.IEnumerator routine) b.StartCoroutine(routine);
            }
            foreach (MonoBehaviour b in Live()) if (b.started) Call(b, "Update");
            RunCoroutines(false);

            GUI.drawn.Clear();
            // Called once a frame here; Unity calls OnGUI several times a frame, once for each GUI
            // event such as layout and repaint.
            foreach (MonoBehaviour b in Live()) Call(b, "OnGUI");
            GUI.tapped = null;

            RunCoroutines(true);
            Input.keysUp.Clear();
            DestroyPending();
        }

        private static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine c in coroutines.ToList())
            {
                // Coroutines also stop here when their behaviour is disabled; in Unity only
                // deactivating or destroying its object stops them.
                if (c.done || c.owner == null || !c.owner.isActiveAndEnabled) { c.done = true; continue; }
                if (c.Ready(endOfFrame)) c.Advance(endOfFrame);
            }
            coroutines.RemoveAll(c => c.done);
        }

        private static void DestroyPending()
        {
            List<Object> list = toDestroy.ToList();
            toDestroy.Clear();
            foreach (Object o in list)
            {
                if (o.destroyed) continue;
                if (o is GameObject go) DestroyTree(go);
                else if (o is Component c)
                {
                    c.destroyed = true;
                    c.gameObject.components.Remove(c);
                    if (c is MonoBehaviour mb) behaviours.Remove(mb);
                }
                else o.destroyed = true;
            }
        }

        private static void DestroyTree(GameObject go)
        {
            foreach (Transform child in go.transform.children.ToList()) DestroyTree(child.gameObject);
            foreach (Component c in go.components)
            {
                // Only OnDestroy is called here; Unity calls OnDisable first on an enabled
                // behaviour of an active object.
                if (c is MonoBehaviour mb) { if (mb.awoken) Call(mb, "OnDestroy"); behaviours.Remove(mb); }
                if (c is AudioSource s) audioSources.Remove(s);
                c.destroyed = true;
            }
            if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
            roots.Remove(go);
            go.destroyed = true;
        }

        internal static void Broadcast(string method, params object[] args)
        {
            foreach (MonoBehaviour b in Live()) Call(b, method, args);
        }

        internal static void Clear()
        {
            roots.Clear();
            behaviours.Clear();
            coroutines.Clear();
            audioSources.Clear();
            toDestroy.Clear();
            while (mainThread.TryDequeue(out _)) { }
        }
    }

    /// <summary>
    /// The host's side of the stand-in: what Unity and the phone would do around the game's
    /// scripts. The example program and the tests drive the game through it.
    /// </summary>
    public static class Host
    {
        public const float FrameTime = 1f / 30f;

        /// <summary>Set by Application.Quit; the host ends its loop.</summary>
        public static bool quitRequested;

        /// <summary>The Android permissions the user has granted (Unity's Permission reads it).</summary>
        public static readonly HashSet<string> grantedPermissions = new HashSet<string>();

        /// <summary>A fresh, empty scene; Application's folders under dataRoot.</summary>
        public static void Reset(string dataRoot)
        {
            Engine.Clear();
            Time.Reset();
            Input.Reset();
            GUI.drawn.Clear();
            GUI.tapped = null;
            quitRequested = false;
            grantedPermissions.Clear();
            grantedPermissions.Add(Android.Permission.Camera);
            grantedPermissions.Add(Android.Permission.Microphone);
            Microphone.recording = false;
            AssetBundle.loaded.Clear();
            SceneManagement.SceneManager.Reset();
            Application.Reset(dataRoot);
        }

        public static void Step() => Engine.Frame(FrameTime);

        /// <summary>Runs frames for seconds of game time; with wallClock, a frame time of real time passes with each, as for a player.</summary>
        public static void Run(float seconds, bool wallClock = false)
        {
            int frames = (int)Math.Round(seconds / FrameTime);
            for (int i = 0; i < frames && !quitRequested; i++)
            {
                Step();
                if (wallClock) System.Threading.Thread.Sleep(TimeSpan.FromSeconds(FrameTime));
            }
        }

        /// <summary>A key released in the next frame (Input.GetKeyUp).</summary>
        public static void KeyUp(KeyCode key) => Input.keysUp.Add(key);

        public static void SetGravity(float x, float y) => Input.gyro.gravity = new Vector3(x, y, 0);

        /// <summary>Taps an active Button or Toggle by its path from a root.</summary>
        public static void Tap(string path)
        {
            GameObject go = GameObject.Find(path);
            IPointerClickHandler handler = go == null ? null : go.components.OfType<IPointerClickHandler>().FirstOrDefault();
            if (handler == null) throw new InvalidOperationException("Nothing to tap at " + path);
            handler.OnPointerClick(new PointerEventData());
        }

        /// <summary>The IMGUI button with this label reports a click in the next frame.</summary>
        public static void TapGUI(string label) => GUI.tapped = label;

        public static void Pause(bool paused) => Engine.Broadcast("OnApplicationPause", paused);

        public static void Quit() => Engine.Broadcast("OnApplicationQuit");

        /// <summary>What is shown: the active objects under App/UI/Canvas with their texts, sprites, fill and toggles, then the IMGUI labels and buttons.</summary>
        public static string Screen()
        {
            StringBuilder sb = new StringBuilder();
            GameObject go = GameObject.Find("App/UI/Canvas");
            if (go != null) Dump(go.transform, "", sb);
            foreach (string line in GUI.drawn) sb.AppendLine(line);
            return sb.ToString();
        }

        private static void Dump(Transform t, string path, StringBuilder sb)
        {
            foreach (Transform c in t.children)
            {
                if (!c.gameObject.activeSelf) continue;
                string p = path + c.gameObject.name;
                sb.Append(p);
                foreach (Component comp in c.gameObject.components)
                {
                    if (comp is UI.Text text) sb.Append(" text=\"").Append(text.text).Append('"');
                    if (comp is UI.Image image)
                    {
                        if (image.sprite != null) sb.Append(" sprite=").Append(image.sprite.name);
                        if (image.fillAmount < 1) sb.Append(" fill=").Append(image.fillAmount.ToString("0.00"));
                    }
                    if (comp is UI.Toggle toggle) sb.Append(toggle.isOn ? " [on]" : " [off]");
                    if (comp is UI.Button) sb.Append(" [button]");
                }
                sb.AppendLine();
                Dump(c, p + "/", sb);
            }
        }
    }

    public static class Time
    {
        private static readonly System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static int frameCount { get; internal set; }
        public static float realtimeSinceStartup => (float)clock.Elapsed.TotalSeconds;
        internal static void Reset() { time = 0; deltaTime = 0; frameCount = 0; }
    }

    public enum KeyCode { Escape = 27 }

    public class Gyroscope
    {
        public bool enabled;
        public Vector3 gravity = new Vector3(0, -1, 0);
    }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> keysUp = new HashSet<KeyCode>();
        public static Gyroscope gyro { get; private set; } = new Gyroscope();
        public static bool GetKeyUp(KeyCode key) => keysUp.Contains(key);
        internal static void Reset() { keysUp.Clear(); gyro = new Gyroscope(); }
    }

    public static class GUI
    {
        internal static readonly List<string> drawn = new List<string>();
        internal static string tapped;

        /// <summary>
        /// There is no hit test on position in this stub: a button reports a click only when
        /// Host.TapGUI named its label, and only once.
        /// </summary>
        public static bool Button(Rect position, string text)
        {
            drawn.Add("GUI button: " + text);
            if (tapped != text) return false;
            tapped = null;
            return true;
        }

        public static void Label(Rect position, string text) => drawn.Add("GUI label: " + text);
    }

    public enum LogType { Error = 0, Assert = 1, Log = 3, Exception = 4 }

    public static class Debug
    {
        private static readonly object sync = new object();

        /// <summary>
        /// Log and LogError pass an empty stack trace to the log events here, where Unity normally
        /// passes the calling stack.
        /// </summary>
        public static void Log(object message) => Write(LogType.Log, message?.ToString() ?? "Null", "");
        public static void LogError(object message) => Write(LogType.Error, message?.ToString() ?? "Null", "");
        public static void LogException(Exception exception) =>
            Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "");

        private static void Write(LogType type, string message, string stackTrace)
        {
            lock (sync)
            {
                System.Console.Out.WriteLine(type == LogType.Log ? message : type + ": " + message);
                System.Console.Out.Flush();
            }
            Application.RaiseLog(message, stackTrace, type);
        }
    }

    public enum RuntimePlatform { IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        public static event LogCallback logMessageReceivedThreaded;

        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static string dataPath { get; private set; }
        public static string streamingAssetsPath => dataPath + "/StreamingAssets";
        public static string persistentDataPath { get; private set; }
        public static string temporaryCachePath { get; private set; }

        /// <summary>
        /// Only sets the flag here, so OnApplicationQuit is not sent, where Unity sends it before
        /// closing; Host.Quit sends it separately.
        /// </summary>
        public static void Quit() => Host.quitRequested = true;

        internal static void Reset(string root)
        {
            logMessageReceived = null;
            logMessageReceivedThreaded = null;
            root = Path.GetFullPath(root);
            dataPath = root + "/Data";
            persistentDataPath = root + "/persistent";
            temporaryCachePath = root + "/cache";
            foreach (string d in new[] { streamingAssetsPath, persistentDataPath, temporaryCachePath }) Directory.CreateDirectory(d);
        }

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            logMessageReceivedThreaded?.Invoke(condition, stackTrace, type);
            logMessageReceived?.Invoke(condition, stackTrace, type);
        }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Screen
    {
        /// <summary>
        /// A fixed 720 by 1280 here; Unity gives the device's screen size.
        /// </summary>
        public static int width => 720;
        public static int height => 1280;
        /// <summary>
        /// Setting it changes nothing in this stub; Unity uses it to keep the screen on or let it
        /// dim.
        /// </summary>
        public static int sleepTimeout = SleepTimeout.SystemSetting;
    }
}
