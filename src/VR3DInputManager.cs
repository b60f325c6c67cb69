using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.XR;

/// <summary>
/// Singleton that switches between touchscreen and cardboard modes and routes Escape and tap input.
/// </summary>
public class VR3DInputManager : MonoBehaviour {


    public static VR3DInputManager instance;

    public inputMode currentInputMode;

    /// <summary>
    /// This has been operated as an UI script, so it SHOULD work fine that way. Hopefully.
    /// </summary>
    public Canvas floorCanvas;
    /// <summary>
    /// Operated exactly like floorCanvas, in UIElements
    /// </summary>
    public Image pointerSprite;
    public ModelViewer modelViewer2d;

    /// <summary>
    /// A reference to the GameObject (button) allowing users to (re-)enter VR mode in iOs.
    /// It should be non-null when performing the "instance check"
    /// </summary>
    public GameObject cardboardButton;

    // Some modes to facilitate rendering on various platform and the runtime switch

    /// <summary>
    /// Engage simplified mode: no popups and ONLY touch events (double tap to teleport, one tap to go next)
    /// </summary>
    public bool simplifiedMode;
    /// <summary>
    /// Hotspots are always enabled: there is no mechanism to make them appear/disappear through a touch event (e.g. it's winter raining...)
    /// </summary>
    public bool hotspotsAlwaysEnabled;
    /// <summary>
    /// Switch between modes allowing/forbidding touch events
    /// </summary>
    public bool handsFreeMode;

    public UICursorTimer cursorTimer;
    
    public Camera MainCamera;
    public MonoBehaviour TouchCameraInput;
    public GraphicRaycaster raycaster2d;
    public GvrPointerGraphicRaycaster raycaster3d;
    public GameObject UIRoot2D;
    public List<GameObject> Only2D;
    public List<GameObject> Only3D;
    public float gazeTimer = 3;

    public static Camera UICamera
    {
        get
        {
            return instance.MainCamera; 
        }
    }

    public bool IsCardboardEnabled { get; private set; }

    void Awake()
    {
        if (instance == null) {
            instance = this;
            IsCardboardEnabled = false;
            AdjustScene();
        }
        else {
            // A duplicate manager destroys its whole GameObject, together with any other
            // components on it.
            Destroy(gameObject);
        }
    }

    // Use this for initialization
    void Start () {
        // Always starts in 2D, which also logs an "Off" analytics event at startup.
        SwitchTo2D();

        Application.targetFrameRate = 60;

        switch (currentInputMode) {
            case inputMode.touchscreen:
                Set2DUIEnabled(true);
                break;
            case inputMode.headset:
                // The cardboard coroutine runs after the 2D one, so the headset mode stays.
                SwitchToCardboard();
                Recenter();
                break;
        }
        cursorTimer.StopTimer();
    }

    // Update is called once per frame
    void Update () {
        switch (currentInputMode) {
            case inputMode.headset:
                if (Input.GetKeyDown(KeyCode.F5)) {
                    Recenter();
                }
                if (Input.GetKeyDown(KeyCode.Escape))
                {
                    if (Tour3DManager.instance.isPopupOpened)
                        Tour3DManager.instance.closePopups(false);
                    else
                        SwitchTo2D();
                }
                break;
            case inputMode.touchscreen:
                if (Input.GetKeyDown(KeyCode.Escape) && Tour3DManager.instance.isPopupOpened)
                {
                    Tour3DManager.instance.closePopups(false);
                }
                break;
        }

        // Avoid further clicks as soon as a UIElement is clicked
        if (EventSystem.current.IsPointerOverGameObject())
        {
            return;
        }

        if (Input.GetMouseButtonDown(0) && Tour3DManager.instance.isSceneLoaded)
        {
            if (simplifiedMode)
            {
                // Simple next-scene on clicks
                Tour3DManager.instance.goToNextScene();
            } else
            {
                // In headset mode, a tap anywhere closes an open popup; on touchscreen, the
                // popup's own controls close it.
                if (Tour3DManager.instance.isPopupOpened 
                    && instance.currentInputMode == inputMode.headset
                    )
                {
                    Tour3DManager.instance.closePopups(false);
                }
                else if (!hotspotsAlwaysEnabled)
                {
                    // A tap toggles the hotspots unless they are configured to stay on.
                    Tour3DManager.instance.showHotspots = !Tour3DManager.instance.showHotspots;
                }
            }
        }
	}

