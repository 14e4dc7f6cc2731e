// Stand-in for Unity's assets and Resources: prefabs (the stand-in's JSON format), text, PNG textures and sprites, WAV clips.
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    public class Texture : Object
    {
        public virtual int width { get; internal set; }
        public virtual int height { get; internal set; }
    }

    public enum TextureFormat { RGBA32 = 4 }

    public class Texture2D : Texture
    {
        private readonly byte[] pixels;

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear)
        {
            this.width = width;
            this.height = height;
            pixels = new byte[width * height * 4];
        }

        /// <summary>The GPU is not rebuilt: the pixels read back stay as they are.</summary>
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true) { }
        public void Apply() { }
        /// <summary>
        /// Only byte works as T in this stub, because the cast of the pixel array fails for any
        /// other T, while Unity views the raw data as T.
        /// </summary>
        public Unity.Collections.NativeArray<T> GetRawTextureData<T>() where T : struct =>
            new Unity.Collections.NativeArray<T>((T[])(object)pixels);
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; internal set; }
    }

    /// <summary>Builds assets from files: the stand-in's loader for Resources and asset bundles.</summary>
    internal static class AssetFiles
    {
        internal static Object Create(string name, string extension, byte[] data, Type type)
        {
            Object asset = null;
            switch (extension.ToLowerInvariant())
            {
                case ".prefab":
                    asset = Prefab.Load(System.Text.Encoding.UTF8.GetString(data), true);
                    break;
                case ".json":
                case ".txt":
                case ".bytes":
                    asset = new TextAsset { text = System.Text.Encoding.UTF8.GetString(data) };
                    break;
                case ".png":
                    // Only the size is read from the PNG header here; the pixels stay zero, where
                    // Unity decodes the image.
                    Texture2D tex = new Texture2D(ReadBigEndian(data, 16), ReadBigEndian(data, 20), TextureFormat.RGBA32, false, false);
                    tex.name = name;
                    asset = type == typeof(Sprite) ? new Sprite { texture = tex } : tex;
                    break;
                case ".wav":
                    asset = AudioClip.FromWav(name, data);
                    break;
            }
            if (asset == null || !type.IsInstanceOfType(asset)) return null;
            asset.name = name;
            return asset;
        }

        private static int ReadBigEndian(byte[] d, int i) => d[i] << 24 | d[i + 1] << 16 | d[i + 2] << 8 | d[i + 3];
    }

    /// <summary>
    /// The stand-in's prefab format: a JSON node {name, active, components: [type names], text, isOn,
    /// children: [nodes]}. A node without "RectTransform" has a plain Transform.
    /// </summary>
    internal static class Prefab
    {
        internal static GameObject Load(string json, bool asset)
        {
            return Build(JObject.Parse(json), null, asset);
        }

        private static GameObject Build(JObject node, Transform parent, bool asset)
        {
            GameObject go = new GameObject((string)node["name"], asset || parent != null);
            if (parent != null) go.transform.SetParent(parent);
            foreach (string typeName in (node["components"] as JArray ?? new JArray()).Select(t => (string)t))
            {
                Type type = typeof(Object).Assembly.GetType("UnityEngine." + typeName) ?? typeof(Object).Assembly.GetType("UnityEngine.UI." + typeName)
                    ?? AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(typeName)).FirstOrDefault(t => t != null);
                if (type == null) throw new InvalidDataException("Unknown component " + typeName);
                go.AddComponent(type);
            }
            if (node["text"] != null) go.GetComponent<UI.Text>().text = (string)node["text"];
            if (node["isOn"] != null) go.GetComponent<UI.Toggle>().SetIsOnWithoutNotify((bool)node["isOn"]);
            go.active = (bool?)node["active"] ?? true;
            foreach (JObject child in (node["children"] as JArray ?? new JArray()).Cast<JObject>()) Build(child, go.transform, asset);
            return go;
        }
    }

    public class ResourceRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    /// <summary>Reads the Resources folder that the build copies next to the program.</summary>
    public static class Resources
    {
        internal static string root => Path.Combine(AppContext.BaseDirectory, "Resources");

        public static Object Load(string path, Type systemTypeInstance)
        {
            string dir = Path.Combine(root, Path.GetDirectoryName(path) ?? "");
            string name = Path.GetFileName(path);
            if (!Directory.Exists(dir)) return null;
            foreach (string file in Directory.GetFiles(dir, name + ".*").OrderBy(f => f))
            {
                Object asset = AssetFiles.Create(name, Path.GetExtension(file), File.ReadAllBytes(file), systemTypeInstance);
                if (asset != null) return asset;
            }
            return null;
        }

        /// <summary>
        /// Loads at once, before returning, unlike Unity, which loads in the background over later
        /// frames.
        /// </summary>
        public static ResourceRequest LoadAsync(string path, Type type) => new ResourceRequest { asset = Load(path, type) };

        public static void UnloadAsset(Object assetToUnload) { }

        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation();
    }
}

namespace Unity.Collections
{
    public struct NativeArray<T> where T : struct
    {
        private readonly T[] items;
        public NativeArray(T[] items) { this.items = items; }
        /// <summary>
        /// Copies as many items as both arrays hold, where Unity throws when the lengths differ.
        /// </summary>
        public void CopyTo(T[] array) => Array.Copy(items, array, Math.Min(items.Length, array.Length));
    }
}
