/*
 * Switches a tour scene between touchscreen and headset input and sends taps and edit keys to the
 * TourManager singleton. Each switch sets the raycasters, touch camera input and 2D/3D-only
 * objects at once. A coroutine then loads the XR device, waits one frame, and only after that
 * updates the input mode and pointer sprite. In edit mode, keys and a DPad axis edit hotspots. In
 * tour mode, a click that is not over UI advances the scene, closes popups or toggles hotspots.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class VRInputManager : MonoBehaviour
{
	public enum inputMode { headset = 0, touchscreen = 1 };

	public static VRInputManager instance;

	public inputMode currentInputMode;

	public Canvas floorCanvas;
	public Image pointerSprite;
	public ModelViewer modelViewer2d;
	public GameObject cardboardButton;

	public bool simplifiedMode = false;

	public bool hotspotsAlwaysEnabled = false;

	public bool handsFreeMode = false;

	public UICursorTimer cursorTimer;

	public float gazeTimer = 3f;

	/// <summary>
	/// This resolves through the static instance, so a VRInputManager must have survived Awake.
	/// </summary>
	public static Camera UICamera
	{
		get
		{
			return instance.MainCamera;
		}
	}
	/// <summary>
	/// Each switch method sets this at once, before its coroutine runs.
	/// </summary>
	public bool IsCardboardEnabled
	{
		get;
		private set;
	}

	public Camera MainCamera;
	public MonoBehaviour TouchCameraInput;
	public GraphicRaycaster raycaster2d;
	public GvrPointerGraphicRaycaster raycaster3d;
	public GameObject UIRoot2D;
	public List<GameObject> Only2D;
	public List<GameObject> Only3D;

	private int prevDPadX;

	void Awake()
	{
		// Any later manager destroys its whole game object, so only the first one stays
		// registered.
		if (VRInputManager.instance==null)
		{
			VRInputManager.instance = this;
			this.IsCardboardEnabled = false;
			this.AdjustScene ();
		}
		else
		{
			Destroy(this.gameObject);
		}
	}

	void Start()
	{
		// Start always passes through 2D mode first, which also closes popups and loads the empty
		// XR device; headset mode then switches to the cardboard, whose coroutine runs after the 2D one.
		this.SwitchTo2D ();
		Application.targetFrameRate = 60;
		switch (this.currentInputMode) {
		case inputMode.touchscreen:
			this.Set2DUIEnabled (true);
			break;
		case inputMode.headset:
			this.SwitchToCardboard ();
			this.Recenter ();
			break;
		}
		this.cursorTimer.StopTimer ();
	}

	void Update()
	{
		if (TourManager.instance.userMode == TourManager.UserMode.edit) {
			this.handleEditInput ();
		}

		// Edit input has already run above this check. A click over UI skips both tap handling and
		// the headset keys below for that frame.
		if (EventSystem.current.IsPointerOverGameObject ())
			return;

		// In simplified mode a tap advances the scene. Otherwise, in headset mode with a popup
		// open, it closes popups; failing that, it toggles hotspots unless they stay always on.
		if (Input.GetMouseButtonDown (0) && TourManager.instance.isSceneLoaded && TourManager.instance.userMode == TourManager.UserMode.tour) {
			if (this.simplifiedMode) {
				TourManager.instance.goToNextScene ();
			} else if (TourManager.instance.isPopupOpened () && instance.currentInputMode == inputMode.headset) {
				TourManager.instance.closePopups ();
			} else if (!this.hotspotsAlwaysEnabled) {
				TourManager.instance.showHotspots = !TourManager.instance.showHotspots;
			}
		}
		switch (this.currentInputMode) {
		case inputMode.headset:
			if (Input.GetKeyDown (KeyCode.F5))
			{
				this.Recenter ();
			}
			if (Input.GetKeyDown (KeyCode.Escape))
			{
				this.SwitchTo2D ();
			}
			break;
		}
	}

	void AdjustScene()
	{
		// The gaze pointer is visible only in headset mode. This runs again at the end of each
		// switch coroutine, once the mode has changed.
		this.pointerSprite.enabled = this.currentInputMode == inputMode.headset;
	}

	public void Recenter()
	{
		UnityEngine.XR.InputTracking.Recenter();
	}

	void handleEditInput()
	{
		// Rounding turns the axis into -1, 0 or 1. Acting only on a change gives one step per
		// press instead of one per frame.
		int curDPadX = Mathf.RoundToInt (Input.GetAxis ("DPad X"));
		if (curDPadX != this.prevDPadX) {
			this.prevDPadX = curDPadX;
			if (curDPadX < 0) {
				TourManager.instance.editPrevHotspot ();
			} else if (curDPadX > 0) {
				TourManager.instance.editNextHotspot ();
			}
		}
		if (Input.GetButtonDown ("Start")) { // start
			TourManager.instance.addNewHotspot ();
		} else if (Input.GetButtonDown ("Back")) { //back
			TourManager.instance.deleteSelectedHotspot ();
		}
		if (Input.GetKeyDown (KeyCode.Keypad1)) {
			TourManager.instance.setHotspotType (HotSpotDefinition.HotSpotType.walk);
		} else if (Input.GetKeyDown (KeyCode.Keypad2)) {
			TourManager.instance.setHotspotType (HotSpotDefinition.HotSpotType.examine);
		} else if (Input.GetKeyDown (KeyCode.Keypad3)) {
			TourManager.instance.setHotspotType (HotSpotDefinition.HotSpotType.listen);
		} else if (Input.GetKeyDown (KeyCode.Keypad4)) {
			TourManager.instance.setHotspotType (HotSpotDefinition.HotSpotType.photo);
		} else if (Input.GetKeyDown (KeyCode.Keypad5)) {
			TourManager.instance.setHotspotType (HotSpotDefinition.HotSpotType.model);
		}
		if (Input.GetKeyDown(KeyCode.PageUp)) {
			TourManager.instance.increaseHotspotTarget(1);
		} else if(Input.GetKeyDown(KeyCode.PageDown)) {
			TourManager.instance.increaseHotspotTarget(-1);
		}
		// GetKey is used here, not GetKeyDown, so holding Home or End rotates by 0.001 every
		// frame.
		if (Input.GetKey (KeyCode.Home)) {
			TourManager.instance.rotate (-0.001f);
		} else if (Input.GetKey (KeyCode.End)) {
			TourManager.instance.rotate (0.001f);
		}
	}

	public void SwitchToCardboard()
	{
		TourManager.instance.closePopups ();
		this.TouchCameraInput.enabled = false;
		this.raycaster3d.enabled = true;
		this.raycaster2d.enabled = false;
		this.Set2DUIEnabled (false);
		this.IsCardboardEnabled = true;
		// IsCardboardEnabled changes right away, but currentInputMode and handsFreeMode change
		// only after the coroutine's one-frame wait.
		StartCoroutine (doSwitchToCardboard());
		if (TourManager.instance.googleAnalytics) {
			TourManager.instance.googleAnalytics.LogEvent (new EventHitBuilder ().SetEventCategory ("VR").SetEventAction ("Cardboard"));
		}
	}

	private IEnumerator doSwitchToCardboard()
	{
        UnityEngine.XR.XRSettings.LoadDeviceByName("cardboard");
		// The device load takes effect at the end of the frame, so XR is enabled only on the next
		// frame.
		yield return null;
		UnityEngine.XR.XRSettings.enabled = true;
		this.currentInputMode = VRInputManager.inputMode.headset;
		this.handsFreeMode = true;
		// Cameras are reset only after XR has been enabled.
		ResetCameras ();
		this.AdjustScene ();
	}

	public void SwitchTo2D()
	{
		TourManager.instance.closePopups ();
		this.TouchCameraInput.enabled = true;
		this.raycaster3d.enabled = false;
		this.raycaster2d.enabled = true;
		this.Set2DUIEnabled (true);
		this.IsCardboardEnabled = false;
		StartCoroutine (doSwitchTo2D ());
		if (TourManager.instance.googleAnalytics) {
			TourManager.instance.googleAnalytics.LogEvent (new EventHitBuilder ().SetEventCategory ("VR").SetEventAction ("Off"));
		}
	}

	private void Set2DUIEnabled(bool state)
	{
		// True shows the 2D root and the Only2D objects and hides Only3D; false does the reverse.
		// A null list is skipped.
		this.UIRoot2D.SetActive (state);
		if (this.Only2D != null)
		{
			this.Only2D.ForEach (o => {
				o.SetActive (state);
			});
		}
		if (this.Only3D != null)
		{
			this.Only3D.ForEach (o => {
				o.SetActive (!state);
			});
		}
	}

	private IEnumerator doSwitchTo2D()
	{
        UnityEngine.XR.XRSettings.LoadDeviceByName(string.Empty);
        // This has the same one-frame wait as the headset switch, so the mode fields lag the 2D UI
        // changes by one frame.
        yield return null;
		this.currentInputMode = VRInputManager.inputMode.touchscreen;
		this.handsFreeMode = false;
		this.cursorTimer.StopTimer ();
		this.AdjustScene ();
	}

	private void ResetCameras()
	{
		Camera[] cameras = Camera.allCameras;
		for (int i = 0; i < cameras.Length; i++) {
			Camera cam = cameras[i];
			// Only enabled cameras that render to a stereo eye are moved to their parent's origin
			// with no rotation.
			if (cam.enabled && cam.stereoTargetEye != StereoTargetEyeMask.None) {
				cam.transform.localPosition = Vector3.zero;
				cam.transform.localRotation = Quaternion.identity;
			}
		}
	}
}
