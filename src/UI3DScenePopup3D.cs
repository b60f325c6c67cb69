/*
 * Shows a world-space popup with the pages of a UIHotspot3dObject, placed at repositionTransform
 * and faded through the first CanvasGroup on this object or below it. The field t holds fade
 * progress from 0 to 1 and is shared by OpenPopup, fade and fadeIn. Arrows page through the
 * content by click or, in hands-free mode, by the gaze timer of VR3DInputManager.
 */
using Localization;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UI3DScenePopup3D : MonoBehaviour
{
    public GameObject TextPanel;
    public TextMeshProUGUI TextArea;

    public GameObject ImagePanel;
    public Image ImageArea;
    
    public GameObject nextArrow;
    public GameObject prevArrow;
    private int currentPage;

    public Transform repositionTransform;

    private UIHotspot3dObject sourceHotspot;

    public AnimationCurve fadeCurve;
    /// <summary>
    /// alphaStart is left at 0 and alphaEnd is 1, so each Lerp yields its third argument and the
    /// drawn alpha equals the curve value at t.
    /// </summary>
    private float alphaStart, alphaEnd = 1;
    private float timeStart;
    private float t;

    /// <summary>
    /// Reference to the CanvasGroup that fades in/out
    /// </summary>
    private CanvasGroup _wholePanel;
    public float fadeDuration = 0.25f;

    private void Start()
    {
    }

    public void OpenPopup(UIHotspot3dObject fromHotspot, bool immediate = false)
    {
        sourceHotspot = fromHotspot;
        SetCurrentPage(0);
        RepositionPopup();
        gameObject.SetActive(true);
        if (!immediate)
        {
            // Alpha goes to 0 first; fade reads t back from it, so the fade-in starts from
            // invisible even if the popup was already shown.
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

    private void RepositionPopup()
    {
        // Copies the anchor's world pose, then clears the local roll so the popup stays level.
        transform.position = repositionTransform.position;
        transform.rotation = repositionTransform.rotation;
        Vector3 newLocalRot = transform.localRotation.eulerAngles;
        newLocalRot.z = 0.0f;
        transform.localRotation = Quaternion.Euler(newLocalRot);
    }

    private void SetCurrentPage(int index)
    {
        if (sourceHotspot != null && sourceHotspot.PopupPages != null && sourceHotspot.PopupPages.Length > 0)
        { 
            // With three pages, index 3 wraps to page 0. With no hotspot or no pages nothing
            // changes and the previous content stays.
            currentPage = index % sourceHotspot.PopupPages.Length;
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

            // Next shows only before the last page and Prev only after the first; a single page
            // hides both.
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
            // A close on an inactive popup does nothing; otherwise the fade-out resumes from the
            // current t, so a half-open popup fades from where it stopped.
            StopAllCoroutines();
            StartCoroutine(doClosePopup());
        }
    }

    private IEnumerator doClosePopup()
    {
        yield return fadeIn(true);
        setAlpha(0);
        gameObject.SetActive(false);        
    }

    public void Next_Event_MouseEnter()
    {
        if (VR3DInputManager.instance.handsFreeMode)
        {
            VR3DInputManager.instance.cursorTimer.StartTimer(Next_Event_Click);
        }
    }

    public void Next_Event_MouseExit()
    {
        if (VR3DInputManager.instance.handsFreeMode && VR3DInputManager.instance.cursorTimer)
        {
            VR3DInputManager.instance.cursorTimer.StopTimer();
        }
    }

    public void Next_Event_Click()
    {
        // Stops the gaze timer first so the same hover cannot fire again, then advances the page.
        Next_Event_MouseExit();
        NextPage();
    }

    public void Prev_Event_MouseEnter()
    {
        if (VR3DInputManager.instance.handsFreeMode)
        {
            VR3DInputManager.instance.cursorTimer.StartTimer(Prev_Event_Click);
        }
    }

    public void Prev_Event_MouseExit()
    {
        if (VR3DInputManager.instance.handsFreeMode && VR3DInputManager.instance.cursorTimer)
        {
            VR3DInputManager.instance.cursorTimer.StopTimer();
        }
    }

    public void Prev_Event_Click()
    {
        Prev_Event_MouseExit();
        PrevPage();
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
                // At fadeDuration 0.25 and 60 frames per second, t gains about 0.067 a frame, so a
                // fade takes about 15 frames.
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
        // t is snapped to its end and alpha is set from t without the curve, so a fade always ends
        // at exactly 0 or 1.
        t = reverse ? 0 : 1;
        setAlpha(Mathf.Lerp(alphaStart, alphaEnd, t));
    }

    /// <summary>
    /// Sets fade parameters and fades in/out
    /// </summary>
    /// <param name="fIn">Fade: True = In, False = Out</param>
    public void fade(bool fIn)
    {

        if (!gameObject.activeSelf)
        {
            // Coroutines cannot run on an inactive object, so the end state is applied at once.
            t = fIn ? 1 : 0;
            setAlpha(t);
            return;
        }

        StopAllCoroutines();
        // The current alpha becomes the progress, so a reversed fade continues from what is
        // visible; the argument is negated because fadeIn takes reverse.
        t = wholePanel.alpha;
        StartCoroutine(fadeIn(!fIn));
    }

    public void setAlpha(float value)
    {
        wholePanel.alpha = value;
    }
}
