/*
 * Fills a TextMeshPro text or a legacy UI Text on the same object with the localized string for
 * id. It does this on Start, on each enable and on each language change.
 */
using UnityEngine;
using UnityEngine.UI;
using Localization;
using TMPro;

public class TextMeshLocalizedText : MonoBehaviour
{
    private bool TMPro = true;
    private TextMeshProUGUI myTMPRO;
    private Text myText;
    public string id;
    private bool updateEventAttached;

    void Awake()
    {
        // A TextMeshProUGUI is preferred, and Text is looked up only when none is found.
        this.myTMPRO = this.GetComponent<TextMeshProUGUI> ();
        if (this.myTMPRO != null) {
            return;
        }
        this.TMPro = false;
        this.myText = this.GetComponent<Text> ();
    }

    void Start()
    {
        this.UpdateText ();
        // The flag lets OnDestroy remove the handler only if Start added it. Otherwise the static
        // event would keep a reference to this component after it is destroyed.
        LocalizationManager.OnLanguageChanged += LocalizationManager_OnLanguageChanged;
        this.updateEventAttached = true;
    }

    void OnEnable()
    {
        this.UpdateText ();
    }

    void OnDestroy()
    {
        if (this.updateEventAttached) {
            LocalizationManager.OnLanguageChanged -= LocalizationManager_OnLanguageChanged;
        }
    }

    void LocalizationManager_OnLanguageChanged(string langId)
    {
        this.UpdateText ();
    }

    void UpdateText()
    {
        if (this.TMPro) {
            this.myTMPRO.text = LocalizationManager.GetLocalizedString (id);
        } else {
            this.myText.text = LocalizationManager.GetLocalizedString (id);
        }
    }
}
