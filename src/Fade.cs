/*
 * Fades the CanvasGroup on this object by driving its alpha through fadeCurve from a coroutine.
 * The field t holds the fade's progress and is shared by both directions, so a reverse fade
 * started halfway continues from that point instead of jumping. fade(true) fades in and
 * fade(false) fades out. On an inactive object, fade sets the end alpha directly, because a
 * coroutine cannot run there.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Fade : MonoBehaviour
{
    public AnimationCurve fadeCurve;
    public float fadeDuration = 0.25f;
    /// <summary>
    /// alphaStart keeps its default of 0 here, so the alpha is the curve value scaled between 0 and
    /// 1.
    /// </summary>
    float alphaEnd = 1.0f;
    float alphaStart;
    float timeStart;
    float t;

    CanvasGroup _wholePanel;
    CanvasGroup wholePanel
    {
        get 
        {
            if (_wholePanel == null) _wholePanel = GetComponent<CanvasGroup>();
            return _wholePanel;
        }
    }

    void Start()
    {
        t = wholePanel.alpha;
    }

	public IEnumerator fadeIn(bool reverse = false)
	{
        if (!reverse)
        {

		// t moves by deltaTime / fadeDuration each frame: at 60 fps with 0.25 s, that is about
		// 0.067 per frame, so roughly 15 frames.
		while (t < 1)
		{
				t += Time.deltaTime / fadeDuration;
				setAlpha(Mathf.Lerp(alphaStart, alphaEnd, fadeCurve.Evaluate(t)));
				yield return new WaitForEndOfFrame();
			}
		}
		else
		{

			while (t > 0)
			{
				t -= Time.deltaTime / fadeDuration;
				setAlpha(Mathf.Lerp(alphaStart, alphaEnd, fadeCurve.Evaluate(t)));
				yield return new WaitForEndOfFrame();
			}
        }
		// t can overshoot past 0 or 1 in the last frame, so it is clamped and the exact end alpha
		// is set without the curve.
		t = reverse? 0 : 1;
		setAlpha(Mathf.Lerp(alphaStart, alphaEnd, t));
	}

	public void fade(bool fIn)
	{
        if (!this.gameObject.activeSelf)
        {
            t = fIn? 1f: 0f;
            setAlpha(t);
            return;
        }
        StopAllCoroutines();
        // fade's argument means "fade in", so it is negated to become fadeIn's reverse flag.
        StartCoroutine(fadeIn(!fIn));
	}

	public void setAlpha(float value)
	{
		wholePanel.alpha = value;
	}
}