    void AdjustScene() {
        pointerSprite.enabled = currentInputMode == inputMode.headset;
    }

    public void Recenter() {
        InputTracking.Recenter();
    }

    public void SwitchToCardboard()
    {
        Tour3DManager.instance.closePopups(false);
        TouchCameraInput.enabled = false;
        if (raycaster3d)
            raycaster3d.enabled = true;
        if (raycaster2d)
            raycaster2d.enabled = false;
        if (TeleportManager.Instance)
            TeleportManager.Instance.SetRaycastMode(true);
        Set2DUIEnabled(false);
        IsCardboardEnabled = true;
        // The mode flags are set only in the coroutine, a frame later, so handsFreeMode is still
        // false right after this call.
        StartCoroutine(doSwitchToCardboard());
        if (Tour3DManager.instance.googleAnalytics)
        {
            Tour3DManager.instance.googleAnalytics.LogEvent(new EventHitBuilder()
                    .SetEventCategory("3D")
                    .SetEventAction("Cardboard"));
        }
    }

    IEnumerator doSwitchToCardboard()
    {
        // The XR device loads on the next frame, so XR is enabled only after yielding once.
        XRSettings.LoadDeviceByName("cardboard");
        yield return null;
        XRSettings.enabled = true;
        currentInputMode = inputMode.headset;
        handsFreeMode = true;
        ResetCameras();
        AdjustScene();
    }

    public void SwitchTo2D()
    {
        Tour3DManager.instance.closePopups(false);
        TouchCameraInput.enabled = true;
        if (raycaster3d)
            raycaster3d.enabled = false;
        if (raycaster2d)
            raycaster2d.enabled = true;
        if (TeleportManager.Instance)
            TeleportManager.Instance.SetRaycastMode(false);
        Set2DUIEnabled(true);
        IsCardboardEnabled = false;
        StartCoroutine(doSwitchTo2D());
        if (Tour3DManager.instance.googleAnalytics)
        {
            Tour3DManager.instance.googleAnalytics.LogEvent(new EventHitBuilder()
                    .SetEventCategory("3D")
                    .SetEventAction("Off"));
        }
    }

    void Set2DUIEnabled(bool state)
    {
        UIRoot2D.SetActive(state);
        if (Only2D != null)
        {
            Only2D.ForEach(delegate(GameObject o)
            {
                o.SetActive(state);
            });
        }
        if (Only3D != null)
        {
            Only3D.ForEach(delegate (GameObject o)
            {
                o.SetActive(!state);
            });
        }
    }

    IEnumerator doSwitchTo2D()
    {
        // An empty device name unloads the XR device; the mode flags change only after a frame.
        XRSettings.LoadDeviceByName(string.Empty);
        yield return null;
        currentInputMode = inputMode.touchscreen;
        handsFreeMode = false;
        // Stops a gaze timer that may still be running from headset mode.
        cursorTimer.StopTimer();
        AdjustScene();
    }

    void ResetCameras()
    {
        for (int i = 0; i < Camera.allCameras.Length; i++)
        {
            Camera cam = Camera.allCameras[i];
            // Only stereo-rendering cameras are reset, so head tracking starts from a neutral
            // local pose.
            if (cam.enabled && cam.stereoTargetEye != StereoTargetEyeMask.None)
            {
                cam.transform.localPosition = Vector3.zero;
                cam.transform.localRotation = Quaternion.identity;
            }
        }
    }
    public enum inputMode
    {
        headset,
        touchscreen
    }
}
