// vrscene, the panorama tour: TourManager with its renderers, canvases and prefabs, the input
// manager with its camera rig, the menu, the tutorial and the helper scripts.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static partial class Scenes
{
    static void VrScene()
    {
        Build.EventSystem();
        Build.Obj<ResourcesLoader>("ResourcesLoader", null);
        var tour = Build.Obj<TourManager>("TourManager", null);
        // The menu first: on Escape it sees cardboard mode before the input manager leaves it.
        var menu = Build.Obj<SceneMenu>("SceneMenu", null);
        // The input manager is built after the menu, keeping the order the note above needs.
        var input = Build.Obj<VRInputManager>("VRInputManager", null);
        menu.cardboard = input;

        // TouchLook is passed in as the camera's touch input component. Rig returns the camera,
        // cursor, timer, pointer sprite and headset hint, in that order.
        var (camera, cursor, timer, pointer, hint) = Rig(Build.Obj("Player", null).transform, typeof(TouchLook));
        var scale = pointer.gameObject.AddComponent<PlatformConditionalScale>();
        scale.targetPlatform = RuntimePlatform.Android;
        // The pointer is halved only when the platform is Android.
        scale.targetScale = new Vector3(0.5f, 0.5f, 0.5f);
        // The crosshair sits on the pointer's CursorCanvas and starts inactive;
        // tour.crosshairObject receives it below.
        var crosshair = Build.Off(Build.Ui<Image>("Crosshair", pointer.transform.parent));

        // The sphere: one renderer per eye.
        var sphere = Build.Obj("EquiSphere", null);
        // Shader.Find looks shaders up by name. Both eye renderers start on the plain shader, and
        // the fade shader is handed to the tour as transitionShader.
        Shader normal = Shader.Find("Tour/Equirectangular"), transition = Shader.Find("Tour/EquirectangularFade");
        MeshRenderer left = Renderer("LeftEye", sphere, normal), right = Renderer("RightEye", sphere, normal);
        // FloorLogo is not one of the tour's eye renderers. It starts on the plain shader, and
        // PlatformConditionalShader holds the mobile shader for Android.
        var conditional = Renderer("FloorLogo", sphere, normal).gameObject.AddComponent<PlatformConditionalShader>();
        conditional.targetPlatform = new List<RuntimePlatform> { RuntimePlatform.Android };
        conditional.targetShader = Shader.Find("Tour/Mobile");

        // The floor canvas uses the Gvr pointer raycaster, which becomes input.raycaster3d; the 2D
        // canvas has the plain GraphicRaycaster.
        var floor = Build.Ui<Canvas>("FloorCanvas", null, typeof(GvrPointerGraphicRaycaster));
        floor.gameObject.AddComponent<ResizeFloorCanvas>();

        // What follows the gaze: the loading indicator turns with the camera, the map hotspot keeps
        // within reach of its yaw.
        var gaze = Build.Ui<Canvas>("GazeCanvas", null);
        gaze.gameObject.AddComponent<CopyCameraRotation>().directlyCopy = true;
        // The indicator sits 3 units ahead along the gaze canvas's local z.
        var loading = Build.At(Build.Ui<Image>("LoadingIndicator", gaze.transform), 0, 0, 3);
        var mapAnchor = Build.Obj<CopyCameraRotationAxis>("MapAnchor", null);
        mapAnchor.sourceAxis = mapAnchor.targetAxis = CopyCameraRotationAxis.Axis.Y;
        mapAnchor.tolleranceRange = 60;
        // The map hotspot has its own Canvas and hangs under the anchor, 1.2 below and 2.5 ahead
        // of it.
        var map = Build.At(Build.Ui<UIMapHotSpot>("MapHotspot", mapAnchor.transform, typeof(Canvas)), 0, -1.2f, 2.5f);
        Build.Fade(map.gameObject);
        // Build.Fade has just added the CanvasGroup, so GetComponent finds it.
        map.wholePanel = map.GetComponent<CanvasGroup>();
        map.iconTransform = Build.Ui<Image>("MapIcon", map.transform).transform;
        Build.On(map.gameObject.AddComponent<Button>().onClick, map.toggleMap);
        // Ui2D writes the scene label straight into menu.SceneNameLabel through its out parameter.
        // It also wires the cardboard button to the input manager and the back button to the menu.
        var (ui2d, root2d, cardboard, back) = Ui2D(input.SwitchToCardboard, menu.BackToMenu, out menu.SceneNameLabel);
        var viewer2d = Build.Ui<ModelViewer>("ModelViewer2D", ui2d.transform);
        var tutorial = Build.Ui<TutorialManager>("Tutorial", ui2d.transform);
        tutorial.welcomeDuration = 3;
        tutorial.transitionCurve = Build.Curve();
        // Each step becomes a CanvasGroup panel named Tutorial0 to Tutorial4 and is added to
        // tutorial.tutorials in this order; the list is added to, not replaced.
        string[] steps = { "Welcome", "Tap to show the hotspots", "Look at a hotspot", "Swipe the pages", "Open the map" };
        for (int i = 0; i < steps.Length; i++)
        {
            var panel = Build.Ui<CanvasGroup>("Tutorial" + i, tutorial.transform);
            Build.Tmp("Text", panel.transform, steps[i]);
            tutorial.tutorials.Add(panel);
        }
        // Starts inactive, and its click calls tour.closePopups.
        var closePopups = Build.Off(Build.Btn("ClosePopup", ui2d.transform, "errorClose", tour.closePopups));
        // The edit canvas is a root of its own, inactive at start, and reaches the tour as
        // editCanvas.
        var edit = Build.Off(Build.Ui<EditUIManager>("EditCanvas", null, typeof(Canvas)));
        edit.hotspostTargetText = Build.Text("EditTarget", edit.transform);

        var tools = Build.Obj<TakeScreenshot>("Tools", null);
        var normalizer = tools.gameObject.AddComponent<ImagePositionNormalizer>();
        normalizer.positions = new[] { new Vector2(512, 256), new Vector2(256, 768) };
        normalizer.reference = new Vector2(1024, 1024);

        input.currentInputMode = VRInputManager.inputMode.touchscreen;
        input.gazeTimer = 2;
        input.floorCanvas = floor;
        input.pointerSprite = pointer;
        input.modelViewer2d = viewer2d;
        input.cardboardButton = cardboard.gameObject;
        input.cursorTimer = timer;
        input.MainCamera = camera;
        // The TouchLook that Rig added to the camera.
        input.TouchCameraInput = camera.GetComponent<TouchLook>();
        // The two raycasters come from the 2D canvas and the floor canvas built above.
        input.raycaster2d = ui2d.GetComponent<GraphicRaycaster>();
        input.raycaster3d = floor.GetComponent<GvrPointerGraphicRaycaster>();
        input.UIRoot2D = root2d;
        // Only2D holds the back button and Only3D the headset hint.
        input.Only2D = new List<GameObject> { back.gameObject };
        input.Only3D = new List<GameObject> { hint.gameObject };

        // Server always ends in a slash here, as Program ensures, so the join has no double or
        // missing separator.
        tour.webBaseUrl = Server + "vrtours/";
        tour.loadFrom = Source;
        // With the resources source, the folder and definition file are left unset here. The file
        // source adds ".xml" to TourFile, and the web source uses it bare.
        if (Source != TourManager.SourceType.resources)
        {
            tour.resourcesFolder = TourFolder;
            tour.definitionFile = Source == TourManager.SourceType.file ? TourFile + ".xml" : TourFile;
        }
        tour.editCanvas = edit.gameObject;
        tour.cursor = cursor;
        // The loading indicator gets its Fade, and so its CanvasGroup, here rather than when it
        // was built.
        tour.loadingIndicators = new List<Fade> { Build.Fade(loading.gameObject) };
        tour.LeftRenderer = left;
        tour.RightRenderer = right;
        tour.normalShader = normal;
        tour.transitionShader = transition;
        tour.flipShaderOnPlatforms = new List<RuntimePlatform> { RuntimePlatform.Android };
        tour.transitionCurve = Build.Curve();
        tour.transitionTime = 0.4f;
        tour.equiSphere = sphere;
        tour.floorCanvas = floor;
        tour.ui2dCanvas = ui2d;
        tour.mapHotspot = map;
        tour.cardboardButton = cardboard.gameObject;
        tour.closePopupButton = closePopups.gameObject;
        tour.crosshairObject = crosshair.gameObject;
        tour.tutorialRoot = tutorial.gameObject;
        // The package error label starts inactive under the 2D canvas.
        tour.packageErrorObject = Build.Off(Build.Label("PackageError", ui2d.transform, "downloadError").gameObject);

        // The mixer and its Narration group are made in code, with AmbientVolume set to 0. Hotspot
        // audio is routed to Narration.
        var mixer = new AudioMixer { name = "Mixer" };
        mixer.SetFloat("AmbientVolume", 0);
        // Each prefab helper builds its own prefab asset root.
        tour.hotSpotUIPrefab = HotspotPrefab(new AudioMixerGroup { name = "Narration", audioMixer = mixer });
        tour.popupUIPrefab = DetailPopupPrefab();
        tour.popupUIPrefab2d = DetailPopup2DPrefab();
        tour.modelUIPrefab = ModelPopupPrefab();
        tour.modelUIPrefab2d = ModelPopup2DPrefab();
        tour.mapUIPrefab = MapPopupPrefab();
    }

    /// The camera under the player rig, with its touch input, the gaze pointer and, on a canvas before
    /// the eyes, the cursor, its timer and the pointer sprite; the headset hint copies its rotation.
    static (Camera, UICursor, UICursorTimer, Image, Text) Rig(Transform player, System.Type touchInput)
    {
        // The camera gets PointerPosition, the given touch input type and the MainCamera tag, the
        // tag Camera.main looks up.
        var camera = Build.Obj<Camera>("MainCamera", player, typeof(PointerPosition), touchInput);
        camera.gameObject.tag = "MainCamera";
        // The cursor canvas is a child of the camera, so the cursor, timer and pointer move with
        // the view.
        var canvas = Build.Ui<Canvas>("CursorCanvas", camera.transform).transform;
        var cursor = Build.Ui<UICursor>("Cursor", canvas, typeof(Image));
        Build.Fade(cursor.gameObject);
        // The hint is a root with its own Canvas, outside the camera. CopyRotation takes the
        // camera's transform as its source instead.
        var hint = Build.Ui<Text>("HeadsetHint", null, typeof(Canvas));
        hint.text = "Cardboard";
        hint.gameObject.AddComponent<CopyRotation>().rotationSource = camera.transform;
        // The tuple order is camera, cursor, timer, pointer sprite, hint, the same order VrScene
        // deconstructs.
        return (camera, cursor, Build.Ui<UICursorTimer>("CursorTimer", canvas, typeof(Image)), Build.Ui<Image>("PointerSprite", canvas), hint);
    }

    /// The 2D canvas and, in its root, the scene's label, the cardboard button and the menu button.
    static (Canvas, GameObject, Button, Button) Ui2D(UnityAction toCardboard, UnityAction toMenu, out Text label)
    {
        var ui2d = Build.Ui<Canvas>("UI2DCanvas", null, typeof(GraphicRaycaster));
        // The label and both buttons share UIRoot2D, so deactivating that root hides them
        // together.
        var root = Build.Ui("UIRoot2D", ui2d.transform).transform;
        label = Build.Text("SceneLabel", root);
        var cardboard = Build.Btn("CardboardButton", root, null, toCardboard);
        // DisableIfVRUnsupported sits on the cardboard button itself.
        cardboard.gameObject.AddComponent<DisableIfVRUnsupported>();
        return (ui2d, root.gameObject, cardboard, Build.Btn("BackToMenuButton", root, "back", toMenu));
    }

    /// <summary>
    /// Each renderer gets a new Material of its own, so the eyes do not share one material.
    /// </summary>
    static MeshRenderer Renderer(string name, GameObject parent, Shader shader)
    {
        var renderer = Build.Obj<MeshRenderer>(name, parent.transform);
        renderer.sharedMaterial = new Material(shader);
        return renderer;
    }

    static GameObject HotspotPrefab(AudioMixerGroup output)
    {
        GameObject root = Build.Prefab("Hotspot");
        var hotspot = root.AddComponent<UIHotSpotObject>();
        // Pivot holds Object, and Object holds the icon and the edit overlay. The hotspot and
        // RepositionWithController get the same pivot and object transforms.
        var pivot = Build.Ui("Pivot", root.transform);
        var panel = Build.Ui("Object", pivot.transform);
        // Fade puts the CanvasGroup on Object, which wholePanel reads below.
        Build.Fade(panel);
        hotspot.pivotTransform = (RectTransform)pivot.transform;
        hotspot.objectTransform = (RectTransform)panel.transform;
        hotspot.wholePanel = panel.GetComponent<CanvasGroup>();
        hotspot.objectIcon = Build.Ui<Image>("Icon", panel.transform);
        // Each sprite comes from an 8 by 8 texture named after its role.
        hotspot.walkSprite = Build.Sprite("walk");
        hotspot.examineSprite = Build.Sprite("examine");
        hotspot.photoSprite = Build.Sprite("photo");
        hotspot.listenSpriteOff = Build.Sprite("listenOff");
        hotspot.listenSpriteOn = Build.Sprite("listenOn");
        hotspot.modelSprite = Build.Sprite("model");
        hotspot.originalColor = Color.white;
        hotspot.highlightColor = Color.yellow;
        hotspot.audioPlayer = root.AddComponent<AudioSource>();
        // Hotspot audio plays through the group passed in.
        hotspot.audioPlayer.outputAudioMixerGroup = output;
        var edit = root.AddComponent<RepositionWithController>();
        edit.pivotTransform = hotspot.pivotTransform;
        edit.objectTransform = hotspot.objectTransform;
        edit.editOverlayObj = Build.Off(Build.Ui<Image>("EditOverlay", panel.transform).gameObject);
        // RepositionWithController starts disabled, and its overlay inactive.
        edit.enabled = false;
        // The hotspot root gets click, enter and exit through an EventTrigger, not a Button, so
        // both click and gaze in Commands reach it.
        Build.Triggers(root, hotspot.Event_Click, hotspot.Event_MouseEnter, hotspot.Event_MouseExit);
        return root;
    }

    /// A popup prefab with its pivot and panel (the CanvasGroup that fades), the panel as out.
    static T Popup<T>(string name, out Transform panel) where T : UIPopupBase
    {
        // Prefab has already given the root a RectTransform before T is added.
        var popup = Build.Prefab(name).AddComponent<T>();
        panel = PopupPanel(popup);
        return popup;
    }

    /// <summary>
    /// Pivot holds Panel. Panel carries the CanvasGroup and Image, and callers fill its transform.
    /// </summary>
    static Transform PopupPanel(UIPopupBase popup)
    {
        var pivot = Build.Ui("Pivot", popup.transform);
        var panel = Build.Ui<CanvasGroup>("Panel", pivot.transform, typeof(Image));
        popup.pivotTransform = (RectTransform)pivot.transform;
        popup.objectTransform = (RectTransform)panel.transform;
        popup.wholePanel = panel;
        popup.fadeCurve = Build.Curve();
        return panel.transform;
    }

    /// Next and previous arrows as buttons paging the popup's definitions.
    static void Arrows(UIPopupBase popup, Transform panel)
    {
        // The arrows are Buttons whose clicks page through the definitions; the 3D detail popup
        // uses plain Images driven by triggers instead.
        popup.nextArrow = Build.Btn("NextArrow", panel, null, popup.nextDefinition).gameObject;
        popup.previousArrow = Build.Btn("PrevArrow", panel, null, popup.previousDefinition).gameObject;
    }

    static GameObject DetailPopupPrefab()
    {
        var popup = Popup<UIPopupObject>("Popup", out Transform panel);
        popup.titleText = Build.Tmp("Title", panel);
        popup.popupImage = Build.Ui<RawImage>("Image", panel);
        popup.popupText = Build.Tmp("Text", panel);
        popup.popupCollider = panel.gameObject.AddComponent<BoxCollider>();
        // The panel gets click and exit entries but no enter entry, since Triggers skips null
        // actions.
        Build.Triggers(panel.gameObject, popup.Event_Click, null, popup.Event_Exit);
        popup.nextArrow = Build.Ui<Image>("NextArrow", panel).gameObject;
        Build.Triggers(popup.nextArrow, popup.Next_Event_Click, popup.Next_Event_MouseEnter, popup.Next_Event_MouseExit);
        popup.previousArrow = Build.Ui<Image>("PrevArrow", panel).gameObject;
        Build.Triggers(popup.previousArrow, popup.Prev_Event_Click, popup.Prev_Event_MouseEnter, popup.Prev_Event_MouseExit);
        return popup.gameObject;
    }

    static GameObject DetailPopup2DPrefab()
    {
        var popup = Popup<UIPopupObject2d>("Popup2D", out Transform panel);
        popup.titleText = Build.Tmp("Title", panel);
        // The image root and the image are both sized 800 by 600. Rect's cast holds because Ui
        // gave the object a RectTransform.
        popup.imageRootTransform = Build.Rect(Build.Size(Build.Ui<Image>("ImageRoot", panel), 800, 600));
        popup.imageRootObject = popup.imageRootTransform.gameObject;
        popup.popupImage = Build.Size(Build.Ui<RawImage>("Image", popup.imageRootTransform), 800, 600);
        popup.textRootObject = Build.Ui("TextRoot", panel);
        popup.popupText = Build.Tmp("Text", popup.textRootObject.transform);
        Build.Btn("CloseButton", panel, "errorClose", popup.CloseButtonPressed);
        Arrows(popup, panel);
        return popup.gameObject;
    }

    static GameObject ModelPopupPrefab()
    {
        var popup = Popup<UIPopupModel>("ModelPopup", out Transform panel);
        popup.titleText = Build.Tmp("Title", panel);
        popup.textBackground = Build.Ui<Image>("TextBackground", panel).gameObject;
        popup.popupText = Build.Tmp("Text", popup.textBackground.transform);
        popup.modelViewer = Build.Ui<ModelViewer>("ModelViewer", panel);
        popup.popupCollider = panel.gameObject.AddComponent<BoxCollider>();
        popup.UILayerId = 5;
        Build.Triggers(panel.gameObject, popup.Event_Click, null, popup.Event_Exit);
        Arrows(popup, panel);
        return popup.gameObject;
    }

    static GameObject ModelPopup2DPrefab()
    {
        var popup = Popup<UIPopupModel2d>("ModelPopup2D", out Transform panel);
        popup.titleText = Build.Tmp("Title", panel);
        popup.textBackground = Build.Ui<Image>("TextBackground", panel).gameObject;
        popup.popupText = Build.Tmp("Text", popup.textBackground.transform);
        popup.UILayerId = 5;
        // Each direction button sends a fixed int; RotateLeft, for example, calls
        // SetRotationX(-1).
        Build.On(Build.Btn("RotateLeft", panel).onClick, popup.SetRotationX, -1);
        Build.On(Build.Btn("RotateRight", panel).onClick, popup.SetRotationX, 1);
        Build.On(Build.Btn("RotateUp", panel).onClick, popup.SetRotationY, 1);
        Build.On(Build.Btn("RotateDown", panel).onClick, popup.SetRotationY, -1);
        Build.On(Build.Btn("ZoomIn", panel).onClick, popup.SetZoom, 1);
        Build.On(Build.Btn("ZoomOut", panel).onClick, popup.SetZoom, -1);
        // One stop button carries three listeners, run in this order: X rotation, Y rotation and
        // zoom, each set to 0.
        var stop = Build.Btn("RotateStop", panel).onClick;
        Build.On(stop, popup.SetRotationX, 0);
        Build.On(stop, popup.SetRotationY, 0);
        Build.On(stop, popup.SetZoom, 0);
        Build.Btn("CloseButton", panel, "errorClose", popup.CloseButtonPressed);
        Arrows(popup, panel);
        return popup.gameObject;
    }

    static GameObject MapPopupPrefab()
    {
        var popup = Popup<UIPopupMap>("MapPopup", out Transform panel);
        popup.titleText = Build.Tmp("Title", panel);
        popup.popupImage = Build.Ui<RawImage>("MapImage", panel);
        popup.imageCollider = panel.gameObject.AddComponent<BoxCollider>();
        popup.pointer = Build.Rect(Build.Ui<Image>("Pointer", popup.popupImage.transform));
        // The map image calls EnablePointer with true on enter and false on exit. The panel keeps
        // its own click and exit entries.
        Build.Trigger(popup.popupImage.gameObject, EventTriggerType.PointerEnter, popup.EnablePointer, true);
        Build.Trigger(popup.popupImage.gameObject, EventTriggerType.PointerExit, popup.EnablePointer, false);
        Build.Triggers(panel.gameObject, popup.Event_Click, null, popup.Event_Exit);
        Arrows(popup, panel);

        // The pin is a separate prefab asset, stored on the popup as pinPrefab.
        var pin = Build.Prefab("Pin").AddComponent<UIPin>();
        pin.myTransform = (RectTransform)pin.transform;
        pin.myButton = pin.gameObject.AddComponent<Button>();
        pin.gameObject.AddComponent<Image>();
        pin.normalPinColor = Color.white;
        pin.normalPinColorHighlighted = Color.gray;
        pin.currentPinColor = Color.red;
        pin.currentPinColorHighlighted = Color.yellow;
        // Pin clicks call goToScene. The four colors cover normal and current pins, each plain and
        // highlighted.
        Build.On(pin.myButton.onClick, pin.goToScene);
        popup.pinPrefab = pin.gameObject;
        return popup.gameObject;
    }
}
