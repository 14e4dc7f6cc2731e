// Stand-in for Unity's asset bundles and scene loading. A bundle is a zip file of assets in the Resources formats;
// a scene is "<name>.unity" (the prefab format, one root node), the manifest is "AssetBundleManifest.json" ({bundle: [dependencies]}).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Newtonsoft.Json;

namespace UnityEngine
{
    public class AssetBundleManifest : Object
    {
        internal Dictionary<string, string[]> dependencies;
        public string[] GetAllDependencies(string assetBundleName) =>
            dependencies.TryGetValue(assetBundleName, out string[] deps) ? deps : new string[0];
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        public AssetBundle assetBundle { get; internal set; }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    public class AssetBundle : Object
    {
        internal static readonly List<AssetBundle> loaded = new List<AssetBundle>();
        internal readonly Dictionary<string, string> entries = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, byte[]> files = new Dictionary<string, byte[]>();

        public static AssetBundle LoadFromFile(string path)
        {
            if (!File.Exists(path))
            {
                Debug.LogError("Unable to open archive file: " + path);
                return null;
            }
            AssetBundle bundle = new AssetBundle { name = Path.GetFileName(path) };
            using (ZipArchive zip = ZipFile.OpenRead(path))
                foreach (ZipArchiveEntry e in zip.Entries.Where(e => e.Name != ""))
                {
                    using (MemoryStream ms = new MemoryStream())
                    {
                        e.Open().CopyTo(ms);
                        bundle.files[e.Name] = ms.ToArray();
                    }
                    bundle.entries[Path.GetFileNameWithoutExtension(e.Name)] = e.Name;
                }
            loaded.Add(bundle);
            return bundle;
        }

        /// <summary>
        /// Loads at once, before returning; Unity's request completes in a later frame.
        /// </summary>
        public static AssetBundleCreateRequest LoadFromFileAsync(string path) => new AssetBundleCreateRequest { assetBundle = LoadFromFile(path) };

        public Object LoadAsset(string name, Type type)
        {
            if (!entries.TryGetValue(name, out string file)) return null;
            if (type == typeof(AssetBundleManifest))
                return new AssetBundleManifest { name = name, dependencies = JsonConvert.DeserializeObject<Dictionary<string, string[]>>(System.Text.Encoding.UTF8.GetString(files[file])) };
            return AssetFiles.Create(name, Path.GetExtension(file), files[file], type);
        }

        public AssetBundleRequest LoadAssetAsync(string name, Type type) => new AssetBundleRequest { asset = LoadAsset(name, type) };
        public AssetBundleRequest LoadAssetAsync<T>(string name) where T : Object => LoadAssetAsync(name, typeof(T));

        internal string SceneJson(string sceneName) =>
            files.TryGetValue(sceneName + ".unity", out byte[] d) ? System.Text.Encoding.UTF8.GetString(d) : null;

        /// <summary>
        /// unloadAllLoadedObjects is ignored: assets loaded from the bundle stay, where Unity
        /// destroys them when it is true.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
            loaded.Remove(this);
            destroyed = true;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        private static readonly Dictionary<string, GameObject> scenes = new Dictionary<string, GameObject>();

        internal static void Reset() => scenes.Clear();

        /// <summary>Loads a scene from a loaded bundle: the roots of the old scene go, DontDestroyOnLoad roots stay.</summary>
        public static void LoadScene(string sceneName)
        {
            // Only scenes in loaded bundles are found here, not scenes in the build settings as in
            // Unity.
            string json = AssetBundle.loaded.Select(b => b.SceneJson(sceneName)).FirstOrDefault(j => j != null);
            if (json == null)
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return;
            }
            foreach (GameObject root in Engine.roots.ToList())
                if (!root.dontDestroyOnLoad) Object.Destroy(root);
            scenes.Clear();
            GameObject asset = Prefab.Load(json, true);
            GameObject instance = (GameObject)Object.Instantiate(asset);
            instance.name = asset.name;
            scenes[sceneName] = instance;
        }

        /// <summary>
        /// Loads at once; Unity's asynchronous load finishes in a later frame, and its operation
        /// can be waited on until then.
        /// </summary>
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            LoadScene(sceneName);
            return new AsyncOperation();
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            if (!scenes.TryGetValue(sceneName, out GameObject root)) throw new ArgumentException("Scene to unload is invalid");
            scenes.Remove(sceneName);
            Object.Destroy(root);
            return new AsyncOperation();
        }
    }
}
