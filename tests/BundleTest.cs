/*
 * Tests the app's asset-bundle path against bundles that each test writes into the streaming
 * assets folder, along with the Resources-style loader and the update download. StartWithBundles
 * writes a manifest bundle and five bundles: A, B and a level scene, each depending on common,
 * plus shader. It then starts the app with assetBundle set. The tests load and unload through
 * ABMgr and ABHolder and check reference counts, states and the lookup table. The last test serves
 * a changed file list from a local server and checks which files the update fetches.
 */
using System;
using System.Collections;
using System.IO;
using System.IO.Compression;
using UnityEngine;
using Xunit;

public class BundleTest : AppTest
{
    /// <summary>
    /// ABMgr is given UI/A.prefab, and the tests expect that asset under this lowercased bundle
    /// name with the assets/hotfix/ prefix.
    /// </summary>
    const string A = "assets/hotfix/ui/a.prefab";
    const string B = "assets/hotfix/ui/b.prefab";

    /// <summary>A bundle in the stand-in's format (a zip of assets) in the streaming assets' AssetBundles folder.</summary>
    void Bundle(string name, params string[] fileAndContent)
    {
        // A name with slashes, as A and B have, becomes nested folders, which is why the parent
        // directory is created first.
        string path = Path.Combine(dataRoot, "Data/StreamingAssets/AssetBundles", name);
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        // fileAndContent holds pairs: each even item is an entry name, and the item after it is
        // that entry's text.
        using (ZipArchive zip = ZipFile.Open(path, ZipArchiveMode.Create))
            for (int i = 0; i < fileAndContent.Length; i += 2)
                using (StreamWriter w = new StreamWriter(zip.CreateEntry(fileAndContent[i]).Open()))
                    w.Write(fileAndContent[i + 1]);
    }

    App StartWithBundles()
    {
        // The manifest maps each bundle to the bundles it depends on: A, B and the scene need
        // common, while common and shader need nothing.
        Bundle("AssetBundles", "AssetBundleManifest.json",
            "{\"" + A + "\": [\"common\"], \"" + B + "\": [\"common\"], \"assets/hotfix/scenes/level.unity\": [\"common\"], \"common\": [], \"shader\": []}");
        Bundle("shader", "Standard.txt", "shader");
        Bundle("common", "Common.txt", "common");
        Bundle(A, "A.prefab", "{\"name\": \"A\", \"components\": [\"RectTransform\"]}");
        Bundle(B, "B.prefab", "{\"name\": \"B\", \"components\": [\"RectTransform\"]}");
        Bundle("assets/hotfix/scenes/level.unity", "Level.unity", "{\"name\": \"Level\", \"children\": [{\"name\": \"Ground\"}]}");
        return Start(new Scene.Options { assetBundle = true });
    }

    [Fact]
    public void StartsOverBundlesShowingTheSameScreen()
    {
        Start();
        Wait(1);
        string without = Screen();

        StartWithBundles();
        Wait(1);
        Assert.Equal(without, Screen());
        Assert.Contains("Full/MainPanel2(Clone)/dialog/LaunchFragment(Clone)", without);
        // The dependency list comes straight from the manifest written in StartWithBundles.
        Assert.Equal(new[] { "common" }, app.ABHolder.manifest.GetAllDependencies(A));
        Assert.False(Logged("Error"));
    }

    [Fact]
    public void LoadCountsDependenciesAndUnloadFreesThem()
    {
        StartWithBundles();
        Wait(1);
        GameObject a = (GameObject)app.ABMgr.Load("UI/A.prefab", typeof(GameObject));
        Assert.Equal("A", a.name);
        AssetBundleInfo infoA = app.ABHolder.infoLookup[A], common = app.ABHolder.infoLookup["common"];
        Assert.Equal(1, infoA.refs);
        Assert.Equal(1, common.refs);
        Assert.Equal(AssetBundleState.Loaded, common.state);

        app.ABMgr.Load("UI/B.prefab", typeof(GameObject));
        AssetBundleInfo infoB = app.ABHolder.infoLookup[B];
        Assert.Equal(2, common.refs);

        // With B still loaded, common keeps one reference and stays Loaded; only the second unload
        // drops it.
        app.ABMgr.Unload("UI/A.prefab");
        Assert.Equal(1, common.refs);
        Assert.Equal(AssetBundleState.Loaded, common.state);
        app.ABMgr.Unload("UI/B.prefab");
        // Nothing is left in the lookup, and every info the test kept reads None.
        Assert.Empty(app.ABHolder.infoLookup);
        Assert.Equal(AssetBundleState.None, infoA.state);
        Assert.Equal(AssetBundleState.None, infoB.state);
        Assert.Equal(AssetBundleState.None, common.state);
    }

