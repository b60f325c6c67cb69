// vrscene3d, the 3D tour: three teleport destinations with walk and examine hotspots, the page
// popups (2D and 3D), the input manager with its camera rig and the model from the asset bundle.
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>
    /// Builds the 3D tour. It creates the managers, the player rig, three destinations with
    /// hotspots, the two page popups and the model loader, then fills in the fields that link them
    /// to one another.
    /// </summary>
    static void VrScene3D()
    {
        Build.EventSystem();
        var manager = Build.Obj<Tour3DManager>("Tour3DManager", null);
        var teleport = Build.Obj<TeleportManager>("TeleportManager", null);
        var menu = Build.Obj<Scene3DMenu>("Scene3DMenu", null);
        var input = Build.Obj<VR3DInputManager>("VR3DInputManager", null);
        menu.cardboard = input;

        var player = Build.Obj("Player", null);
        // input.TouchCameraInput is later read with GetComponent<LeanTouch> from the returned
        // camera, so it relies on LeanTouch being the type passed here.
        var (camera, cursor, timer, pointer, hint) = Rig(player.transform, typeof(Lean.Touch.LeanTouch));
        // Tour3DManager.goToScene moves the Player root onto each destination's position, so the
        // view always stands 1.6 units above the current destination.
        camera.transform.localPosition = new Vector3(0, 1.6f, 0);
        // PopupAnchor hangs under the camera, so it follows the view. It becomes the 3D popup's
        // repositionTransform.
        var anchor = Build.At(Build.Obj<Transform>("PopupAnchor", camera.transform), 0, 0, 2);

        // Order matters: Tour3DManager indexes TeleportManager.destinations, and its Start calls
        // goToScene(0), so the player begins at the origin.
        Vector3[] places = { new Vector3(0, 0, 0), new Vector3(10, 0, 0), new Vector3(10, 0, 10) };
        for (int i = 0; i < places.Length; i++)
        {
            var destination = Build.Obj<TeleportDestination>("Destination" + i, null);
            destination.transform.position = places[i];
            teleport.destinations.Add(destination);
        }
        // Target values 1, 2 and 0 on destinations 0, 1 and 2 close a loop over the three places.
        var walk = UIHotspot3dObject.HotSpotType.walk;
        Hotspot3D(teleport.destinations[0], "WalkTo1", walk, 1, new Vector3(2, 1, 3));
        Hotspot3D(teleport.destinations[1], "WalkTo2", walk, 2, new Vector3(0, 1, 3));
        Hotspot3D(teleport.destinations[2], "WalkTo0", walk, 0, new Vector3(-2, 1, 3));
        // Only destination 0 gets an examine hotspot. The returned object is kept so its pages can
        // be filled in next.
        var examine = Hotspot3D(teleport.destinations[0], "Examine", UIHotspot3dObject.HotSpotType.examine, 0,
            new Vector3(-2, 1.5f, 3));
        // Each page has either text in both languages (Text and TextEn) or an image; the second
        // page has only the painting sprite.
        examine.PopupPages = new[]
        {
            new UIHotspot3dObject.PopupPage { Text = "La sala delle feste", TextEn = "The ballroom" },
            new UIHotspot3dObject.PopupPage { Image = Build.Sprite("painting") },
            new UIHotspot3dObject.PopupPage { Text = "Il soffitto affrescato", TextEn = "The frescoed ceiling" },
        };

        // Ui2D receives input.SwitchToCardboard and menu.BackToMenu as its button actions, and
        // hands the menu's scene-name label back through out.
        var (ui2d, root2d, cardboard, back) = Ui2D(input.SwitchToCardboard, menu.BackToMenu, out menu.SceneNameLabel);

        // The 2D popup lives on the screen canvas and uses plain Buttons for its arrows. The 3D
        // popup below instead gets click, enter and exit handlers through Build.Triggers.
        var popup2D = Build.Ui<UI3DScenePopup2D>("Popup2D", ui2d.transform);
        popup2D.fadeCurve = Build.Curve();
        Transform panel = PagePanels(popup2D, out popup2D.TextPanel, out popup2D.TextArea, out popup2D.ImagePanel, out popup2D.ImageArea);
        popup2D.nextArrow = Build.Btn("NextArrow", panel, null, popup2D.NextPage).gameObject;
        popup2D.prevArrow = Build.Btn("PrevArrow", panel, null, popup2D.PrevPage).gameObject;
        // The close button calls manager.closePopups with false, so both popups close with their
        // fade, and the hotspots and cursor fade back in rather than snapping.
        Build.On(Build.Btn("ClosePopup", panel, "errorClose").onClick, manager.closePopups, false);
        // Tour3DManager.openPopup opens this popup in touchscreen mode and popup3D in any other
        // mode.
        Build.Off(popup2D);

        // The 3D popup is a root object with its own Canvas. Its GvrPointerGraphicRaycaster is the
        // one later handed to input.raycaster3d.
        var popup3D = Build.Ui<UI3DScenePopup3D>("Popup3D", null, typeof(Canvas), typeof(GvrPointerGraphicRaycaster));
        popup3D.fadeCurve = Build.Curve();
        popup3D.repositionTransform = anchor;
        panel = PagePanels(popup3D, out popup3D.TextPanel, out popup3D.TextArea, out popup3D.ImagePanel, out popup3D.ImageArea);
        popup3D.nextArrow = Build.Ui<Image>("NextArrow", panel).gameObject;
        Build.Triggers(popup3D.nextArrow, popup3D.Next_Event_Click, popup3D.Next_Event_MouseEnter, popup3D.Next_Event_MouseExit);
        popup3D.prevArrow = Build.Ui<Image>("PrevArrow", panel).gameObject;
        Build.Triggers(popup3D.prevArrow, popup3D.Prev_Event_Click, popup3D.Prev_Event_MouseEnter, popup3D.Prev_Event_MouseExit);
        Build.On(Build.Btn("ClosePopup", panel, "errorClose").onClick, manager.closePopups, false);
        Build.Off(popup3D);

        // Tour3DManager.unloadObjects, called from its OnDestroy, unloads all asset bundles with
        // their objects, including the one loaded from this path.
        var model = Build.Obj<LoadModelFromAssetBundle>("ModelRoot", null);
        model.AssetBundlePath = Server + "bundles/museum3d";
        model.PrefabName = "Museum";

        // Starting in touchscreen mode means openPopup uses popup2D until the input mode changes.
        input.currentInputMode = VR3DInputManager.inputMode.touchscreen;
        input.gazeTimer = 2;
        input.pointerSprite = pointer;
        input.cardboardButton = cardboard.gameObject;
        input.cursorTimer = timer;
        input.MainCamera = camera;
        input.TouchCameraInput = camera.GetComponent<Lean.Touch.LeanTouch>();
        input.raycaster2d = ui2d.GetComponent<GraphicRaycaster>();
        input.raycaster3d = popup3D.GetComponent<GvrPointerGraphicRaycaster>();
        input.UIRoot2D = root2d;
        // Only2D and Only3D tie objects to one mode: the back button to 2D, and the hint returned
        // by Rig to 3D.
        input.Only2D = new List<GameObject> { back.gameObject };
        input.Only3D = new List<GameObject> { hint.gameObject };

        // All four fields must be set before the manager's Start runs goToScene(0), which moves
        // player and closes both popups. A null popup would throw there; a null cursor is skipped.
        manager.player = player.transform;
        manager.popup2D = popup2D;
        manager.popup3D = popup3D;
        manager.cursor = cursor;
    }

    /// <summary>
    /// Puts a hotspot on its own canvas under the given destination, at offset at in that
    /// destination's local space, so it moves with it.
    /// </summary>
    static UIHotspot3dObject Hotspot3D(TeleportDestination destination, string name, UIHotspot3dObject.HotSpotType type,
        int target, Vector3 at)
    {
        var hotspot = Build.Ui<UIHotspot3dObject>(name, destination.transform,
            typeof(Canvas), typeof(GraphicRaycaster), typeof(GvrPointerGraphicRaycaster));
        hotspot.transform.localPosition = at;
        hotspot.type = type;
        hotspot.target = target;
        var panel = Build.Ui("Panel", hotspot.transform);
        hotspot.wholePanel = Build.Fade(panel).GetComponent<CanvasGroup>();
        hotspot.objectIcon = Build.Ui<Image>("Icon", panel.transform);
        // The icon sprite is looked up by the enum's name, "walk" or "examine".
        hotspot.objectIcon.sprite = Build.Sprite(type.ToString());
        hotspot.originalColor = Color.white;
        hotspot.highlightColor = Color.yellow;
        Build.Triggers(hotspot.gameObject, hotspot.Event_Click, hotspot.Event_MouseEnter, hotspot.Event_MouseExit);
        return hotspot;
    }

    /// A page popup's fading panel with its text and image panels; returns the panel.
    static Transform PagePanels(Component popup, out GameObject textPanel, out TextMeshProUGUI textArea,
        out GameObject imagePanel, out Image imageArea)
    {
        // The text and image panels are both children of the returned panel, which the callers
        // also use to hang the arrows and the close button.
        var panel = Build.Ui<CanvasGroup>("Panel", popup.transform, typeof(Image)).transform;
        textPanel = Build.Ui("TextPanel", panel);
        textArea = Build.Tmp("TextArea", textPanel.transform);
        imagePanel = Build.Ui("ImagePanel", panel);
        imageArea = Build.Ui<Image>("ImageArea", imagePanel.transform);
        return panel;
    }
}
