/*
 * Drives a world-space popup that pages through a list of definition objects and fades in and out.
 * applyDefinitionList stores the list and the opener, then shows the first entry. nextDefinition
 * and previousDefinition step the shared index inside a cross-fade, and subclasses override
 * applyDefinition to draw each entry. The fading flag is set for the length of any fadeIn run, so
 * page requests are ignored until that fade ends. ClosePopup stops running fades, fades out and
 * destroys the object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/* <summary>
 * Implements the listing and fading operations of tour bubbles
 */
public abstract class UIPopupBase : MonoBehaviour
{
	public RectTransform pivotTransform;
	public RectTransform objectTransform;
	public CanvasGroup wholePanel;

	public GameObject nextArrow;
	public GameObject previousArrow;

	public virtual object myOpener { get; set; }

	protected List<object> myDefinition;
	public AnimationCurve fadeCurve;
	protected bool fading;

	protected const float fadeDuration = .35f;
	protected float alphaStart;
	protected float alphaEnd = 1;
	protected Vector3 scaleStart = Vector3.zero;
	protected Vector3 scaleEnd = Vector3.one;
	protected float timeStart;

	protected float t;

	public float margin = .12f;

	/// <summary>
	/// Clamps into 0..Count-1, so paging past either end stays on the first or last entry.
	/// Assignments made before a list is set are dropped.
	/// </summary>
	protected virtual int currentDefinitionIndex
	{
		get => _currentDefinitionIndex;
		set
		{
			if (myDefinition == null) return;
			_currentDefinitionIndex = Mathf.Clamp(value, 0, myDefinition.Count - 1);
		}
	}
	protected int _currentDefinitionIndex = 0;

	protected object currentDefinition
	{
		get
		{
			if (myDefinition == null)
				return null;
			try
			{
				return myDefinition[Mathf.Clamp(currentDefinitionIndex, 0, myDefinition.Count - 1)];
			}
			catch
			{
				return null;
			}
		}
	}

	protected bool canGoForward
	{
		get
		{
			if (myDefinition == null) return false;
			return currentDefinitionIndex < myDefinition.Count - 1;
		}
	}

	protected bool canGoBack
	{
		get
		{
			if (myDefinition == null) return false;
			return currentDefinitionIndex > 0;
		}
	}

	public virtual void applyDefinitionList(List<object> definition, object opener)
	{
		myOpener = opener;
		myDefinition = definition;
		applyDefinition(0);
	}

	/// <summary>
	/// Requests that arrive while a fade runs are dropped rather than queued, so rapid clicks
	/// advance at most one page per cross-fade.
	/// </summary>
	private void applyDefinitionAnimated(int index)
	{
		if (!fading)
			StartCoroutine(doApplyDefinition(index));
	}

	protected virtual void applyDefinition(int index)
	{
		currentDefinitionIndex = index;

		if (nextArrow)
			nextArrow.SetActive(canGoForward);
		if (previousArrow)
			previousArrow.SetActive(canGoBack);
	}

	/// <summary>
	/// Fades the panel out over .2 s without scaling, swaps the content while it is invisible, then
	/// fades it back in.
	/// </summary>
	IEnumerator doApplyDefinition(int index)
	{
		yield return fadeIn(true, false, .2f);
		applyDefinition(index);
		yield return fadeIn(false, false, .2f);
	}


	public void nextDefinition()
	{
		applyDefinitionAnimated(currentDefinitionIndex + 1);
	}

	public void previousDefinition()
	{
		applyDefinitionAnimated(currentDefinitionIndex - 1);
	}

	public void OnShow()
	{
		StartCoroutine(fadeIn(false, true, fadeDuration));
	}

	/// <summary>
	/// t runs from 0 to 1 over the duration, or from 1 to 0 when reverse is set. With .35 s, a
	/// frame 0.175 s in gives t = 0.5 either way. That value goes through fadeCurve into alpha
	/// (alphaStart 0 to alphaEnd 1) and, if asked, into scale. The last step snaps to the exact end
	/// value without the curve.
	/// </summary>
	public virtual IEnumerator fadeIn(bool reverse = false, bool scale = true, float fadeDuration = fadeDuration)
	{
		fading = true;
		timeStart = Time.time;

		while (Time.time < timeStart + fadeDuration)
		{
			t = (Time.time - timeStart) / fadeDuration;
			if (reverse) t = 1 - t;

			wholePanel.alpha = Mathf.Lerp(alphaStart, alphaEnd, fadeCurve.Evaluate(t));

			if (scale)
				objectTransform.localScale = Vector3.Lerp(scaleStart, scaleEnd, fadeCurve.Evaluate(t));

			yield return 0;
		}

		t = reverse ? 0 : 1;
		wholePanel.alpha = Mathf.Lerp(alphaStart, alphaEnd, t);

		if (scale)
			objectTransform.localScale = Vector3.Lerp(scaleStart, scaleEnd, t);

		fading = false;
	}

	public void ClosePopup()
	{
		// Stopping first keeps a running fade from writing alpha and scale over the closing one.
		StopAllCoroutines();
		StartCoroutine(doClosePopup());
	}

	IEnumerator doClosePopup()
	{
		yield return fadeIn(true, true, fadeDuration);

		Destroy(gameObject);
	}

	/// <summary>
	/// Outside hands-free mode a click closes popups; in hands-free mode leaving the popup does
	/// instead, through Event_Exit.
	/// </summary>
	public void Event_Click()
	{
		if (!VRInputManager.instance.handsFreeMode)
			TourManager.instance.closePopups();
	}

	public void Event_Exit()
	{
		if (VRInputManager.instance.handsFreeMode)
			TourManager.instance.closePopups();
	}

}
