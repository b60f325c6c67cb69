/*
 * Runs the menu as cross-fading pages, one per Page value, in the order of pageCanvases. GoToPage
 * gives the chosen page a target of 1 and every other page 0. Each frame, every page's position
 * moves toward its target, and MenuPage turns that position into alpha, activation, input blocking
 * and appear messages. Start shows any error message left by another scene.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using System.Linq;

public class MenuNavigation : MonoBehaviour
{
	/// <summary>
	/// These values are used as list indices, so pageCanvases must follow this order; none (-1) is
	/// not a valid index for GoToPage.
	/// </summary>
	public enum Page
	{
		none = -1,
		main = 0,
		credits = 1,
		arList = 2,
		vrList = 3
	};

	[NamedArray(typeof(MenuNavigation.Page))]
	public List<CanvasGroup> pageCanvases;
	private List<MenuPage> menuPages;

	public MenuErrorPopup errorPopup;
	public PermissionsErrorPopup permissionErrorPopup;
	public MenuMainAppPopup mainAppPopup;

	public AnimationCurve transitionCurve;
	public float transitionTime;

    public static MenuNavigation instance { get; protected set; }

    private void Awake()
    {
        MenuNavigation.instance = this;
		Application.targetFrameRate = 60;
		menuPages = new List<MenuPage>();
		for (int i = 0; i < this.pageCanvases.Count; i++) {
			menuPages.Add (new MenuPage () { canvasGroup = this.pageCanvases [i], transitionCurve = this.transitionCurve });
		}
		// _t starts at -1, so Init's 0 passes the setter's equality check, hiding each page and
		// making it transparent and non-blocking.
		menuPages.ForEach (p => {
			p.Init();
		});

        this.mainAppPopup.gameObject.SetActive (true);
    }

	public void GoToPage(Page page)
	{
		ResetTargets ();
		menuPages [(int)page].target = 1;
	}

	private void ResetTargets()
	{
		menuPages.ForEach (p => {
			p.target = 0;
		});
	}

	public void GoToCredits()
	{
		this.GoToPage (Page.credits);
	}

	public void GoToMain()
	{
		this.GoToPage (Page.main);
	}

	public void GoToVRList()
	{
		this.GoToPage (Page.vrList);
	}

	public void GoToARList()
	{
		this.GoToPage (Page.arList);
	}

    public void OpenWebsite(string url)
    {
        Application.OpenURL (url);
    }
	
	void Update ()
	{
		menuPages.ForEach (p => {
			// For example, with transitionTime 0.5 at 60 fps each step is about 0.033, so a fade
			// takes 30 frames.
			p.Update(Time.deltaTime / this.transitionTime);
		});
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			this.BackButtonPressed();
		}
	}

	private void BackButtonPressed()
	{
		// During a cross-fade two pages are enabled, so Escape does nothing until the fade ends.
		if (menuPages.Count(p => p.enabled) == 1) { // only one page enabled
			if (menuPages [0].enabled) { // the main one
				Application.Quit();
			} else {
				this.GoToMain ();
			}
		}
	}

    void Start()
    {
        this.GoToPage (Page.main);
        // The message comes through a shared object and is cleared once shown, so it appears only
        // once.
        if (CrossLevelVariables.instance != null && ! string.IsNullOrWhiteSpace(CrossLevelVariables.instance.CrossLevelErrorMessage)) {
            this.errorPopup.ShowMessage (CrossLevelVariables.instance.CrossLevelErrorMessage);
            CrossLevelVariables.instance.CrossLevelErrorMessage = string.Empty;
        } else {
            this.errorPopup.CloseMessage ();
        }
    }

    void OnEnable()
    {
        if (GoogleAnalyticsV4.instance == null) {
            return;
        }
        GoogleAnalyticsV4.instance.LogScreen("Menu");
    }
}

internal class MenuPage
{
	public CanvasGroup canvasGroup;
	private float _t = -1;
	private float clampedValue;
	public AnimationCurve transitionCurve;
	public float target;

	public bool enabled { get { return this._t > 0; } }
	private float t 
	{ 
		get { 
			return this._t;	
		}
		set { 
			clampedValue = Mathf.Clamp01(value);
			if (clampedValue == _t)
				return;
			canvasGroup.gameObject.SetActive (clampedValue > 0);
			// OnAppearing is sent only when t rises from zero or below. OnAppeared is sent when t
			// reaches 1, and equal values return early, so each fade-in sends it once.
			if (_t <= 0 && clampedValue > 0) {
				canvasGroup.gameObject.SendMessage ("OnAppearing", SendMessageOptions.DontRequireReceiver);
			}
			if (clampedValue >= 1) {
				canvasGroup.gameObject.SendMessage ("OnAppeared", SendMessageOptions.DontRequireReceiver);
			}
			canvasGroup.alpha = this.transitionCurve.Evaluate (clampedValue);
			canvasGroup.blocksRaycasts = clampedValue>=1;
			this._t = clampedValue;
		} 
	}

	public void Init()
	{
		this.t = 0;
	}

	public void Update(float delta)
	{
		if (this.target == t)
			return;
		// The setter's clamp stops overshoot: with a target of 1, t at 0.98 plus a delta of 0.05
		// becomes 1.
		t += delta * Mathf.Sign(this.target - t);
	}
}
