// Stand-in for Unity's rendering types (UnityEngine): textures, sprites, shaders, materials, renderers and cameras as plain data.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public enum TextureFormat { RGBA32 = 4, DXT1 = 10 }
    public enum TextureWrapMode { Repeat = 0, Clamp = 1 }
    public enum StereoTargetEyeMask { None = 0, Both = 3 }

    public class Texture : Object
    {
        [SerializeField] int m_Width, m_Height;
        [SerializeField] TextureWrapMode m_WrapMode;

        public virtual int width { get => m_Width; set => m_Width = value; }
        public virtual int height { get => m_Height; set => m_Height = value; }
        public TextureWrapMode wrapMode { get => m_WrapMode; set => m_WrapMode = value; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width;
            this.height = height;
        }

        /// Takes the size from the PNG (IHDR) or JPEG (SOF) header; other data leaves the 8x8 error texture and returns false.
        public bool LoadImage(byte[] data, bool markNonReadable = false)
        {
            int w, h;
            if (ReadPngSize(data, out w, out h) || ReadJpegSize(data, out w, out h))
            {
                width = w;
                height = h;
                return true;
            }
            width = height = 8;
            return false;
        }

        static int BigEndian(byte[] d, int at, int count)
        {
            int v = 0;
            for (int i = 0; i < count; i++) v = (v << 8) | d[at + i];
            return v;
        }

        static bool ReadPngSize(byte[] d, out int w, out int h)
        {
            w = h = 0;
            if (d == null || d.Length < 24 || d[0] != 0x89 || d[1] != 'P' || d[2] != 'N' || d[3] != 'G') return false;
            if (d[12] != 'I' || d[13] != 'H' || d[14] != 'D' || d[15] != 'R') return false;
            w = BigEndian(d, 16, 4);
            h = BigEndian(d, 20, 4);
            return w > 0 && h > 0;
        }

        static bool ReadJpegSize(byte[] d, out int w, out int h)
        {
            w = h = 0;
            if (d == null || d.Length < 4 || d[0] != 0xFF || d[1] != 0xD8) return false;
            int i = 2;
            while (i + 3 < d.Length)
            {
                if (d[i] != 0xFF) return false;
                byte marker = d[i + 1];
                if (marker == 0xFF) { i++; continue; }
                if (marker == 0x01 || (marker >= 0xD0 && marker <= 0xD7)) { i += 2; continue; }
                if (marker == 0xD9 || marker == 0xDA) return false;
                int length = BigEndian(d, i + 2, 2);
                bool sof = marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC;
                if (sof && i + 8 < d.Length)
                {
                    h = BigEndian(d, i + 5, 2);
                    w = BigEndian(d, i + 7, 2);
                    return w > 0 && h > 0;
                }
                i += 2 + length;
            }
            return false;
        }
    }

    public class Sprite : Object
    {
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
        {
            // Only the texture's name is kept, whereas Unity's sprite also records the texture,
            // rect, pivot and pixelsPerUnit.
            return new Sprite { name = texture != null ? texture.name : "" };
        }
    }

    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> found = new Dictionary<string, Shader>();

        /// One shader object per name (there are no compiled shaders to look up).
        public static Shader Find(string name)
        {
            Shader s;
            // Any name gives a shader here, whereas Unity's Shader.Find returns null for a shader
            // it does not know.
            if (!found.TryGetValue(name, out s) || s == null)
                found[name] = s = new Shader { name = name };
            return s;
        }
    }

    public class Material : Object
    {
        [SerializeField] Shader m_Shader;
        [SerializeField] string[] m_Keywords = new string[0];
        readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        readonly Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();
        readonly Dictionary<string, Vector2> scales = new Dictionary<string, Vector2>();
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();

        public Material(Shader shader) { m_Shader = shader; name = shader != null ? shader.name : ""; }
        public Material(Material source)
        {
            name = source.name;
            m_Shader = source.m_Shader;
            m_Keywords = (string[])source.m_Keywords.Clone();
            foreach (var kv in source.textures) textures[kv.Key] = kv.Value;
            foreach (var kv in source.offsets) offsets[kv.Key] = kv.Value;
            foreach (var kv in source.scales) scales[kv.Key] = kv.Value;
            foreach (var kv in source.floats) floats[kv.Key] = kv.Value;
        }

        public Shader shader { get => m_Shader; set => m_Shader = value; }
        public string[] shaderKeywords { get => (string[])m_Keywords.Clone(); set => m_Keywords = (string[])(value ?? new string[0]).Clone(); }

        public void SetTexture(string name, Texture value) => textures[name] = value;
        public Texture GetTexture(string name) => textures.TryGetValue(name, out var t) ? t : null;
        public void SetFloat(string name, float value) => floats[name] = value;
        public float GetFloat(string name) => floats.TryGetValue(name, out var f) ? f : 0f;
        public void SetTextureOffset(string name, Vector2 value) => offsets[name] = value;
        public Vector2 GetTextureOffset(string name) => offsets.TryGetValue(name, out var v) ? v : Vector2.zero;
        public void SetTextureScale(string name, Vector2 value) => scales[name] = value;
        public Vector2 GetTextureScale(string name) => scales.TryGetValue(name, out var v) ? v : Vector2.one;
    }

    public class Renderer : Component
    {
        static readonly ConditionalWeakTable<Material, Renderer> instanceOwner = new ConditionalWeakTable<Material, Renderer>();

        [SerializeField] Material m_Material;

        public Material sharedMaterial { get => m_Material; set => m_Material = value; }

        /// This renderer's own copy of the shared material, made on first access (a clone makes its own again, as in Unity).
        public Material material
        {
            get
            {
                if (m_Material == null || !instanceOwner.TryGetValue(m_Material, out Renderer owner) || !ReferenceEquals(owner, this))
                {
                    Material source = m_Material;
                    material = source != null ? new Material(source) : new Material((Shader)null);
                    m_Material.name = (source != null ? source.name : "Default-Material") + " (Instance)";
                }
                return m_Material;
            }
            set
            {
                m_Material = value;
                if (value != null) instanceOwner.AddOrUpdate(value, this);
            }
        }
    }

    public class MeshRenderer : Renderer { }

    public class Camera : Behaviour
    {
        [SerializeField] StereoTargetEyeMask m_StereoTargetEye = StereoTargetEyeMask.Both;

        /// <summary>
        /// This is read-only in this stub, whereas Unity also lets it be set.
        /// </summary>
        public StereoTargetEyeMask stereoTargetEye => m_StereoTargetEye;

        /// The enabled cameras on active objects.
        public static Camera[] allCameras =>
            Array.FindAll(FindObjectsOfType<Camera>(), c => c.enabled && c.gameObject.activeInHierarchy);
    }
}
