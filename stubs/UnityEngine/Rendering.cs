// Stand-in for Unity's renderer side: cameras, render textures, materials, renderers, GL. The GPU is not rebuilt.
using System;

namespace UnityEngine
{
    public enum RenderTextureFormat { ARGB32 = 0 }

    public struct RenderTextureDescriptor
    {
        public int width, height, depthBufferBits;
        public RenderTextureDescriptor(int width, int height, RenderTextureFormat colorFormat, int depthBufferBits)
        {
            this.width = width; this.height = height; this.depthBufferBits = depthBufferBits;
        }
    }

    public struct RenderBuffer { }

    public class RenderTexture : Texture
    {
        public static RenderTexture active;

        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
        public RenderTexture(RenderTextureDescriptor desc) : this(desc.width, desc.height, desc.depthBufferBits) { }

        /// <summary>
        /// GetTemporary always makes a new texture here and ReleaseTemporary does nothing, whereas
        /// Unity hands out textures from a pool that it reuses and frees.
        /// </summary>
        public static RenderTexture GetTemporary(RenderTextureDescriptor desc) => new RenderTexture(desc);
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer = 0) => new RenderTexture(width, height, depthBuffer);
        public static void ReleaseTemporary(RenderTexture temp) { }
        public RenderBuffer colorBuffer => new RenderBuffer();
        public IntPtr GetNativeTexturePtr() => IntPtr.Zero;
    }

    public class Shader : Object
    {
        /// <summary>
        /// Find never gives null here, unlike Unity, which gives null for a shader name it cannot
        /// find.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        public Shader shader;
        public Color color = Color.white;
        public Texture mainTexture;
        public Vector2 mainTextureOffset;
        public Vector2 mainTextureScale = Vector2.one;

        public Material(Shader shader) { this.shader = shader; }
        public void SetFloat(string name, float value) { }
    }

    public class Camera : Behaviour
    {
        public RenderTexture targetTexture;
        /// <summary>
        /// Render draws nothing into targetTexture here, unlike Unity.
        /// </summary>
        public void Render() { }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material material;
    }

    public class MeshRenderer : Renderer { }

    public class LineRenderer : Renderer
    {
        private Vector3[] positions = new Vector3[0];
        public float startWidth, endWidth;

        public int positionCount
        {
            get => positions.Length;
            set => Array.Resize(ref positions, value);
        }

        public void SetPosition(int index, Vector3 position) => positions[index] = position;

        internal override Component CloneComponent()
        {
            LineRenderer copy = (LineRenderer)base.CloneComponent();
            copy.positions = (Vector3[])positions.Clone();
            return copy;
        }
    }

    public class Canvas : Behaviour { }

    public static class RectTransformUtility
    {
        /// <summary>The rect covers the screen with its pivot at the centre.</summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            // The camera and the rect's own size and position are ignored here, whereas Unity maps
            // the point through them.
            localPoint = new Vector2(screenPoint.x - Screen.width * rect.pivot.x, screenPoint.y - Screen.height * rect.pivot.y);
            return true;
        }
    }

    public static class GL
    {
        public static void Flush() { }
        public static void IssuePluginEvent(IntPtr callback, int eventID) => throw new NotSupportedException("Native rendering plugins are not supported by the stand-in");
    }

    public static class SystemInfo
    {
        public static bool supportsAsyncGPUReadback => false;
        public static Rendering.GraphicsDeviceType graphicsDeviceType => Rendering.GraphicsDeviceType.Null;
    }

    public enum TextAnchor { UpperLeft, UpperCenter }
}

namespace UnityEngine.Rendering
{
    public enum GraphicsDeviceType { Null = 4, Vulkan = 21 }

    public struct AsyncGPUReadbackRequest
    {
        public Unity.Collections.NativeArray<T> GetData<T>(int layer = 0) where T : struct => throw new NotSupportedException();
    }

    public static class AsyncGPUReadback
    {
        public static AsyncGPUReadbackRequest Request(Texture src, int mipIndex, Action<AsyncGPUReadbackRequest> callback) =>
            throw new NotSupportedException("AsyncGPUReadback is not supported on this platform (SystemInfo.supportsAsyncGPUReadback is false)");
    }
}

namespace UnityEngine.Scripting
{
    [AttributeUsage(AttributeTargets.All)]
    public class PreserveAttribute : Attribute { }
}

namespace AOT
{
    [AttributeUsage(AttributeTargets.Method)]
    public class MonoPInvokeCallbackAttribute : Attribute
    {
        public MonoPInvokeCallbackAttribute(Type type) { }
    }
}
