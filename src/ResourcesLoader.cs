using UnityEngine;
using System.Collections;
using System.IO;
using System.Collections.Generic;
using System;
using System.Net.Http;
#if UNITY_ANDROID
using UnityEngine.Networking;
#endif

public class ResourcesLoader : MonoBehaviour
{
    public static ResourcesLoader instance;

    public Dictionary<string, Texture2D> loadedTextures;
    public Dictionary<string, GameObject> loadedModels;
    public Dictionary<string, AudioClip> loadedAudioClips;
    public List<string> alreadyLoading;

    private Dictionary<string, Texture2D> neverUnloadTextures;

    public List<UnityEngine.Object> lastSceneContent;

    // Use this for initialization
    void Awake()
    {
        // Enforce singleton
        if (instance == null)
        {
            instance = this;

            alreadyLoading = new List<string>();
            lastSceneContent = new List<UnityEngine.Object>();
            loadedAudioClips = new Dictionary<string, AudioClip>();
            loadedTextures = new Dictionary<string, Texture2D>();
            loadedModels = new Dictionary<string, GameObject>();
            neverUnloadTextures = new Dictionary<string, Texture2D>();
        }
        else
        {
            Destroy(this.gameObject);
        }
    }

    public void NewScene()
    {

    }

    public void LoadModel(string filename, Action<GameObject> OnLoaded = null)
    {
        if (string.IsNullOrEmpty(filename)) return;
        LoadModelFromResources(filename, OnLoaded);
    }

    public void LoadTexture(string filename, TourManager.SourceType fromSource, bool neverUnload = false, Action<Texture2D> OnLoaded = null)
    {
        if (string.IsNullOrEmpty(filename)) return;
        switch (fromSource)
        {
            case TourManager.SourceType.resources:
                LoadTextureFromResources(filename, neverUnload, OnLoaded);
                break;
            case TourManager.SourceType.file:
                LoadTextureFromFile(filename, neverUnload, OnLoaded);
                break;
            case TourManager.SourceType.web:
                LoadTextureFromWeb(filename, neverUnload, OnLoaded);
                break;
        }
    }

    public void LoadAudioClip(string filename, TourManager.SourceType fromSource, Action<AudioClip> OnLoaded = null)
    {
        if (string.IsNullOrEmpty(filename)) return;
        switch (fromSource)
        {
            case TourManager.SourceType.resources:
                LoadAudioClipFromResources(filename, OnLoaded);
                break;
            case TourManager.SourceType.file:
                LoadAudioClipFromFile(filename, OnLoaded);
                break;
            case TourManager.SourceType.web:
                LoadAudioClipFromWeb(filename, OnLoaded);
                break;

        }
    }

    private void LoadModelFromResources(string filename, Action<GameObject> OnLoaded = null)
    {
        if (!loadedModels.ContainsKey(filename))
        {
            StartCoroutine(doLoadModelFromResource(filename, OnLoaded));
        }
    }


    private void LoadTextureFromResources(string filename, bool neverUnload, Action<Texture2D> OnLoaded = null)
    {
        Dictionary<string, Texture2D> targetDict = (neverUnload) ? neverUnloadTextures : loadedTextures;

        if (!targetDict.ContainsKey(filename))
        {
            StartCoroutine(doLoadTextureFromResource(filename, targetDict, OnLoaded));
        }
    }

    private void LoadAudioClipFromResources(string filename, Action<AudioClip> OnLoaded = null)
    {
        if (!loadedAudioClips.ContainsKey(filename))
        {
            StartCoroutine(doLoadAudioClipFromResource(filename, OnLoaded));
        }
    }

    private void LoadTextureFromFile(string filename, bool neverUnload, Action<Texture2D> OnLoaded = null)
    {
        Dictionary<string, Texture2D> targetDict = (neverUnload) ? neverUnloadTextures : loadedTextures;

        if (!targetDict.ContainsKey(filename)
            && !alreadyLoading.Contains(filename))
        {
            if (File.Exists(filename))
            {
                alreadyLoading.Add(filename);
                StartCoroutine(doLoadTextureFromFile(filename, targetDict, OnLoaded));
            }
            else
            {
                Debug.LogWarning(string.Format("Cannot load texture {0} from disk, file not found", filename));
            }
        }
    }

