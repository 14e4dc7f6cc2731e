using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 记录AB包当前的状态和依赖
/// </summary>
public class AssetBundleInfo
{
    public string name;
    public AssetBundle assetBundle;
    public int refs = 0;
    public List<AssetBundleInfo> dependencies = new List<AssetBundleInfo>();
    public AssetBundleCreateRequest request;
    public AssetBundleState state = AssetBundleState.None;

    public void Load()
    {
        // Opens only from the None state, so a bundle that is already loading or loaded is never
        // opened twice. A bundle that is still loading is finished at once: taking the request's
        // bundle before it is done stalls until it is loaded.
        if (state == AssetBundleState.None)
        {
            assetBundle = AssetBundle.LoadFromFile(Application.streamingAssetsPath + "/AssetBundles/" + name);
            state = AssetBundleState.Loaded;
        }
        else if (state == AssetBundleState.Loading)
        {
            assetBundle = request.assetBundle;
            state = AssetBundleState.Loaded;
        }
    }

    /// <summary>
    /// The coroutine moves state to Loaded once the request finishes, unless a Load or Unload has
    /// finished it first. Callers poll state to wait for it.
    /// </summary>
    public void LoadAsync()
    {
        if (state == AssetBundleState.None)
        {
            request = AssetBundle.LoadFromFileAsync(Application.streamingAssetsPath + "/AssetBundles/" + name);
            App.Ins.Mono.Call(LoadAsyncTask());

            state = AssetBundleState.Loading;
        }
    }

    public IEnumerator LoadAsyncTask()
    {
        while (!request.isDone)
        {
            yield return null;
        }

        if (state != AssetBundleState.Loading)
        {
            yield break;
        }

        assetBundle = request.assetBundle;

        state = AssetBundleState.Loaded;
    }

    // Unload the asset
    public void Unload()
    {
        // A bundle that is still loading is finished first, so that it is unloaded too. Unload(true)
        // also destroys objects loaded from it. Unused assets are freed and a GC is forced on every
        // call.
        if (state == AssetBundleState.Loading)
        {
            Load();
        }

        if (state == AssetBundleState.Loaded)
        {
            assetBundle.Unload(true);
            state = AssetBundleState.None;
        }

        Resources.UnloadUnusedAssets();
        GC.Collect();
    }
}
