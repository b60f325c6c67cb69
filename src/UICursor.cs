/*
 * Places the cursor image on the local z axis at the pointer's hit distance in each LateUpdate,
 * and scales it by the same distance so it keeps a constant apparent size. When
 * PointerPosition.hideCursor is set, it hides by colour instead. Fading in and out goes through
 * the Fade component on the same object.
 */
using UnityEngine;
using UnityEngine.UI;

public class UICursor : MonoBehaviour
{
	private Fade myFade;
	RectTransform myTransform;
	Image myImage;
	Vector3 currentPosition = Vector3.zero;
	Vector3 currentScale = Vector3.one;

	public float defaultDistance = 5f;

	Color normalColor;
	Color transparentColor;

	void Awake()
	{
		myFade = GetComponent<Fade>();
		myTransform = GetComponent<RectTransform>();
		myImage = GetComponent<Image>();
	}
	// Use this for initialization
	void Start()
	{
		// Starts invisible and is shown at once only when a VR3DInputManager instance exists.
		myFade.setAlpha(0);
		normalColor = myImage.color;
		transparentColor = new Color(0, 0, 0, 0);
		if(VR3DInputManager.instance)
		{
			myFade.setAlpha(1f);
		}
	}

	void LateUpdate()
	{
		if (PointerPosition.hideCursor)
		{
			// Hiding by colour leaves the Fade alpha untouched, so the cursor reappears at its
			// faded state.
			myImage.color = transparentColor;
			return;
		}
		else myImage.color = normalColor;
		
		// A distance of zero or less means nothing was hit, so defaultDistance is used: a hit at 3
		// gives z 3 and scale 3, and no hit gives 5 and 5.
		if (PointerPosition.currentDistance > 0)
		{
			currentPosition.z = PointerPosition.currentDistance;
		}
		else
		{
			currentPosition.z = defaultDistance;
		}
		currentScale.x = currentScale.y = currentScale.z = currentPosition.z;
		myTransform.localPosition = currentPosition;
		myTransform.localScale = currentScale;
	}

	public void FadeIn(bool immediate = false)
	{
		// Any running fade is stopped first, so two coroutines do not both drive Fade's t and
		// alpha.
		myFade.StopAllCoroutines();
		if (immediate)
		{
			myFade.setAlpha(1);
		}
		else
		{
			// The coroutine is started on the Fade component, so Fade's StopAllCoroutines can stop
			// it.
			myFade.StartCoroutine(myFade.fadeIn());
		}
	}

	public void FadeOut(bool immediate = false)
	{
		myFade.StopAllCoroutines();
		if (immediate)
		{
			myFade.setAlpha(0);
		}
		else
		{
			myFade.StartCoroutine(myFade.fadeIn(true));
		}
	}
}
