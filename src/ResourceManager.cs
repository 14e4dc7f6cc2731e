/*
 * Caches Resources assets by path with a reference count. Load and LoadAsync each add one
 * reference and share a single AssetInfo per path. Unload removes one reference, and when the
 * count reaches zero it releases the asset and drops the entry. AssetInfo implements IEnumerator
 * so a coroutine can yield the object LoadAsync returns, and MoveNext keeps the coroutine waiting
 * until the state is Loaded.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ResourceManager
{
    public Dictionary<string, AssetInfo> infoLookup = new Dictionary<string, AssetInfo>();

    private AssetInfo Add(string path, Type type)
    {
        AssetInfo info;

        // The first request for a path fixes its type. Later calls with another type reuse the
        // existing entry unchanged.
        if (!infoLookup.TryGetValue(path, out info))
        {
            info = new AssetInfo();
            info.path = path;
            info.type = type;
            infoLookup.Add(path, info);
        }

        return info;
    }

    public UnityEngine.Object Load(string path, Type type)
    {
        AssetInfo info = Add(path, type);
        info.refs++;
        info.Load();
        return info.asset;
    }

    public AssetInfo LoadAsync(string path, Type type)
    {
        AssetInfo info = Add(path, type);
        info.refs++;
        info.LoadAsync();
        return info;
    }

    public void Unload(string path)
    {
        AssetInfo info;

        if (infoLookup.TryGetValue(path, out info))
        {
            info.refs--;

            // An unknown path is ignored. When refs falls to zero or below, the asset is unloaded
            // once and the entry removed, so the next Load starts fresh.
            if (info.refs <= 0)
            {
                info.Unload();
                infoLookup.Remove(path);
            }
        }
    }

    public class AssetInfo : IEnumerator
    {
        public string path;
        public Type type;
        public UnityEngine.Object asset;
        public AssetState state;
        public int refs;
        public Action<UnityEngine.Object> onComplete;

        public void Load()
        {
            // A load that has not finished hits Resources; later calls reuse the cached asset.
            if (state != AssetState.Loaded)
            {
                // If an async load for this entry is still running, LoadTask later overwrites
                // asset and runs onComplete.
                asset = Resources.Load(path, type);
            }

            state = AssetState.Loaded;
        }

        public void LoadAsync()
        {
            // Only a first load starts LoadTask; an asset that is loading or loaded keeps its state.
            if (state == AssetState.None)
            {
                App.Ins.Mono.Call(LoadTask());
                state = AssetState.Loading;
            }
        }

        public IEnumerator LoadTask()
        {
            ResourceRequest request = Resources.LoadAsync(path, type);

            while (!request.isDone)
            {
                yield return null;
            }

            asset = request.asset;
            state = AssetState.Loaded;

            if (onComplete != null)
            {
                onComplete(asset);
            }
        }

        /// <summary>
        /// prefab使用DestroyImmediate会引起人为销毁，最终导致只能卸载dependencies和scene
        /// </summary>
        public void Unload()
        {
            if (state == AssetState.Loaded)
            {
                // Non-prefab assets are released directly. Prefabs are left to the
                // UnloadUnusedAssets sweep below, which runs even when nothing was loaded.
                if (type != typeof(GameObject))
                {
                    Resources.UnloadAsset(asset);
                }
                state = AssetState.None;
            }

            Resources.UnloadUnusedAssets();
            GC.Collect();
        }

        public object Current
        {
            get
            {
                return this.asset;
            }
        }

        public bool MoveNext()
        {
            return state != AssetState.Loaded;
        }

        public void Reset() { }
    }

    public enum AssetState
    {
        None,
        Loading,
        Loaded,
    }
}