    [Fact]
    public void LoadAndUnloadFinishABundleThatIsStillLoading()
    {
        StartWithBundles();
        Wait(1);
        app.ABHolder.LoadAsync(A);
        // The synchronous Load has to finish the A bundle whose async load is still running, and
        // return the asset at once.
        GameObject a = (GameObject)app.ABMgr.Load("UI/A.prefab", typeof(GameObject));
        Assert.Equal("A", a.name);

        AssetBundleInfo infoB = app.ABHolder.LoadAsync(B);
        // B is unloaded before its async load ends; after the wait, its entry is gone and no
        // bundle is left on its info.
        app.ABHolder.Unload(B);
        Wait(0.2f);
        Assert.False(app.ABHolder.infoLookup.ContainsKey(B));
        Assert.Equal(AssetBundleState.None, infoB.state);
        // This compares with == rather than Assert.Null, so the check goes through the equality
        // operator of the bundle's type.
        Assert.True(infoB.assetBundle == null);
    }

    [Fact]
    public void LoadsAnAssetAndASceneAsyncAndUnloadsTheScene()
    {
        StartWithBundles();
        Wait(1);
        AssetBundleManager.AssetRequest asset = app.ABMgr.LoadAsync("UI/A.prefab", typeof(GameObject));
        StepUntil(() => asset.done);
        Assert.Equal("A", asset.asset.name);

        AssetBundleManager.SceneRequest scene = app.ABMgr.LoadSceneAsync("Scenes/Level.unity");
        StepUntil(() => scene.done);
        Assert.True(scene.done);
        Assert.NotNull(GameObject.Find("Level/Ground"));
        // The scene is added beside the app, so the main panel remains after Level loads.
        Assert.NotNull(GameObject.Find("App/UI/Canvas/Panel/Full/MainPanel2(Clone)"));

        app.ABMgr.UnloadScene("Scenes/Level.unity");
        // One frame is enough for UnloadScene to remove the Level root and its bundle entry.
        Host.Step();
        Assert.Null(GameObject.Find("Level"));
        Assert.False(app.ABHolder.infoLookup.ContainsKey("assets/hotfix/scenes/level.unity"));
    }

    [Fact]
    public void ResourceLoadAsyncFinishesAlsoAfterALoad()
    {
        Start();
        UnityEngine.Object first = null, second = null;
        app.StartCoroutine(LoadAsync("Prefabs/Panels/BlockPanel", o => first = o));
        StepUntil(() => first != null);
        Assert.Equal("BlockPanel", first.name);

        UnityEngine.Object loaded = app.ResMgr.Load("Prefabs/Panels/WaitingPanel", typeof(GameObject));
        app.StartCoroutine(LoadAsync("Prefabs/Panels/WaitingPanel", o => second = o));
        StepUntil(() => second != null);
        // A LoadAsync for an asset already loaded by Load hands back that same object.
        Assert.Same(loaded, second);

        // A Load while a LoadAsync is pending loads the asset at once.
        app.ResMgr.LoadAsync("Prefabs/Panels/AlertPanel", typeof(GameObject));
        Assert.Equal("AlertPanel", app.ResMgr.Load("Prefabs/Panels/AlertPanel", typeof(GameObject)).name);
    }

    IEnumerator LoadAsync(string path, Action<UnityEngine.Object> done)
    {
        ResourceManager.AssetInfo info = app.ResMgr.LoadAsync(path, typeof(GameObject));
        // The AssetInfo is yielded, so the coroutine resumes only after the load has set asset.
        yield return info;
        done(info.asset);
    }

    [Fact]
    public void ResourceUpdateFetchesTheChangedAndNewFiles()
    {
        using (LocalServer server = new LocalServer().Start())
        {
            Start();
            Directory.CreateDirectory(Application.streamingAssetsPath + "/AssetBundles");
            // Local list: shader|1, common|2. The server keeps shader|1, changes common to 3 and
            // adds A, so only common and then A are fetched, after files.txt itself.
            File.WriteAllText(Application.streamingAssetsPath + "/AssetBundles/files.txt", "shader|1\ncommon|2\n");
            server.Write("AssetBundles/files.txt", "shader|1\ncommon|3\n" + A + "|4\n");
            server.Write("AssetBundles/shader", "old shader");
            server.Write("AssetBundles/common", "new common");
            server.Write("AssetBundles/" + A, "new a");
            UpdateManager1 update = new UpdateManager1 { root = server.root };
            bool ended = false;
            app.StartCoroutine(Run(update.ResProcedure(), () => ended = true));

            Assert.True(StepUntil(() => ended));
            string dir = Application.persistentDataPath + "/AssetBundles/";
            Assert.Equal("new common", File.ReadAllText(dir + "common"));
            Assert.Equal("new a", File.ReadAllText(dir + A));
            // shader's entry matched, so the server's copy is never downloaded into the persistent
            // folder.
            Assert.False(File.Exists(dir + "shader"));
            Assert.Equal(new[] { "GET /AssetBundles/files.txt", "GET /AssetBundles/common", "GET /AssetBundles/" + A }, server.requests);
            Assert.Empty(update.downloads);
        }
    }

    static IEnumerator Run(IEnumerator routine, Action ended)
    {
        // Yielding the routine runs it to its end as a nested coroutine before ended is called.
        yield return routine;
        ended();
    }
}
