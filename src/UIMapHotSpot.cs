/*
 * A map hotspot icon that registers itself as the static instance in Awake, fades in whenever it
 * is enabled, and fades out before deactivating when hidden. position is the icon's world
 * position, and toggleMap forwards to TourManager.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIMapHotSpot : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so the last one to awake is the one referenced.
    /// </summary>
    public static UIMapHotSpot instance;

    public Transform iconTransform;

    public CanvasGroup wholePanel;
    Fade _fadeComponent;
    Fade fadeComponent
    {
        get
        {
            if (_fadeComponent == null) _fadeComponent = wholePanel.GetComponent<Fade>();
            return _fadeComponent;
        }
    }
    public Vector3 position { get { return iconTransform.position; } }

    private void Awake()
    {
        instance = this;
    }

    private void OnEnable()
    {
        StartCoroutine(fadeComponent.fadeIn());
    }

    public void Hide(bool immediate)
    {
        if (immediate)
        {
            gameObject.SetActive(false);
        }
        else
        {
            StopAllCoroutines();
            fadeComponent.StopAllCoroutines();
            // A coroutine cannot start on an inactive object, so an icon that is already hidden is
            // left as it is.
            if(gameObject.activeSelf)
            StartCoroutine(doHide());
        }
    }

    IEnumerator doHide()
    {
        yield return fadeComponent.fadeIn(true);
        this.gameObject.SetActive(false);
    }

    internal void StopHiding()
    {

        StopAllCoroutines();
        fadeComponent.StopAllCoroutines();
        // Cancels any pending hide and makes the icon fully visible again.
        wholePanel.alpha = 1;
    }

    public void toggleMap()
    {
        TourManager.instance.toggleMap();
    }
}
