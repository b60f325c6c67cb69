using Localization;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Popup shown on the 2D canvas; pages come from the hotspot passed to OpenPopup, and fading drives
/// the CanvasGroup alpha through a shared t in 0..1.
/// </summary>
public class UI3DScenePopup2D : MonoBehaviour
{
    public GameObject TextPanel;
    public TextMeshProUGUI TextArea;

    public GameObject ImagePanel;
    public Image ImageArea;
    
    public GameObject nextArrow;
    public GameObject prevArrow;
    private int currentPage;

    private UIHotspot3dObject sourceHotspot;

    public AnimationCurve fadeCurve;
    /// <summary>
    /// Only alphaEnd is initialised; alphaStart defaults to 0, so Lerp maps t straight onto alpha
    /// 0..1.
    /// </summary>
    private float alphaStart, alphaEnd = 1;
    private float timeStart;
    private float t;

    /// <summary>
    /// Reference to the CanvasGroup that fades in/out
    /// </summary>
    private CanvasGroup _wholePanel;
    public float fadeDuration = 0.25f;

    // Use this for initialization
    private void Start()
    {
        // Seeds t from the panel's current alpha so a first fade continues from whatever opacity
        // the prefab starts with.
        t = wholePanel.alpha;
    }

    public void OpenPopup(UIHotspot3dObject fromHotspot, bool immediate = false)
    {
        sourceHotspot = fromHotspot;
        // The page is set before activation so the first visible frame already shows page 0 and
        // the right arrows.
        SetCurrentPage(0);
        gameObject.SetActive(true);
        if (!immediate)
        {
            setAlpha(0);
            fade(true);
        }
        else
        { 
            // A close fade still running would hide the popup again, and t must match the alpha.
            StopAllCoroutines();
            t = 1;
            setAlpha(1);
        }
    }

    private void SetCurrentPage(int index)
    {
        if (sourceHotspot != null && sourceHotspot.PopupPages != null && sourceHotspot.PopupPages.Length > 0)
        { 
            // Modulo keeps forward steps in range (3 pages: 3 % 3 = 0), but a negative index stays
            // negative in C# (-1 % 3 = -1); PrevPage relies on the prev arrow being hidden on page
            // 0.
            currentPage = index % sourceHotspot.PopupPages.Length;
            // A page with a sprite shows only the image; its text is ignored.
            if (sourceHotspot.PopupPages[currentPage].Image)
            {
                ImagePanel.SetActive(true);
                TextPanel.SetActive(false);
                ImageArea.sprite = sourceHotspot.PopupPages[currentPage].Image;
                ImageArea.preserveAspect = true;
            }
            else
            {
                ImagePanel.SetActive(false);
                TextPanel.SetActive(true);
                TextArea.text = sourceHotspot.PopupPages[currentPage].LocalizedText;
            }

            // Arrows reflect the clamped page, so there is no next on the last page and no prev on
            // the first.
            nextArrow.SetActive(currentPage < sourceHotspot.PopupPages.Length - 1);
            prevArrow.SetActive(currentPage > 0);
        }
    }

    /// <summary>
    /// Closes the popup by fading it, unless specified
    /// </summary>
    /// <param name="immediate"></param>
    public void ClosePopup(bool immediate = false)
    {
        if (immediate)
        {
            setAlpha(0);
            gameObject.SetActive(false);
        } else if (gameObject.activeSelf)
        {
            // Stops a running fade-in so it cannot raise alpha again while the fade-out runs.
            StopAllCoroutines();
            StartCoroutine(doClosePopup());
        }
    }

    private IEnumerator doClosePopup()
    {
        yield return fadeIn(true);
        // Forces alpha to exactly 0 before deactivation so a later reopen does not flash old
        // opacity.
        setAlpha(0);
        gameObject.SetActive(false);        
    }

    public void NextPage()
    {
        SetCurrentPage(currentPage + 1);
    }

    public void PrevPage()
    {
        SetCurrentPage(currentPage - 1);
    }

    /// <summary>
    /// Grab the CanvasGroup from the wholePanel. If none was present, initializes it
    /// </summary>
    CanvasGroup wholePanel
    {
        get
        {

            if (_wholePanel == null)
            {
                _wholePanel = GetComponentInChildren<CanvasGroup>();
            }
            return _wholePanel;
        }
    }

    /// <summary>
    /// Fades in/out depending on the set reverse bool given
    /// </summary>
    /// <param name="reverse">False to fade in, True to fade out</param>
    /// <returns></returns>
    public IEnumerator fadeIn(bool reverse = false)
    {
        if (!reverse)
        {
            while (t < 1)
            {
                // With fadeDuration 0.25 and a 60 fps frame of about 0.0167 s, t grows by about
                // 0.067 per frame, so a full fade takes about 15 frames.
                t += Time.deltaTime / fadeDuration;
                setAlpha(Mathf.Lerp(alphaStart, alphaEnd, fadeCurve.Evaluate(t)));
                yield return new WaitForEndOfFrame();
            }
        }
        else
        { // disabled when setting alpha to 0
            while (t > 0)
            {
                t -= Time.deltaTime / fadeDuration;
                setAlpha(Mathf.Lerp(alphaStart, alphaEnd, fadeCurve.Evaluate(t)));
                yield return new WaitForEndOfFrame();
            }
        }
        // Snaps t to its end value because the last step usually overshoots 0 or 1.
        t = reverse ? 0 : 1;
        setAlpha(Mathf.Lerp(alphaStart, alphaEnd, t));
    }

    /// <summary>
    /// Sets fade parameters and fades in/out
    /// </summary>
    /// <param name="fIn">Fade: True = In, False = Out</param>
    public void fade(bool fIn)
    {

        // Coroutines cannot start on an inactive object, so the end state is applied at once
        // instead.
        if (!gameObject.activeSelf)
        {
            t = fIn ? 1 : 0;
            setAlpha(t);
            return;
        }

        StopAllCoroutines();
        // Restarting from the current alpha lets a reversed fade continue without a jump.
        t = wholePanel.alpha;
        StartCoroutine(fadeIn(!fIn));
    }

    public void setAlpha(float value)
    {
        wholePanel.alpha = value;
    }
}
