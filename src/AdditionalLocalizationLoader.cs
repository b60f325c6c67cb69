/*
 * Downloads extra localization strings from jsonUrl and covers this menu until the download
 * succeeds. Awake shows the loading overlay and hides the listed objects, and each OnAppearing
 * call retries the download until one attempt succeeds. On success, a visible menu is reactivated
 * and its layout rebuilt, then the overlay is removed and the objects are shown. On failure, a
 * visible menu shows an error popup and navigates to the main menu, and the overlay stays up.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AdditionalLocalizationLoader : MonoBehaviour
{
    public List<GameObject> localizedObjects;
    public GameObject loadingOverlay;
    public string jsonUrl;

    /// <summary>
    /// Set only after a successful download, so later OnAppearing calls return at once.
    /// </summary>
    private bool loaded;

    public void OnAppearing()
    {
        LoadLocalizations();
    }

    /// <summary>
    /// This is async void, so OnAppearing returns before the download finishes and loaded becomes
    /// true only once it completes.
    /// </summary>
    private async void LoadLocalizations()
    {
        if (loaded)
        {
            return;
        }

        var result = await Localization.LocalizationManager.LoadExternalLocalization(jsonUrl);
        if (result)
        {
            loaded = true;
        }
        else
        {
            if (gameObject.activeInHierarchy)
            {
                var nav = FindObjectOfType<MenuNavigation>();
                nav.errorPopup.ShowMessage(Localization.LocalizationManager.GetLocalizedString("downloadError"));
                nav.GoToMain();
            }
            return;
        }

        // Refresh all localized objects, only if this menu is still visible: a hidden one fetches the
        // new strings when it is shown again.
        if (gameObject.activeInHierarchy)
        {
            // Switching the object off and on fires OnDisable and OnEnable across this hierarchy,
            // so components that read their text when enabled pick up the new strings.
            gameObject.SetActive(false);
            gameObject.SetActive(true);
            // Forces the layout to recompute now, so the changed text lengths take effect in this
            // frame.
            LayoutRebuilder.ForceRebuildLayoutImmediate(GetComponent<RectTransform>());
        }

        loadingOverlay.SetActive(false);
        SetLocalizedObjectsEnabled(true);
    }

    private void Awake()
    {
        loadingOverlay.SetActive(true);
        SetLocalizedObjectsEnabled(false);
    }

    private void SetLocalizedObjectsEnabled(bool enabled)
    {
        foreach (var gameObject in localizedObjects)
        {
            gameObject.SetActive(enabled);
        }
    }
}