    private void LoadAudioClipFromFile(string filename, Action<AudioClip> OnLoaded = null)
    {
        if (!loadedAudioClips.ContainsKey(filename)
            && !alreadyLoading.Contains(filename))
        {
            if (File.Exists(filename))
            {
                alreadyLoading.Add(filename);
                StartCoroutine(doLoadAudioClipFromFile(filename, OnLoaded));
            }
            else
            {
                Debug.LogWarning(string.Format("Cannot load audioclip {0} from disk, file not found", filename));
            }
        }
    }

    private async void LoadTextureFromWeb(string path, bool neverUnload, Action<Texture2D> OnLoaded = null)
    {
        Dictionary<string, Texture2D> targetDict = (neverUnload) ? neverUnloadTextures : loadedTextures;
        if (!targetDict.ContainsKey(path))
        {
            byte[] textureBytes;

            HttpResponseMessage response = null;
            using (HttpClient client = new HttpClient())
            {
                try {
                    response = await client.GetAsync(path);
                }
                catch (HttpRequestException) {
                    // No answer at all is a failed load as well.
                }
            }
            if(response != null && response.IsSuccessStatusCode) {
                textureBytes = await response.Content.ReadAsByteArrayAsync();
                Texture2D tex = new Texture2D(4 , 4, TextureFormat.DXT1, false);
                tex.LoadImage(textureBytes);
                tex.wrapMode = TextureWrapMode.Repeat;
                targetDict[path] = tex;
                if (targetDict[path] == null)
                {
                    Debug.LogWarning(string.Format("Cannot load texture page {0} from disk", path));
                }
                alreadyLoading.Remove(path);
                if (OnLoaded != null)
                {
                    OnLoaded(tex);
                }
            }
            else
            {
                // Nothing is stored, so a later request asks the server again.
                Debug.LogWarning(string.Format("Cannot load texture {0} from web", path));
                if (OnLoaded != null)
                {
                    OnLoaded(null);
                }
            }
            response?.Dispose();
        }
    }

    private void LoadAudioClipFromWeb(string path, Action<AudioClip> OnLoaded = null)
    {
        if (!loadedAudioClips.ContainsKey(path)
            && !alreadyLoading.Contains(path))
        {
            alreadyLoading.Add(path);
            StartCoroutine(doLoadAudioClipFromWeb(path, OnLoaded));
        }
    }

    IEnumerator doLoadAudioClipFromWeb(string path, Action<AudioClip> OnLoaded)
    {
        WWW www = new WWW(path);
        yield return www;
        loadedAudioClips[path] = www.GetAudioClip(false, false);
        if (loadedAudioClips[path] == null)
        {
            Debug.LogWarning(string.Format("Cannot load audioclip {0} from web", path));
        }
        alreadyLoading.Remove(path);
        if (OnLoaded != null)
        {
            OnLoaded(loadedAudioClips[path]);
        }
    }

    IEnumerator doLoadTextureFromFile(string filename, Dictionary<string, Texture2D> targetDict, Action<Texture2D> OnLoaded)
    {
        Texture2D tex = new Texture2D(4, 4, TextureFormat.RGBA32, false);
        WWW www = new WWW("file:///" + filename);
        yield return www;
        www.LoadImageIntoTexture(tex);
        tex.wrapMode = TextureWrapMode.Clamp;
        targetDict[filename] = tex;
        if (targetDict[filename] == null)
        {
            Debug.LogWarning(string.Format("Cannot load texture {0} from disk", filename));
        }
        alreadyLoading.Remove(filename);
        if (OnLoaded != null)
        {
            OnLoaded(tex);
        }
    }

    IEnumerator doLoadAudioClipFromFile(string filename, Action<AudioClip> OnLoaded, bool stream = false)
    {
        AudioClip clip = null;
        WWW www = new WWW("file:///" + filename);
        yield return www;
        clip = www.GetAudioClip(false, stream);
        loadedAudioClips[filename] = clip;
        if (loadedAudioClips[filename] == null)
        {
            Debug.LogWarning(string.Format("Cannot load audioclip {0} from disk", filename));
        }
        alreadyLoading.Remove(filename);
        if (OnLoaded != null)
        {
            OnLoaded(clip);
        }
    }


