using System.Diagnostics;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

/// <summary>
/// This script handles back navigation in AR and VR main menus
/// </summary>
public class SceneMenu : MonoBehaviour {
    public const string BackSchemeUrl = "solvidex://";

    public Text SceneNameLabel;
    public VRInputManager cardboard;
    public string MainMenuScene = "main";

    /// <summary>
    /// Called to go back to previous scene
    /// </summary>
    public void BackToMenu() {
        // If started via Scheme URL, close the app
        if (CrossLevelVariables.instance == null ||
            string.IsNullOrEmpty(CrossLevelVariables.instance.DeepLinkUrl)) {
            SceneManager.LoadScene(MainMenuScene);
        } else {
            AndroidJavaClass u3dPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject activity = u3dPlayer.GetStatic<AndroidJavaObject>("currentActivity");
            activity.Call<bool>("moveTaskToBack", true); // http://stackoverflow.com/a/22647074
            // Cleared so the next back press after returning to the app goes to the menu.
            CrossLevelVariables.instance.DeepLinkUrl = string.Empty;
        }
    }

    /// <summary>
    /// Shows the deep link URL in the scene name label
    /// </summary>
    public void Start() {
        if (CrossLevelVariables.instance != null && SceneNameLabel != null) {
            SceneNameLabel.text = CrossLevelVariables.instance.DeepLinkUrl;
        } else if (SceneNameLabel != null) {
            SceneNameLabel.text = string.Empty;
        }
    }

    /// <summary>
    /// Escape button is hacked into opening back in the launching app.
    /// Unless on Cardboard, in that case it returns in the 2d mode.
    /// </summary>
    public void Update() {
        // In Cardboard mode back only leaves VR; a second press then navigates.
        if (Input.GetKeyDown(KeyCode.Escape)) {
            if (cardboard != null && cardboard.IsCardboardEnabled) {
                cardboard.SwitchTo2D();
            } else {
                BackToMenu();
            }
        }
    }

}
