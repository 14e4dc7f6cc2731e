/*
 * Turns paths relative to baseDir into bundle names and loads assets or scenes from those bundles
 * through App.Ins.ABHolder. Each bundle name is baseDir plus the path, with backslashes turned to
 * slashes and the whole name lowercased. The asset or scene inside is named by the file name
 * without its extension. The async forms run a coroutine on App.Ins.Mono and return a request that
 * another coroutine can yield until it is done.
 */
using System;
using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

public class AssetBundleManager
{
    public string baseDir = "Assets/HotFix";

    /// <summary>
    /// 本地同步加载
    /// </summary>
    /// <param name="path"></param>
    /// <param name="type"></param>
    /// <returns></returns>
    public UnityEngine.Object Load(string path, Type type)
    {
        var fullPath = baseDir + "/" + path;
        // For example, "UI\Main.prefab" gives the bundle name "assets/hotfix/ui/main.prefab" and
        // the asset name "Main".
        var abName = fullPath.Replace("\\", "/").ToLower();
        var ab = App.Ins.ABHolder.Load(abName);
        return ab.assetBundle.LoadAsset(Path.GetFileNameWithoutExtension(fullPath), type);
    }

    /// <summary>
    /// 本地异步加载
    /// </summary>
    /// <param name="path"></param>
    /// <param name="type"></param>
    /// <returns></returns>
    public AssetRequest LoadAsync(string path, Type type)
    {
        AssetRequest request = new AssetRequest()
        {
            path = path,
            type = type,
        };

        request.Load();

        return request;
    }

    public class AssetRequest : IEnumerator
    {
        public string path;
        public Type type;
        public UnityEngine.Object asset;

        public bool done = false;
        public Action<UnityEngine.Object> onComplete;

        public void Load()
        {
            App.Ins.Mono.Call(LoadTask());
        }

        public IEnumerator LoadTask()
        {
            var fullPath = App.Ins.ABMgr.baseDir + "/" + path;
            var abName = fullPath.Replace("\\", "/").ToLower();
            // ABHolder.Load, not LoadAsync, is called here, and it moves the bundle and each
            // dependency from None or Loading to Loaded. These waits therefore end on the first
            // check, and only the asset read below spans frames.
            var info = App.Ins.ABHolder.Load(abName);
            for (int i = 0; i < info.dependencies.Count; i++)
            {
                while (info.dependencies[i].state != AssetBundleState.Loaded)
                {
                    yield return null;
                }
            }

            while (info.state != AssetBundleState.Loaded)
            {
                yield return null;
            }

            var request = info.assetBundle.LoadAssetAsync(Path.GetFileNameWithoutExtension(fullPath), type);
            while (!request.isDone)
            {
                yield return null;
            }
            asset = request.asset;

            done = true;

            if (onComplete != null)
            {
                onComplete(asset);
            }
        }

        public object Current
        {
            get { return asset; }
        }

        /// <summary>
        /// Returns true until done is set, so a coroutine yielding this request resumes only after
        /// asset is stored and onComplete has run.
        /// </summary>
        public bool MoveNext()
        {
            return !done;
        }

        public void Reset()
        {
        }
    }

    /// <summary>
    /// 本地同步加载
    /// </summary>
    /// <param name="path"></param>
    public void LoadScene(string path)
    {
        var fullPath = baseDir + "/" + path;
        var abName = fullPath.Replace("\\", "/").ToLower();
        // The bundle has to be open before SceneManager can find a scene stored in it; the
        // returned info itself is not used.
        var ab = App.Ins.ABHolder.Load(abName);

        SceneManager.LoadScene(Path.GetFileNameWithoutExtension(fullPath));
    }

    /// <summary>
    /// 本地异步加载
    /// </summary>
    /// <param name="path"></param>
    /// <returns></returns>
    public SceneRequest LoadSceneAsync(string path)
    {
        SceneRequest request = new SceneRequest()
        {
            path = path,
        };

        request.Load();

        return request;
    }

    public class SceneRequest : IEnumerator
    {
        public string path;

        public bool done = false;
        public Action onComplete;

        public void Load()
        {
            App.Ins.Mono.Call(LoadTask());
        }

        public IEnumerator LoadTask()
        {
            var fullPath = App.Ins.ABMgr.baseDir + "/" + path;
            var abName = fullPath.Replace("\\", "/").ToLower();
            var info = App.Ins.ABHolder.Load(abName);
            for (int i = 0; i < info.dependencies.Count; i++)
            {
                while (info.dependencies[i].state != AssetBundleState.Loaded)
                {
                    yield return null;
                }
            }

            while (info.state != AssetBundleState.Loaded)
            {
                yield return null;
            }

            var request = SceneManager.LoadSceneAsync(Path.GetFileNameWithoutExtension(fullPath));
            while (!request.isDone)
            {
                yield return null;
            }

            done = true;

            if (onComplete != null)
            {
                onComplete();
            }
        }

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return !done;
        }

        public void Reset()
        {
        }
    }

    /// <summary>
    /// 本地同步卸载
    /// </summary>
    /// <param name="path"></param>
    public void Unload(string path)
    {
        // Only the reference that ABHolder.Load added is dropped, and the bundle is freed when its
        // count reaches zero.
        var fullPath = baseDir + "/" + path;
        var abName = fullPath.Replace("\\", "/").ToLower();
        App.Ins.ABHolder.Unload(abName);
    }

    /// <summary>
    /// 本地同步卸载
    /// </summary>
    /// <param name="path"></param>
    public void UnloadScene(string path)
    {
        var fullPath = baseDir + "/" + path;
        var abName = fullPath.Replace("\\", "/").ToLower();
        App.Ins.ABHolder.Unload(abName);

        // The bundle is unloaded first, and then the asynchronous scene unload starts; it is not
        // awaited.
        SceneManager.UnloadSceneAsync(Path.GetFileNameWithoutExtension(fullPath));
    }
}
