/*
 * Handles leaving the 3D scene. Escape first drops out of cardboard mode if it is on, and
 * otherwise goes back. Going back either unloads the tour objects and loads the main menu scene,
 * or, when a deep link URL is recorded, sends the Android activity to the background. Start shows
 * that URL in the label, or blanks the label.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class Scene3DMenu : MonoBehaviour {
    public const string BackSchemeUrl = "solvidex://";

    public string MainMenuScene = "main"; // Edit this value to address the scene name correctly or main scene will not load
    public Text SceneNameLabel;
    public VR3DInputManager cardboard;
    
    public void BackToMenu()
    {
        // With no CrossLevelVariables or no deep link, objects are unloaded before the scene
        // switch.
        if (CrossLevelVariables.instance == null || string.IsNullOrEmpty(CrossLevelVariables.instance.DeepLinkUrl))
        {
            Tour3DManager.instance.unloadObjects();
            SceneManager.LoadScene(MainMenuScene);
        }
        else
        {
            // moveTaskToBack(true) backgrounds the whole activity without changing scene; clearing
            // DeepLinkUrl afterwards makes the next back press take the menu branch.
            AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject currentActivity = jc.GetStatic<AndroidJavaObject>("currentActivity");
            currentActivity.Call<bool>("moveTaskToBack", true);
            CrossLevelVariables.instance.DeepLinkUrl = string.Empty;
        }
    }

    // Use this for initialization
    public void Start () {
        if (CrossLevelVariables.instance != null && SceneNameLabel != null)
        {
            SceneNameLabel.text = CrossLevelVariables.instance.DeepLinkUrl;
        }
        else if (SceneNameLabel != null)
        {
            SceneNameLabel.text = string.Empty;
        }
    }

    // Update is called once per frame
    public void Update () {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (cardboard != null && cardboard.IsCardboardEnabled)
            {
                cardboard.SwitchTo2D();
            }
            else
            {
                BackToMenu();
            }
        }
    }
}