    IEnumerator doLoadModelFromResource(string filename, Action<GameObject> OnLoaded)
    {
        alreadyLoading.Add(filename);
        ResourceRequest request = Resources.LoadAsync<GameObject>(getResourceFileName(filename));
        yield return request;
        loadedModels[filename] = request.asset as GameObject;
        if (loadedModels[filename] == null)
        {
            Debug.LogWarning(string.Format("Cannot load model {0} from resources", filename));
        }
        alreadyLoading.Remove(filename);
        if (OnLoaded != null)
        {
            OnLoaded(request.asset as GameObject);
        }
    }

    IEnumerator doLoadTextureFromResource(string filename, Dictionary<string, Texture2D> targetDict, Action<Texture2D> OnLoaded = null)
    {
        alreadyLoading.Add(filename);
        ResourceRequest request = Resources.LoadAsync<Texture2D>(getResourceFileName(filename));
        yield return request;
        targetDict[filename] = request.asset as Texture2D;
        if (targetDict[filename] == null)
        {
            Debug.LogWarning(string.Format("Cannot load texture {0} from resources", filename));
        }
        alreadyLoading.Remove(filename);
        if (OnLoaded != null)
        {
            OnLoaded(request.asset as Texture2D);
        }
    }

    IEnumerator doLoadAudioClipFromResource(string filename, Action<AudioClip> OnLoaded = null)
    {
        alreadyLoading.Add(filename);
        ResourceRequest request = Resources.LoadAsync<AudioClip>(getResourceFileName(filename));
        yield return request;
        loadedAudioClips[filename] = request.asset as AudioClip;
        if (loadedAudioClips[filename] == null)
        {
            Debug.LogWarning(string.Format("Cannot load audioclip {0} from resources", filename));
        }
        alreadyLoading.Remove(filename);
        if (OnLoaded != null)
        {
            OnLoaded(loadedAudioClips[filename]);
        }
    }

    public static string getResourceFileName(string filename)
    {
        return Path.Combine(Path.GetDirectoryName(filename), Path.GetFileNameWithoutExtension(filename));
    }

    internal void UnloadResources(List<Texture2D> exclude = null)
    {

        switch (TourManager.instance.loadFrom)
        {

            case TourManager.SourceType.resources:

                foreach (Texture2D tex2d in loadedTextures.Values)
                {
                    if (exclude == null || !exclude.Contains(tex2d))
                    {
                        Resources.UnloadAsset(tex2d);
                    }
                }

                foreach (AudioClip clip in loadedAudioClips.Values)
                {
                    Resources.UnloadAsset(clip);
                }
                break;
            case TourManager.SourceType.file:
            case TourManager.SourceType.web:

                for (int i = 0; i < lastSceneContent.Count; i++)
                {
                    Destroy(lastSceneContent[i]);
                }
                lastSceneContent.Clear();

                foreach (string filename in loadedTextures.Keys)
                {
                    lastSceneContent.Add(loadedTextures[filename]);
                }

                foreach (string filename in loadedAudioClips.Keys)
                {
                    lastSceneContent.Add(loadedAudioClips[filename]);
                }
                break;

        }

        loadedTextures.Clear();
        loadedAudioClips.Clear();
    }

    internal bool isModelLoaded(string filename)
    {
        if (string.IsNullOrEmpty(filename)) return true;
        return loadedModels.ContainsKey(filename);
    }

    internal bool isTextureLoaded(string filename)
    {
        if (string.IsNullOrEmpty(filename)) return true;
        return loadedTextures.ContainsKey(filename) || neverUnloadTextures.ContainsKey(filename);
    }

    internal bool isAudioClipLoaded(string filename)
    {
        if (string.IsNullOrEmpty(filename)) return true;
        return loadedAudioClips.ContainsKey(filename);
    }

    internal GameObject getLoadedModel(string filename)
    {
        if (string.IsNullOrEmpty(filename)) return null;
        if (loadedModels.ContainsKey(filename))
            return loadedModels[filename];
        return null;
    }

    internal Texture getLoadedTexture(string filename)
    {
        if (string.IsNullOrEmpty(filename)) return null;
        if (loadedTextures.ContainsKey(filename))
            return loadedTextures[filename];
        if (neverUnloadTextures.ContainsKey(filename))
            return neverUnloadTextures[filename];
        return null;
    }

    internal AudioClip getLoadedAudioClip(string filename)
    {
        if (string.IsNullOrEmpty(filename)) return null;
        if (loadedAudioClips.ContainsKey(filename))
            return loadedAudioClips[filename];
        return null;
    }
}
