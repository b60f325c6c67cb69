/*
 * Keeps one component alive across scene loads so the launcher and the scenes can share launch
 * data. At startup LoadRequestedScene reads a deep-link URL stored in PlayerPrefs, deletes it and
 * picks the VR, 3D VR, AR or main-menu scene from its prefix. The chosen URL is kept in
 * DeepLinkUrl for later scenes. When the app resumes and a new URL has been stored, the startup
 * scene is reloaded so the same path runs again.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Diagnostics;


//Permette al launcher di comunicare con le scene
//permette alle scene di comunicare tra loro passandosi dati
public class CrossLevelVariables : MonoBehaviour {
    public static CrossLevelVariables instance;
    private const string SHOW_MAIN_APP_PROMPT_KEY = "ShowMainAppPopup";

    public string MainMenuScene = "main";
    public string ARScene = "arscene";
    public string VRScene = "vrscene";
    public string VRScene3D = "vrscene3d";
    public string DeepLinkPlayerPrefsKey = "DeepLinkUrl";
    public string LauncherPlayerPrefsKey = "LaunchedFromApp";

    public string DeepLinkUrl { get; set; }
    public string LaunchedFrom { get; set; }
    public string CrossLevelUrl { get; set; }
    public string CrossLevelErrorMessage { get; set; }
    public int StartScene { get; set; }


    public static bool ShowMainAppPrompt {
        // The flag is stored as 1 or -1. A missing key reads as 1, so the prompt shows until a
        // recognized deep link turns it off.
        get { return PlayerPrefs.GetInt(SHOW_MAIN_APP_PROMPT_KEY, 1) > 0; }
        set { PlayerPrefs.SetInt(SHOW_MAIN_APP_PROMPT_KEY, value ? 1 : -1); }
    }

    void Awake() {
        // Only the first copy is kept and carried across loads. Any later copy, such as one from a
        // reloaded scene, destroys its own GameObject, so instance keeps pointing at the first.
        if (instance == null) {
            instance = this;
            DontDestroyOnLoad(this);
        } else {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Returns false when no deep link is pending, so the caller chooses the fallback scene.
    /// </summary>
    internal bool LoadRequestedScene(bool menuAsDefault = true) {
        string sceneToLoad = getRequestedScene();

        if (!string.IsNullOrEmpty(sceneToLoad)) {
            SceneManager.LoadScene(sceneToLoad);
            return true;
        } else {
            return false;
        }
    }

    private string getRequestedScene() {
        if (PlayerPrefs.HasKey(DeepLinkPlayerPrefsKey)) {
            string DeepLinkPath = PlayerPrefs.GetString(DeepLinkPlayerPrefsKey, string.Empty);
            UnityEngine.Debug.Log("Deep Link Url detected: " + DeepLinkPath);
            // Both keys are deleted and saved before a scene is chosen, so each stored link is
            // handled only once.
            PlayerPrefs.DeleteKey(DeepLinkPlayerPrefsKey);
            LaunchedFrom = PlayerPrefs.GetString(LauncherPlayerPrefsKey, string.Empty);
            PlayerPrefs.DeleteKey(LauncherPlayerPrefsKey);
            PlayerPrefs.Save();

            if (DeepLinkPath.StartsWith("solvidexmedia://vr/")) {
                ShowMainAppPrompt = false;
                if (GoogleAnalyticsV4.instance != null)
                    GoogleAnalyticsV4.instance.LogEvent("DeepLink", "VR", DeepLinkPath, 0);
                DeepLinkUrl = DeepLinkPath;
                // A VR link ending in ".xml" opens VRScene, and any other VR link opens VRScene3D.
                return DeepLinkPath.EndsWith(".xml") ? VRScene : VRScene3D;
            } else if (DeepLinkPath.Contains("solvidexmedia://ar/")) {
                ShowMainAppPrompt = false;
                if (GoogleAnalyticsV4.instance != null)
                    GoogleAnalyticsV4.instance.LogEvent("DeepLink", "AR", DeepLinkPath, 0);
                DeepLinkUrl = DeepLinkPath;
                return ARScene;
            } else {
                if (GoogleAnalyticsV4.instance != null)
                    GoogleAnalyticsV4.instance.LogEvent("DeepLink", "Altro", DeepLinkPath, 0);
                // An unrecognized link clears DeepLinkUrl, so SceneMenu's back action loads the
                // menu instead of moving the task to the background.
                DeepLinkUrl = string.Empty;
                return MainMenuScene;
            }
        }

        return string.Empty;
    }

    private void OnApplicationPause(bool pause) {
        // Reacts only on resume, and only if a deep link was stored while the app was paused.
        if (!pause && PlayerPrefs.HasKey(DeepLinkPlayerPrefsKey)) {
            SceneManager.LoadScene("startup");
        }
    }

}
