// Stand-in for Unity's rendering side (Camera, Light, renderers, materials, textures, quality, screen, cursor,
// particles, PlayableDirector): a plain replacement for this project's tests, not Unity's code. Nothing is drawn;
// what is set is kept and read back.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, SolidColor = 2 }
    public enum CursorLockMode { None, Locked, Confined }
    public enum TextureFormat { RGBA32 = 4, ARGB32 = 5 }
    public enum RenderTextureFormat { ARGB32 = 0 }

    public class Camera : Behaviour
    {
        public static Camera main => FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera"));
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public Color backgroundColor { get; set; } = new Color(0.192f, 0.302f, 0.475f, 0f);
        public RenderTexture targetTexture { get; set; }
        /// <summary>
        /// Render does nothing here and leaves targetTexture untouched, whereas Unity draws the
        /// camera's view into its target right away.
        /// </summary>
        public void Render() { }
    }

    public class Light : Behaviour
    {
        public float intensity { get; set; } = 1f;
        public Color color { get; set; } = Color.white;
    }

    public class Renderer : Component
    {
        Material[] mats = new Material[0];
        public bool enabled { get; set; } = true;
        public Material[] sharedMaterials { get => (Material[])mats.Clone(); set => mats = value == null ? new Material[0] : (Material[])value.Clone(); }
        public Material sharedMaterial
        {
            get => mats.Length > 0 ? mats[0] : null;
            set { var m = mats.Length > 0 ? (Material[])mats.Clone() : new Material[1]; m[0] = value; mats = m; }
        }
        // Reading material(s) gives this renderer its own copies of the shared materials, once, as Unity does.
        Material Own(int i)
        {
            Material m = mats[i];
            if (m == null || m.owner == this) return m;
            mats = (Material[])mats.Clone();
            return mats[i] = new Material(m) { name = m.name + " (Instance)", owner = this };
        }
        public Material[] materials
        {
            get { for (int i = 0; i < mats.Length; i++) Own(i); return (Material[])mats.Clone(); }
            set => sharedMaterials = value;
        }
        public Material material { get => mats.Length > 0 ? Own(0) : null; set => sharedMaterial = value; }
    }

    public class MeshRenderer : Renderer { }

    public class Shader : Object { }

    public class Material : Object
    {
        readonly Dictionary<string, object> props = new Dictionary<string, object>();
        internal Renderer owner;
        Material() { }
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            foreach (var p in source.props) props[p.Key] = p.Value;
        }
        public Shader shader { get; set; }
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
        public void SetColor(string name, Color value) => props[name] = value;
        public Color GetColor(string name) => props.TryGetValue(name, out object v) && v is Color c ? c : default;
        public void SetTexture(string name, Texture value) => props[name] = value;
        public Texture GetTexture(string name) => props.TryGetValue(name, out object v) ? v as Texture : null;
    }

    public class Texture : Object
    {
        internal byte[] data;
        public int width { get; internal set; }
        public int height { get; internal set; }
    }

    public class Texture2D : Texture
    {
        public TextureFormat format { get; }
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height, textureFormat, mipChain, false) { }
        /// <summary>
        /// The mipChain and linear arguments are ignored here; a Unity texture built this way would
        /// get mip levels, and with linear true it would sample in linear colour space.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear)
        {
            this.width = width; this.height = height; format = textureFormat;
        }
        public void LoadRawTextureData(byte[] data)
        {
            // The size check here is width × height × 4 for every format and ignores mip levels,
            // whereas in Unity the expected size depends on the format and on the mip chain.
            if (data.Length < width * height * 4) throw new ArgumentException("LoadRawTextureData: not enough data provided (will result in overread).");
            this.data = (byte[])data.Clone();
        }
        /// <summary>
        /// Apply is empty here; Unity uploads the changed pixels to the GPU.
        /// </summary>
        public void Apply() { }
    }

    public class RenderTexture : Texture
    {
        public int depth { get; }
        public RenderTextureFormat format { get; }
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            this.width = width; this.height = height; this.depth = depth; this.format = format;
        }
        /// <summary>
        /// Create allocates nothing and always returns true here; Unity creates the GPU texture and
        /// can return false when that fails.
        /// </summary>
        public bool Create() => true;
    }

    public static class Graphics
    {
        public static void CopyTexture(Texture src, Texture dst)
        {
            if (src.width != dst.width || src.height != dst.height) { Debug.LogError("Graphics.CopyTexture called with mismatching texture sizes"); return; }
            dst.data = (byte[])src.data?.Clone();
        }
    }

    public class Sprite : Object { }

    public static class RenderSettings
    {
        static RenderSettings() { EngineLoop.Resetting += Clear; Clear(); }
        static void Clear() { skybox = null; ambientLight = new Color(0.212f, 0.227f, 0.259f); }
        public static Material skybox { get; set; }
        public static Color ambientLight { get; set; }
    }

    public static class QualitySettings
    {
        static int level;
        static QualitySettings() { EngineLoop.Resetting += Clear; Clear(); }
        static void Clear()
        {
            SetNames("Very Low", "Low", "Medium", "High", "Very High", "Ultra");
            level = names.Length - 1;
            vSyncCount = 1;
        }
        public static string[] names { get; private set; }
        public static void SetNames(params string[] levelNames) { names = levelNames; level = Mathf.Clamp(level, 0, names.Length - 1); }
        public static int GetQualityLevel() => level;
        public static void SetQualityLevel(int index) => level = Mathf.Clamp(index, 0, names.Length - 1);
        public static int vSyncCount { get; set; }
    }

    public struct Resolution
    {
        public int width, height, refreshRate;
    }

    public static class Screen
    {
        static Resolution[] list;
        static Screen() { EngineLoop.Resetting += Clear; Clear(); }
        static void Clear()
        {
            SetResolutions((from s in new[] { (1280, 720), (1600, 900), (1920, 1080) } from r in new[] { 60, 144 }
                            select new Resolution { width = s.Item1, height = s.Item2, refreshRate = r }).ToArray());
            fullScreen = true;
        }
        // Host: the display modes, smallest first, as Unity lists them; the last becomes the current one.
        public static void SetResolutions(params Resolution[] modes)
        {
            list = (Resolution[])modes.Clone();
            if (list.Length > 0) currentResolution = list[list.Length - 1];
        }
        public static Resolution[] resolutions => (Resolution[])list.Clone();
        public static Resolution currentResolution { get; private set; }
        public static int width => currentResolution.width;
        public static int height => currentResolution.height;
        public static bool fullScreen { get; set; }
        public static void SetResolution(int width, int height, bool fullscreen) => SetResolution(width, height, fullscreen, 0);
        /// <summary>
        /// The new resolution can be read back at once here, while Unity applies a resolution
        /// change only after the current frame ends.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate)
        {
            int rate = preferredRefreshRate > 0 ? preferredRefreshRate
                : list.Where(r => r.width == width && r.height == height).Select(r => r.refreshRate).DefaultIfEmpty(currentResolution.refreshRate).Max();
            currentResolution = new Resolution { width = width, height = height, refreshRate = rate };
            fullScreen = fullscreen;
        }
    }

    public static class Cursor
    {
        static Cursor() => EngineLoop.Resetting += () => { visible = true; lockState = CursorLockMode.None; };
        public static bool visible { get; set; } = true;
        public static CursorLockMode lockState { get; set; }
    }

    // Particles are ages: emitted at emissionRate per second of scaled time while playing, gone after startLifetime.
    public class ParticleSystem : Component
    {
        readonly List<float> ages = new List<float>();
        float toEmit;
        int lastFrame = -1;
        public bool playOnAwake = true;
        public float emissionRate = 10f, startLifetime = 5f;
        public bool isPlaying { get; private set; }
        public int particleCount => ages.Count;
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
        public void Emit(int count) { for (int i = 0; i < count; i++) ages.Add(0f); }

        internal override void EngineUpdate(float dt, float unscaledDt)
        {
            if (lastFrame != Time.frameCount - 1)
            {
                if (lastFrame >= 0) { ages.Clear(); toEmit = 0; }
                if (playOnAwake) isPlaying = true;
            }
            lastFrame = Time.frameCount;
            for (int i = ages.Count - 1; i >= 0; i--) if ((ages[i] += dt) >= startLifetime) ages.RemoveAt(i);
            if (!isPlaying) return;
            toEmit += emissionRate * dt;
            int n = (int)toEmit;
            toEmit -= n;
            Emit(n);
        }
    }
}

namespace UnityEngine.Playables
{
    public enum PlayState { Paused, Playing }

    // Time advances on scaled time while playing and holds at duration (Unity's default Hold wrap mode).
    public class PlayableDirector : Behaviour
    {
        bool awoken;
        public bool playOnAwake = true;
        public double time { get; set; }
        public double duration { get; set; }
        public PlayState state { get; private set; }
        public void Play() => state = PlayState.Playing;
        public void Pause() => state = PlayState.Paused;
        public void Stop() { state = PlayState.Paused; time = 0; }

        internal override void EngineUpdate(float dt, float unscaledDt)
        {
            if (!awoken) { awoken = true; if (playOnAwake) Play(); }
            if (enabled && state == PlayState.Playing) time = Math.Min(time + dt, duration);
        }
    }
}
