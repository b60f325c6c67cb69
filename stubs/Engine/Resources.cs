// Stand-in for UnityEngine.Resources and TextAsset (Unity engine): assets read from the src/Resources folder by path without extension.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] data;
        public TextAsset() : this("") { }
        public TextAsset(string text) { data = Encoding.UTF8.GetBytes(text ?? ""); }
        internal TextAsset(byte[] bytes) { data = bytes; }
        public string text => Encoding.UTF8.GetString(data).TrimStart('\uFEFF');
        public byte[] bytes => (byte[])data.Clone();
        public override string ToString() => text;
    }

    public static class Resources
    {
        static readonly string[] TextExt = { ".txt", ".xml", ".json", ".csv", ".bytes", ".html", ".htm", ".yaml", ".md" };
        static readonly string[] ImageExt = { ".png", ".jpg", ".jpeg" };
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

        internal static void ClearCache() { lock (cache) cache.Clear(); }

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static Object Load(string path) => Load(path, typeof(Object));
        public static Object Load(string path, Type systemTypeInstance)
        {
            if (string.IsNullOrEmpty(path)) return null;
            string dir = Path.Combine(Engine.ResourcesPath ?? "", Path.GetDirectoryName(path) ?? "");
            string stem = Path.GetFileName(path);
            if (!Directory.Exists(dir)) return null;
            var files = Directory.GetFiles(dir).Where(f => Path.GetFileNameWithoutExtension(f) == stem && !f.EndsWith(".meta")).OrderBy(f => f, StringComparer.Ordinal);
            foreach (var file in files)
            {
                string key = file + "|" + systemTypeInstance.FullName;
                lock (cache) if (cache.TryGetValue(key, out var hit) && hit) return hit;
                Object asset = LoadFile(file, stem, systemTypeInstance);
                if (asset == null) continue;
                asset.name = stem;
                lock (cache) cache[key] = asset;
                return asset;
            }
            return null;
        }

        static bool Wants(Type requested, Type produced) => requested.IsAssignableFrom(produced);

        static Object LoadFile(string file, string name, Type type)
        {
            string ext = Path.GetExtension(file).ToLowerInvariant();
            if (TextExt.Contains(ext) && Wants(type, typeof(TextAsset))) return new TextAsset(File.ReadAllBytes(file));
            if (ImageExt.Contains(ext) && Wants(type, typeof(Texture2D)))
            {
                var tex = new Texture2D(2, 2);
                tex.LoadImage(File.ReadAllBytes(file));
                return tex;
            }
            if (ext == ".wav" && Wants(type, typeof(AudioClip))) return LoadWav(file, name);
            if (ext == ".prefab" && Wants(type, typeof(GameObject))) return Engine.NewPrefab(name);
            return null;
        }

        // Reads the RIFF/WAVE header: channels, sample rate, bits per sample and the data chunk size.
        static AudioClip LoadWav(string file, string name)
        {
            byte[] b = File.ReadAllBytes(file);
            if (b.Length < 12 || Encoding.ASCII.GetString(b, 0, 4) != "RIFF" || Encoding.ASCII.GetString(b, 8, 4) != "WAVE") return null;
            int channels = 1, rate = 44100, bits = 16, dataSize = -1;
            for (int p = 12; p + 8 <= b.Length;)
            {
                string id = Encoding.ASCII.GetString(b, p, 4);
                int size = BitConverter.ToInt32(b, p + 4);
                if (id == "fmt " && p + 24 <= b.Length)
                {
                    channels = BitConverter.ToInt16(b, p + 10);
                    rate = BitConverter.ToInt32(b, p + 12);
                    bits = BitConverter.ToInt16(b, p + 22);
                }
                else if (id == "data") { dataSize = Math.Min(size, b.Length - p - 8); break; }
                p += 8 + size + (size & 1);
            }
            if (dataSize < 0 || channels <= 0 || bits <= 0) return null;
            int samples = dataSize / (channels * Math.Max(1, bits / 8));
            return AudioClip.Create(name, samples, channels, rate, false);
        }

        public static ResourceRequest LoadAsync<T>(string path) where T : Object => new ResourceRequest(Load<T>(path));
        public static ResourceRequest LoadAsync(string path) => new ResourceRequest(Load(path));
        public static ResourceRequest LoadAsync(string path, Type type) => new ResourceRequest(Load(path, type));

        // The asset is dropped from memory; a later Load reads it again.
        public static void UnloadAsset(Object assetToUnload)
        {
            if (ReferenceEquals(assetToUnload, null)) return;
            lock (cache) foreach (var k in cache.Where(kv => ReferenceEquals(kv.Value, assetToUnload)).Select(kv => kv.Key).ToList()) cache.Remove(k);
        }

        public static AsyncOperation UnloadUnusedAssets() => new ResourceRequest(null);
    }
}
