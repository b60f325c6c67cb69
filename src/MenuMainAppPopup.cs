/*
 * Shows a prompt at start only while a shared flag is set. Opening the store clears the flag only
 * if a URL was opened, and dismissing the prompt always clears it.
 */
using UnityEngine;

public class MenuMainAppPopup : MonoBehaviour
{
    public MainAppButton appButton;

    void Start()
    {
        this.gameObject.SetActive (CrossLevelVariables.ShowMainAppPrompt);
    }

    async public void OpenStore()
    {
        bool success = await this.appButton.OpenMainAppOnStoreAsync();
        CrossLevelVariables.ShowMainAppPrompt = !success;
        this.gameObject.SetActive (false);
    }

    public void ClosePopup()
    {
        CrossLevelVariables.ShowMainAppPrompt = false;
        this.gameObject.SetActive (false);
    }
}
