// Stand-in for UnityEngine.WWW, UnityEngine.Networking web requests and AssetBundle (Unity engine): real GETs (HTTP or file) on a background task; a bundle is a text file of asset names.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// One GET of an http(s) or file URL, run on a background task.
    internal class Download
    {
        static readonly HttpClient client = new HttpClient();

        public readonly string url;
        public byte[] bytes;
        public string error;
        public long responseCode;
        readonly Task task;

        public Download(string url)
        {
            this.url = url;
            task = Task.Run(Run);
        }

        public bool isDone => task.IsCompleted;

        async Task Run()
        {
            try
            {
                if (url.StartsWith("file:", StringComparison.OrdinalIgnoreCase))
                {
                    string path = Uri.UnescapeDataString(url.Substring(5).TrimStart('/'));
                    if (!(path.Length > 1 && path[1] == ':')) path = "/" + path;
                    if (!File.Exists(path)) { error = "Cannot connect to destination host"; responseCode = 0; return; }
                    bytes = File.ReadAllBytes(path);
                    responseCode = 200;
                    return;
                }
                using (HttpResponseMessage response = await client.GetAsync(url))
                {
                    responseCode = (long)response.StatusCode;
                    bytes = await response.Content.ReadAsByteArrayAsync();
                    if (!response.IsSuccessStatusCode) error = "HTTP/1.1 " + responseCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                error = e is HttpRequestException ? "Cannot connect to destination host" : e.Message;
            }
        }

        public string text
        {
            get
            {
                if (bytes == null) return "";
                string s = System.Text.Encoding.UTF8.GetString(bytes);
                return s.Length > 0 && s[0] == '\uFEFF' ? s.Substring(1) : s;
            }
        }
    }

    public class WWW : CustomYieldInstruction
    {
        readonly Download download;

        public WWW(string url) { download = new Download(url); }

        public string url => download.url;
        public bool isDone => download.isDone;
        public override bool keepWaiting => !download.isDone;

        public void LoadImageIntoTexture(Texture2D texture)
        {
            if (isDone && download.bytes != null) texture.LoadImage(download.bytes);
        }

        public AudioClip GetAudioClip(bool threeD, bool stream)
        {
            AudioClip clip = isDone ? AudioClip.FromWav(Path.GetFileNameWithoutExtension(url), download.bytes) : null;
            if (clip == null) Debug.LogError("Unable to determine the audio type (only WAV is read) of " + url);
            return clip;
        }

        public static string UnEscapeURL(string s) => System.Net.WebUtility.UrlDecode(s);
    }

    /// A text file with one asset name per line; each asset is an empty placeholder prefab of that name.
    public class AssetBundle : Object
    {
        static readonly Dictionary<string, AssetBundle> loaded = new Dictionary<string, AssetBundle>();

        string source;
        string[] assetNames;
        readonly Dictionary<string, GameObject> assets = new Dictionary<string, GameObject>();

        internal static AssetBundle FromText(string source, string text)
        {
            foreach (var key in loaded.Where(kv => kv.Value == null).Select(kv => kv.Key).ToList()) loaded.Remove(key);
            if (loaded.ContainsKey(source))
            {
                Debug.LogError("The AssetBundle '" + source + "' can't be loaded because another AssetBundle with the same files is already loaded.");
                return null;
            }
            var bundle = new AssetBundle
            {
                name = Path.GetFileName(source),
                source = source,
                assetNames = text.Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0).ToArray(),
            };
            loaded[source] = bundle;
            return bundle;
        }

        public T LoadAsset<T>(string name) where T : Object => LoadAsset(name) as T;

        public Object LoadAsset(string name)
        {
            string found = assetNames.FirstOrDefault(a => string.Equals(a, name, StringComparison.OrdinalIgnoreCase)
                || string.Equals(Path.GetFileNameWithoutExtension(a), name, StringComparison.OrdinalIgnoreCase));
            if (found == null) return null;
            GameObject prefab;
            if (!assets.TryGetValue(found, out prefab) || prefab == null)
                assets[found] = prefab = Engine.NewPrefab(Path.GetFileNameWithoutExtension(found));
            return prefab;
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
            if (loaded.TryGetValue(source, out var b) && ReferenceEquals(b, this)) loaded.Remove(source);
            if (unloadAllLoadedObjects)
                foreach (GameObject prefab in assets.Values) if (prefab != null) Object.DestroyImmediate(prefab);
            assets.Clear();
        }

        public static void UnloadAllAssetBundles(bool unloadAllObjects)
        {
            foreach (AssetBundle b in loaded.Values.ToList()) if (b != null) b.Unload(unloadAllObjects);
            loaded.Clear();
        }
    }
}

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        internal Download download;

        public UnityWebRequest(string url) { this.url = url; }

        public string url { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public bool isDone => download != null && download.isDone;
        public string error => isDone ? download.error : null;

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            // Each call starts a new download, whereas Unity's SendWebRequest throws if the
            // request was already sent.
            download = new Download(url);
            return new UnityWebRequestAsyncOperation(this);
        }

        /// <summary>
        /// This does nothing here, whereas Unity's Dispose also aborts a request that is still in
        /// progress.
        /// </summary>
        public void Dispose() { }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; }

        internal UnityWebRequestAsyncOperation(UnityWebRequest request) { webRequest = request; }

        public override bool isDone => webRequest.isDone;
    }

    public class DownloadHandler { }

    public class DownloadHandlerAssetBundle : DownloadHandler
    {
        bool read;

        public AssetBundle assetBundle { get; private set; }

        /// The bundle the finished request downloaded, or null (an error, or the same bundle already loaded).
        public static AssetBundle GetContent(UnityWebRequest www)
        {
            var handler = www.downloadHandler as DownloadHandlerAssetBundle;
            if (handler == null || !www.isDone || www.error != null) return null;
            if (!handler.read)
            {
                handler.read = true;
                handler.assetBundle = AssetBundle.FromText(www.url, www.download.text);
            }
            return handler.assetBundle;
        }
    }

    public static class UnityWebRequestAssetBundle
    {
        public static UnityWebRequest GetAssetBundle(string uri, uint version, uint crc)
        {
            // version and crc are ignored, so nothing is cached and no checksum is checked, unlike
            // Unity, which uses them for its cache and to verify the bundle.
            var request = new UnityWebRequest(uri);
            request.downloadHandler = new DownloadHandlerAssetBundle();
            return request;
        }
    }
}
