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
        public TextAsset(string text) { data = Encoding.UTF8.GetBytes(text ?? ""); }
        internal TextAsset(byte[] bytes) { data = bytes; }
        public string text => Encoding.UTF8.GetString(data).TrimStart('\uFEFF');
        public override string ToString() => text;
    }

    public static class Resources
    {
        static readonly string[] TextExt = { ".txt", ".xml", ".json", ".csv", ".bytes", ".html", ".htm", ".yaml", ".md" };
        static readonly string[] ImageExt = { ".png", ".jpg", ".jpeg" };
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

        internal static void ClearCache() { lock (cache) cache.Clear(); }

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static Object Load(string path, Type systemTypeInstance)
        {
            if (string.IsNullOrEmpty(path) || Path.IsPathRooted(path)) return null;   // only paths inside Resources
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
            // Audio is read only from .wav files in this stub; Unity also imports formats such as
            // .ogg and .mp3 as AudioClip.
            if (ext == ".wav" && Wants(type, typeof(AudioClip))) return AudioClip.FromWav(name, File.ReadAllBytes(file));
            if (ext == ".prefab" && Wants(type, typeof(GameObject))) return Engine.NewPrefab(name);
            return null;
        }

        /// <summary>
        /// The asset is loaded synchronously inside this call in this stub, whereas Unity loads it
        /// in the background and fills the request later.
        /// </summary>
        public static ResourceRequest LoadAsync<T>(string path) where T : Object => new ResourceRequest(Load<T>(path));

        // The asset is dropped from memory; a later Load reads it again.
        public static void UnloadAsset(Object assetToUnload)
        {
            if (ReferenceEquals(assetToUnload, null)) return;
            lock (cache) foreach (var k in cache.Where(kv => ReferenceEquals(kv.Value, assetToUnload)).Select(kv => kv.Key).ToList()) cache.Remove(k);
        }
    }
}
