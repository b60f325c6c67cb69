/*
 * Plays a sequence of tutorial panels, cross-fading one CanvasGroup into the next. Panel 0 moves
 * to panel 1 after welcomeDuration, and TourManager's hotspot event jumps to panel 2. From panel
 * 2, a popup event with a value above 1 shows panel 3 and a map event shows panel 4. From panel 2
 * onward, a click fades the current panel out, and once both events have fired, that close
 * deactivates the manager and increments the completion count kept in PlayerPrefs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TutorialManager : MonoBehaviour
{
	private const string tutorialKey = "tutorial";
	public int timesToShow = 2;
	public AnimationCurve transitionCurve;
	public float transitionTime = 0.25f;
	public List<CanvasGroup> tutorials;

	public bool showTutorial
	{
		get
		{
			// A negative timesToShow shows the tutorial every time; with 2, it shows until two
			// runs have completed.
			return timesToShow < 0 || timesToShow > timesShown;
		}
	}
 

	int timesShown
	{
		get
		{
			return PlayerPrefs.GetInt(tutorialKey, 0);
		}
		set
		{
			PlayerPrefs.SetInt(tutorialKey, value);
		}
	}

	public float welcomeDuration;
	bool transitioning = false;
	/// <summary>
	/// -1 means no panel is shown yet, so the first transition has nothing to fade out.
	/// </summary>
	int currentTutorial = -1;
	/// <summary>
	/// Starts at -1 and must be incremented by both OnBeginFourth and OnBeginFifth before
	/// tutorialEnded deactivates the manager.
	/// </summary>
	int tutorialEndedCounter = -1;

	void Awake()
	{
		foreach (CanvasGroup tut in tutorials)
		{
			tut.alpha = 0.0f;
			tut.gameObject.SetActive(false);
		}
	}

	void Start()
	{
		if (showTutorial)
		{
			goToTutorial(0);
		}
		else
		{
			gameObject.SetActive(false);
		}
	}
  
	void Update()
	{ 
		// Panels 0 and 1 advance by timer and events, so clicks count only from panel 2 on.
		if(currentTutorial > 1)
		{
			if (Input.GetMouseButtonDown(0))
			{
				if(!transitioning)
				closeTutorial();
			}
		}
	}
	void goToTutorial(int index)
	{
		StartCoroutine(doGoToTutorial(index));
	}

	IEnumerator doGoToTutorial(int index)
	{
		this.transitioning = true;
		float t = 0;
		tutorials[index].gameObject.SetActive(true);
		// The outgoing panel fades from its current alpha, so an interrupted fade does not jump to
		// full opacity.
		float startAlpha = (currentTutorial >= 0)?tutorials[currentTutorial].alpha:0.0f;
		while (t <= 1)
		{   
			tutorials[index].alpha = Mathf.Lerp(0, 1, transitionCurve.Evaluate(t));
			if (currentTutorial >= 0)
				tutorials[currentTutorial].alpha = Mathf.Lerp(startAlpha, 0, transitionCurve.Evaluate(t));
			yield return new WaitForEndOfFrame();
			// t advances after the yield, so the first frame draws t = 0; after t passes 1, the
			// exact end alphas are set below.
			t += Time.deltaTime / transitionTime;
		}
		if (currentTutorial >= 0)
		{
			tutorials[currentTutorial].alpha = 0;
			tutorials[currentTutorial].gameObject.SetActive(false);
		}
		currentTutorial = index;
		tutorials[currentTutorial].alpha = 1;
		// Called after currentTutorial is updated, so the events hooked belong to the panel now
		// shown.
		UpdateCondition();
		this.transitioning = false;
	}

	void closeTutorial()
	{
		StartCoroutine(doCloseTutorial());
	}

	IEnumerator doCloseTutorial()
	{
		// Clicks during the close fade start no second one.
		this.transitioning = true;
		float t = 0;
		float startAlpha = (currentTutorial >= 0) ? tutorials[currentTutorial].alpha : 0.0f;
		while (t <= 1)
		{
			if (currentTutorial >= 0)
				tutorials[currentTutorial].alpha = Mathf.Lerp(startAlpha, 0, transitionCurve.Evaluate(t));
			yield return new WaitForEndOfFrame();
			t += Time.deltaTime / transitionTime;
		}
		if (currentTutorial >= 0)
		{
			tutorials[currentTutorial].alpha = 0;
			tutorials[currentTutorial].gameObject.SetActive(false);
		}
		this.transitioning = false;
		 // If fewer than both end events have fired, the panel is only hidden and the manager
		 // stays active, waiting for the next event.
		 tutorialEnded();
	}
	Coroutine WelcomeCoroutine;
	void UpdateCondition()
	{
		switch (currentTutorial)
		{
			case 0:
				{
					// The handle is kept so that OnSecondTutorial can cancel the welcome timer if
					// hotspots are shown first.
					WelcomeCoroutine = StartCoroutine(firstTutorial());
					break;
				}
			case 1:
				{
					secondTutorial();
					break;
				}
			case 2:
				{
					thirdTutorial();
					break;
				}
			default:
				{
					break;
				}
		}
	}

	IEnumerator firstTutorial()
	{
		// Subscribed while panel 0 is up, so showing hotspots during panel 0 or panel 1 jumps
		// straight to panel 2.
		TourManager.instance.OnShowHotspots += OnSecondTutorial;
		yield return new WaitForSecondsRealtime(welcomeDuration);
		goToTutorial(1);
	}
	void secondTutorial()
	{ }

	void OnSecondTutorial(bool value)
	{
		if(value)
		{
			if(WelcomeCoroutine != null)
			StopCoroutine(WelcomeCoroutine);
			goToTutorial(2);
			TourManager.instance.OnShowHotspots -= OnSecondTutorial;
		}
	}

	void thirdTutorial()
	{
		TourManager.instance.OnPopupOpened += OnBeginFourth;
		TourManager.instance.OnMapOpened += OnBeginFifth;
	}
	void OnBeginFourth(int value)
	{
		if(value   > 1)
		{
			TourManager.instance.OnPopupOpened -= OnBeginFourth;
			goToTutorial(3);
			tutorialEndedCounter++;
		}
	}


	void OnBeginFifth(int value)
	{
			// Unsubscribes on the first map event, whatever its value, so panel 4 is shown once.
			TourManager.instance.OnMapOpened -= OnBeginFifth; 
			goToTutorial(4);
			tutorialEndedCounter++; 
	}

	void tutorialEnded()
	{
		if(tutorialEndedCounter > 0)
		{
            Debug.Log("Tutorial Ended!");
			gameObject.SetActive(false);
			// The incremented count is read back by showTutorial on later runs.
			timesShown++;
		}
	}

}
