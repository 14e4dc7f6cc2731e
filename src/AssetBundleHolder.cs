/*
 * Keeps one AssetBundleInfo per bundle name, each with a reference count, and builds the entries
 * from the manifest that Init loads from StreamingAssets. Load and LoadAsync register a bundle and
 * every dependency the manifest lists, add a reference to each and open them. Unload drops those
 * references again, and a bundle is unloaded and forgotten once its count reaches zero. Init must
 * finish before any other call, since they all read manifest.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AssetBundleHolder
{
    public AssetBundleManifest manifest;
    public Dictionary<string, AssetBundleInfo> infoLookup = new Dictionary<string, AssetBundleInfo>();

    public IEnumerator Init()
    {
        // Load the manifest
        var manifestABReq = AssetBundle.LoadFromFileAsync(Application.streamingAssetsPath + "/AssetBundles/AssetBundles");
        while (!manifestABReq.isDone)
        {
            yield return null;
        }

        var manifestAB = manifestABReq.assetBundle;
        var assetRequest = manifestAB.LoadAssetAsync<AssetBundleManifest>("AssetBundleManifest");
        while (!assetRequest.isDone)
        {
            yield return null;
        }
        manifest = assetRequest.asset as AssetBundleManifest;

        // The shader bundle's request is awaited but the bundle is neither stored nor entered in
        // infoLookup, so Unload never counts it down.
        var shaderABReq = AssetBundle.LoadFromFileAsync(Application.streamingAssetsPath + "/AssetBundles/shader");
        while (!shaderABReq.isDone)
        {
            yield return null;
        }
    }

    private AssetBundleInfo Add(string name)
    {
        AssetBundleInfo abInfo;
        // The recursion through Add registers each dependency, with its own dependency list,
        // before the bundle itself is stored. A name that is already known returns its existing
        // entry without reading the manifest again.
        if (!infoLookup.TryGetValue(name, out abInfo))
        {
            abInfo = new AssetBundleInfo();
            abInfo.name = name;

            var deps = manifest.GetAllDependencies(name);
            for (int i = 0; i < deps.Length; ++i)
            {
                abInfo.dependencies.Add(Add(deps[i]));
            }

            infoLookup.Add(name, abInfo);
        }

        return abInfo;
    }

    // Load the asset with Assets/xxx/xxx.extension 
    public AssetBundleInfo Load(string name)
    {
        var depInfo = Add(name);
        for (int i = 0; i < depInfo.dependencies.Count; ++i)
        {
            depInfo.dependencies[i].refs++;
            depInfo.dependencies[i].Load();
        }

        depInfo.refs++;
        depInfo.Load();

        return depInfo;
    }

    public AssetBundleInfo LoadAsync(string name)
    {
        var depInfo = Add(name);
        for (int i = 0; i < depInfo.dependencies.Count; ++i)
        {
            depInfo.dependencies[i].refs++;
            depInfo.dependencies[i].LoadAsync();
        }

        depInfo.refs++;
        depInfo.LoadAsync();

        return depInfo;
    }

    // Unload the asset with Assets/xxx/xxx.extension
    public void Unload(string name)
    {
        var deps = manifest.GetAllDependencies(name);
        for (int i = 0; i < deps.Length; ++i)
        {
            UnloadInternal(deps[i]);
        }

        UnloadInternal(name);
    }

    private void UnloadInternal(string name)
    {
        AssetBundleInfo ab;
        if (infoLookup.TryGetValue(name, out ab))
        {
            ab.refs--;

            // A name missing from infoLookup is ignored, so an extra Unload does nothing. For
            // example, a bundle loaded twice has refs 2: the first Unload leaves 1, and the second
            // unloads it and removes the entry.
            if (ab.refs <= 0)
            {
                ab.Unload();
                infoLookup.Remove(name);
            }
        }
    }
}
