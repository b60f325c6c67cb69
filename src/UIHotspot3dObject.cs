/*
 * A tour hotspot that, when clicked or gazed at in hands-free mode, either moves to scene target
 * or opens a popup of its PopupPages through Tour3DManager. Its visibility is faded by a Fade
 * component on wholePanel: every activation starts a fade-in from OnEnable, and Hide, Show and
 * StopHiding first stop both this object's and the Fade's coroutines.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIHotspot3dObject : MonoBehaviour
{
    public CanvasGroup wholePanel;

    public HotSpotType type;
    public int target;
    public Image objectIcon;
    public Color highlightColor = Color.white;
    public Color originalColor;

    [System.Serializable]
    public class PopupPage
    {
        [TextArea(5, 10)]
        public string Text;
        [TextArea(5, 10)]
        public string TextEn;
        public Sprite Image;

        public string LocalizedText
        {
            // Italian text is returned only when the current language is "it"; every other
            // language gets TextEn.
            get { return Localization.LocalizationManager.CurrentLanguage == "it" ? Text : TextEn;  }
        }
    }

    public PopupPage[] PopupPages;

    private UnityEngine.UI.GraphicRaycaster touchRaycaster;
    private GvrPointerGraphicRaycaster cardboardRaycaster;
    private Fade _fadeComponent;

    private Fade fadeComponent
    {
        get
        {

            if (_fadeComponent == null)
            {
                _fadeComponent = wholePanel.GetComponent<Fade>();
            }
            return _fadeComponent;
        }
    }

    public void Event_Click()
    {
        // Clicks are ignored in hands-free mode, where the gaze timer calls Event_Click_Action
        // directly instead.
        if (!VR3DInputManager.instance.handsFreeMode)
        {
            Event_Click_Action();
        }
    }

    private void Event_Click_Action()
    {
        switch (type)
        {
            case HotSpotType.walk:
                Tour3DManager.instance.goToScene(target);
                break;
            case HotSpotType.examine:
                Tour3DManager.instance.openPopup(this);
                // This hotspot goes invisible at once, before the manager's non-immediate
                // visibility change for all hotspots and the cursor.
                wholePanel.alpha = 0f; // KILL THE HOTSPOT
                Tour3DManager.instance.setHotspotVisibility(false, immediate: false, alsocursor: true);
                break;
            // Any other value, including an unset 0, does nothing, since the enum only defines 1
            // and 2.
            default:
                break;
        }
    }

    public void Event_MouseEnter()
    {
        objectIcon.color = highlightColor;

        if (VR3DInputManager.instance.handsFreeMode)
        {
            VR3DInputManager.instance.cursorTimer.StartTimer(Event_Click_Action);
        }
    }

    public void Event_MouseExit()
    {
        objectIcon.color = originalColor;

        if (VR3DInputManager.instance.handsFreeMode && VR3DInputManager.instance.cursorTimer)
        {
            VR3DInputManager.instance.cursorTimer.StopTimer();
        }
    }

    // Use this for initialization
    private void Awake()
    {
        touchRaycaster = GetComponent<UnityEngine.UI.GraphicRaycaster>();
        cardboardRaycaster = GetComponent<GvrPointerGraphicRaycaster>();
    }

    private void Start()
    {
    }

    // THIS IS THE WAY TO START THE FADE
    void OnEnable()
    {
        // Runs on every activation, so even Show(true) fades in; StopAllCoroutines here cancels
        // it.
        StartCoroutine(fadeComponent.fadeIn());
    }


    public void Hide(bool immediate)
    {
        if (immediate)
        {
            gameObject.SetActive(false);
        } else
        {
            // Stops both sets of coroutines so a running fade-in cannot undo the fade-out; an
            // inactive hotspot is left as it is.
            StopAllCoroutines();
            fadeComponent.StopAllCoroutines();
            if (gameObject.activeSelf)
            {
                StartCoroutine(doHide());
            }
        }
        // Always restores the icon colour and, in hands-free mode, stops the gaze timer, so a
        // pending gaze cannot fire.
        Event_MouseExit();
    }

    private IEnumerator doHide()
    {
        yield return fadeComponent.fadeIn(reverse: true);
        gameObject.SetActive(false);
    }

    public void Show(bool immediate)
    {
        if (immediate)
        {
            gameObject.SetActive(true);
        }
        else
        {
            StopAllCoroutines();
            fadeComponent.StopAllCoroutines();
            gameObject.SetActive(true);
            StartCoroutine(doShow());
        }
        Event_MouseExit();
    }

    private IEnumerator doShow()
    {
        // Reset to 0 so the fade starts from invisible even if the hotspot was already shown.
        wholePanel.alpha = 0f;
        yield return fadeComponent.fadeIn(false);
    }

    /// <summary>
    /// This is called when the "Cancel" in the popup is pressed.
    /// It cancels the fade-out and restores full opacity.
    /// </summary>
    internal void StopHiding()
    {
        StopAllCoroutines();
        fadeComponent.StopAllCoroutines();
        wholePanel.alpha = 1f; // no fade-out for you!
    }

    public void SetRaycastMode(bool cardboard)
    {
        // Exactly one raycaster is enabled; both must exist on this object, as found in Awake.
        touchRaycaster.enabled = !cardboard;
        cardboardRaycaster.enabled = cardboard;
    }

    public enum HotSpotType {
        walk = 1, examine = 2
    }
}
