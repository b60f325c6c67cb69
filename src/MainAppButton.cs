using UnityEngine;
using System.Net.Http;
using System.Threading;

public class MainAppButton : MonoBehaviour
{
    public GameObject loadingOverlay;
    private CancellationTokenSource cancelToken;
    public string jsonUrl = "https://content.example/extra/extras/main_app.json";
	
    async public void OpenMainAppOnStore()
    {
        await this.OpenMainAppOnStoreAsync ();
    }

    async public System.Threading.Tasks.Task<bool> OpenMainAppOnStoreAsync()
    {
        JsonUrls urls;

        using (var client = new HttpClient())
        {
            cancelToken = new CancellationTokenSource ();
            // No answer, an error status or a request cancelled by OnDisable opens nothing.
            try {
                var response = await client.GetAsync(jsonUrl, cancelToken.Token);
                if (!response.IsSuccessStatusCode) {
                    return false;
                }
                var json = await response.Content.ReadAsStringAsync();
                urls = JsonUtility.FromJson<JsonUrls> (json);
            }
            catch (System.Exception e) when (e is HttpRequestException || e is System.OperationCanceledException) {
                return false;
            }
        }

        bool success = false;

        #if UNITY_IOS && !UNITY_EDITOR
        if (!string.IsNullOrWhiteSpace(urls.ios)) {
                success = TryOpenUrl(urls.ios);
            }
            if(!success && !string.IsNullOrWhiteSpace(urls.ios_fallback)) {
                success = TryOpenUrl(urls.ios_fallback);
            }
        #elif UNITY_ANDROID && !UNITY_EDITOR
        if (!string.IsNullOrWhiteSpace (urls.android)) {
            success = TryOpenUrl (urls.android);
        }
        if(!success && !string.IsNullOrWhiteSpace(urls.android_fallback)) {
            success = TryOpenUrl(urls.android_fallback);
        }
        #endif
        return success;
    }

    private bool TryOpenUrl(string url)
    {
        Application.OpenURL (url);
        return true;
    }

    void OnEnable()
    {
        this.loadingOverlay.SetActive (false);
    }

    void OnDisable()
    {
        if (this.cancelToken != null) {
            this.cancelToken.Cancel ();
        }
    }

    [System.Serializable]
    private class JsonUrls
    {
		public string ios;
		public string ios_fallback;
		public string android;
		public string android_fallback;
    }
}
