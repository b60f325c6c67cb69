// Jobs 8-15, 17, 18, 19 (the panorama tour, vrscene) and the rules they rest on, driven as a user drives the
// player: deep links, the menu, taps, clicks, gazes, drags and keys.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using Localization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Most tests open the bundled tour through its deep link and then act as a user would; tests
/// needing a changed tour copy it into the data folder or a served folder first.
/// </summary>
public class PanoramaTests
{
    const string Link = "solvidexmedia://vr/bridge/nuovopalazzo/abano.xml";

    // ---- helpers ----

    static TourManager Tour => TourManager.instance;

    /// <summary>
    /// Tour can be null until vrscene's TourManager exists, so it is checked before isSceneLoaded
    /// is read.
    /// </summary>
    static bool Loaded() => Player.Scene == "vrscene" && Tour != null && Tour.isSceneLoaded;

    /// Starts the player (by default on the bundled tour's deep link) and waits for the first scene.
    static string Open(params string[] args)
    {
        TourManager.currentLanguage = null;   // from the phone's language, English
        // With no arguments the tour's deep link is used; any arguments replace it wholly, so
        // callers that want the tour pass --link themselves.
        string data = Player.Start(args.Length > 0 ? args : new[] { "--link", Link });
        // The 60 covers tours fetched from the web.
        Assert.True(Player.Until(Loaded, 60), "the tour did not load");
        return data;
    }

    static void Settle() => Assert.True(Player.Until(Loaded), "the scene did not load");

    static GameObject Find(string name) => Commands.Find(name);

    static T Get<T>(string name) where T : Component => Find(name).GetComponent<T>();

    /// <summary>
    /// isPopupOpened is not public, so it is called by reflection; if it is renamed, GetMethod
    /// returns null and every test using PopupOpen throws.
    /// </summary>
    static bool PopupOpen => (bool)typeof(TourManager).GetMethod("isPopupOpened", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Tour, null);

    static void Near(float expected, float actual, float tolerance = 0.01f) =>
        Assert.InRange(actual, expected - tolerance, expected + tolerance);

    /// <summary>
    /// A quaternion and its negation give the same rotation, so the absolute dot product is
    /// compared with 1: equal rotations give 1 whichever sign either has.
    /// </summary>
    static void Same(Quaternion expected, Quaternion actual) => Near(1, Mathf.Abs(Quaternion.Dot(expected, actual)), 1e-4f);

    static float Ambient()
    {
        // The ambient level is read from the mixer behind Hotspot#2's audio source; the tests
        // expect -80 while a clip plays and 0 otherwise.
        Get<UIHotSpotObject>("Hotspot#2").audioPlayer.outputAudioMixerGroup.audioMixer.GetFloat("AmbientVolume", out float v);
        return v;
    }

    /// The tutorial panel shown alone and fully, or -1.
    static int Panel(TutorialManager t)
    {
        // Two panels active during a cross-fade, or one not yet at alpha 1, give -1, so a wait on
        // Panel ends only when one panel is fully in.
        var on = t.tutorials.Where(p => p.gameObject.activeSelf).ToList();
        return on.Count == 1 && on[0].alpha == 1 ? t.tutorials.IndexOf(on[0]) : -1;
    }

    /// Copies the bundled tour into dir, then applies the replacements (file, old text, new text).
    static void CopyTour(string dir, params (string file, string from, string to)[] edits)
    {
        Directory.CreateDirectory(dir);
        // Existing files are overwritten, so a folder can be copied into more than once.
        foreach (string f in Directory.GetFiles(Path.Combine(Engine.ResourcesPath, "bridge", "nuovopalazzo")))
            File.Copy(f, Path.Combine(dir, Path.GetFileName(f)), true);
        foreach (var (file, from, to) in edits)
        {
            string path = Path.Combine(dir, file);
            // Replace changes every match and leaves the file unchanged when there is none, so an
            // edit that misses shows up only in later asserts.
            File.WriteAllText(path, File.ReadAllText(path).Replace(from, to));
        }
    }

    /// <summary>
    /// Adding 0f turns -0 into 0, so equal vectors print alike: (-0, 0.5, 1.23456) gives
    /// (0,0.5,1.235) in any culture.
    /// </summary>
    static string V(Vector3 v) => string.Format(CultureInfo.InvariantCulture, "({0:0.###},{1:0.###},{2:0.###})", v.x + 0f, v.y + 0f, v.z + 0f);

    /// <summary>
    /// A missing path prints as -, so the description still lines up.
    /// </summary>
    static string Name(string path) => path == null ? "-" : Path.GetFileName(path);

    /// Everything a scene file holds, paths reduced to their file names.
    static string Describe(SceneDefinition s)
    {
        // Titles and texts are printed in both it and en, so a saved file that lost either
        // language describes differently from the loaded scene.
        var b = new StringBuilder($"rot {s.rotation} tilt {V(s.sceneTilt)} map {s.mapTag}/{s.pinTag} image {Name(s.leftImageFile)}\n");
        foreach (var h in s.hotspots)
            b.Append($"hotspot {h.id} {h.type} {h.target} {Name(h.sourceFilename)} {V(h.pivotRotation)} {V(h.pivotPosition)} {V(h.objectRotation)} {V(h.objectPosition)} {V(h.objectScale)}\n");
        foreach (var p in s.popups.Values.SelectMany(l => l))
            b.Append($"popup {p.id} {p.size} {p.objectScale} {p.orientation} {V(p.pivotRotation)} {V(p.pivotPosition)} {V(p.objectRotation)} {V(p.objectPosition)}"
                + $" image {Name(p.imageName)} {p.imageWidth}x{p.imageHeight} model {Name(p.modelName)}"
                + $" title {p.title?.GetValue("it")}|{p.title?.GetValue("en")} {p.titleSize} text {p.text?.GetValue("it")}|{p.text?.GetValue("en")} {p.textSize}\n");
        return b.ToString();
    }

    /// F8 in edit mode: the path of the file written under Exports/.
    static string Export()
    {
        // Only log lines written after F8 are searched, so an earlier export's message is not
        // taken; Last throws if none matches.
        int before = Engine.Log.Count;
        Player.Run("key F8");
        string line = Engine.Log.Skip(before).Last(l => l.StartsWith("File ") && l.EndsWith(" saved."));
        // Strips "File " (5 characters) and " saved." (7), 12 in all: "File /d/Exports/scene0.xml
        // saved." gives /d/Exports/scene0.xml.
        return line.Substring(5, line.Length - 12);
    }

    // ---- one test per job ----

    [Fact]
    public void Job08_DeepLinkLoadsTheBundledTour()
    {
        Open();
        // The link's path is split into the resources folder and the definition file.
        Assert.Equal(("bridge/nuovopalazzo", "abano.xml"), (Tour.resourcesFolder, Tour.definitionFile));
        Assert.Equal(new[] { "Ingresso", "Salone", "Cortile" }, Tour.tour.scenes.Select(s => s.name));
        Assert.Equal(new[] { "p0", "p1", "p2" }, Tour.tour.maps.Single().pins.Select(p => p.id));
        // popups is keyed by popup id; id 10 in the first scene has two pages.
        Assert.Equal(2, Tour.tour.scenes[0].popups[10].Count);
        Assert.False(VRInputManager.instance.simplifiedMode);   // mode="1": hotspots
        Assert.Equal("Ingresso", Tour.currentScene.name);
        Assert.Equal("scene0", Tour.LeftRenderer.material.GetTexture("_MainTex").name);
        Assert.Equal("scene0", Tour.RightRenderer.material.GetTexture("_MainTex").name);
    }

    [Fact]
    public void Job08_WebSourceLoadsTheTourFromTheServer()
    {
        Open("--source", "web", "--link", Link);
        Assert.Equal(3, Tour.tour.scenes.Count);
        Assert.Equal(3, Tour.tour.maps.Single().pins.Count);
        // The web download is a different texture object, so only its size is compared with the
        // bundled one.
        var bundled = Resources.Load<Texture2D>("bridge/nuovopalazzo/scene0");
        Texture shown = Tour.LeftRenderer.material.GetTexture("_MainTex");
        Assert.Equal((bundled.width, bundled.height), (shown.width, shown.height));
    }

    [Fact]
    public void Job09_ScenesChangeWithFadeRotationAndTiltAndTheEditorTurnsTextureAndFloorTogether()
    {
        Open();
        // A tenth of a second into F2's change, while the fade runs.
        Player.Run("key F2", "wait 0.1");
        Material left = Tour.LeftRenderer.material;
        // During the fade both eyes use the fade shader, the old texture as _MainTex and the new
        // as _FadeTex, with the same _Fade value somewhere between.
        Assert.Equal("Tour/EquirectangularFade", left.shader.name);
        Assert.Equal("scene1", left.GetTexture("_FadeTex").name);
        Assert.Equal("scene0", left.GetTexture("_MainTex").name);
        Assert.InRange(left.GetFloat("_Fade"), 0.1f, 0.9f);
        Assert.Equal(left.GetFloat("_Fade"), Tour.RightRenderer.material.GetFloat("_Fade"));
        Settle();
        Assert.Equal("Salone", Tour.currentScene.name);
        // Once the change is over the plain shader returns with scene1 as the main texture.
        Assert.Equal("Tour/Equirectangular", left.shader.name);
        Assert.Equal("scene1", Tour.RightRenderer.material.GetTexture("_MainTex").name);
        // Salone's tilt of 5 and 2 degrees turns the sphere, and with its rotation of 0 the floor
        // lies at 90 degrees about x only.
        Same(Quaternion.Euler(5, 0, 2), Tour.equiSphere.transform.rotation);
        Same(Quaternion.Euler(90, 0, 0), Tour.floorCanvas.transform.rotation);
        // The old scene's texture has been unloaded.
        Assert.DoesNotContain(ResourcesLoader.instance.loadedTextures.Keys, k => k.EndsWith("scene0.png"));
        Assert.True(Player.Logged("VaiAllaScena / bridge/nuovopalazzo / 1"));

        Player.Run("tap", "wait 0.5", "click Hotspot#1");   // walk hotspot to scene 0
        Settle();
        Assert.Equal("Ingresso", Tour.currentScene.name);
        // Ingresso's rot of 0.25 gives a texture offset of 0.25 and a floor turn of -360 * 0.25 =
        // -90 degrees.
        Assert.Equal(new Vector2(0.25f, 0), left.GetTextureOffset("_MainTex"));
        Same(Quaternion.Euler(90, -90, 0), Tour.floorCanvas.transform.rotation);
        Same(Quaternion.identity, Tour.equiSphere.transform.rotation);

        Player.Run("key F10", "hold End 1");   // +0.001 a frame
        float rotation = Tour.currentScene.rotation;
        // About 60 frames at +0.001 from 0.25 gives about 0.31.
        Assert.InRange(rotation, 0.3f, 0.32f);
        // The floor follows the edited rotation as the texture does: -360 * rotation about y.
        Same(Quaternion.Euler(90, -360 * rotation, 0), Tour.floorCanvas.transform.rotation);
        foreach (var r in new[] { Tour.LeftRenderer, Tour.RightRenderer })
        {
            // Both textures of both eyes move together and keep a scale of one.
            Assert.Equal(new Vector2(rotation, 0), r.material.GetTextureOffset("_MainTex"));
            Assert.Equal(new Vector2(rotation, 0), r.material.GetTextureOffset("_FadeTex"));
            Assert.Equal((Vector2.one, Vector2.one), (r.material.GetTextureScale("_MainTex"), r.material.GetTextureScale("_FadeTex")));
        }
    }

    [Fact]
    public void Job10_ExamineAndPhotoHotspotsOpenPagedPopups()
    {
        Open();
        Player.Run("tap", "wait 0.5", "click Hotspot#1", "wait 0.5");
        // The examine hotspot opens a two-page 2D popup in English, starting on page one.
        var popup = Get<UIPopupObject2d>("Popup2D");
        Assert.Equal("Entrance", popup.titleText.text);
        Assert.Equal("Page one: the palace entrance.", popup.popupText.text);
        // The first page has no PrevArrow and the last has no NextArrow.
        Assert.Null(Find("PrevArrow"));
        Player.Run("click NextArrow", "wait 0.5");
        Assert.Equal("Page two: the main door.", popup.popupText.text);
        Assert.Null(Find("NextArrow"));
        Player.Run("click PrevArrow", "wait 0.5");
        Assert.Equal("Page one: the palace entrance.", popup.popupText.text);
        Player.Run("click CloseButton", "wait 0.5");
        // Closing leaves no popup and keeps the hotspots shown.
        Assert.False(PopupOpen);
        Assert.Null(Find("Popup2D"));
        Assert.True(Tour.showHotspots);

        Player.Run("key F2");
        Settle();
        Player.Run("tap", "wait 0.5", "click Hotspot#2", "wait 0.5");   // photo
        popup = Get<UIPopupObject2d>("Popup2D");
        Assert.Equal("Fresco", popup.titleText.text);
        // A photo page shows the image root and hides the text root.
        Assert.Equal("photo", popup.popupImage.texture.name);
        Assert.True(popup.imageRootObject.activeSelf);
        Assert.False(popup.textRootObject.activeSelf);
    }

    [Fact]
    public void Job10_ModelPopupButtonsTurnAndZoomTheModelAndPagesKeepOneModelAndTheirText()
    {
        Open();
        // F1 from the first scene wraps to the last, whose Hotspot#1 opens the model popup.
        Player.Run("key F1");
        Settle();
        Player.Run("tap", "wait 0.5", "click Hotspot#1", "wait 0.5");
        Assert.Equal("Statue", Get<UIPopupModel2d>("ModelPopup2D").titleText.text);
        Assert.False(Get<UIPopupModel2d>("ModelPopup2D").textBackground.activeSelf);   // the first page has no text
        Transform model = Get<ModelViewer>("ModelViewer2D").Model;
        Assert.Equal("model(Clone)", model.name);
        Player.Run("click RotateLeft", "wait 1", "click RotateStop");   // 61 frames at 90°/s
        Same(Quaternion.Euler(0, -91.5f, 0), model.localRotation);
        Player.Run("click ZoomIn", "wait 1", "click RotateStop");
        // 1 + 0.5 * 61 / 60 is about 1.508: the zoom grows 0.5 a second over the same 61 frames.
        Near(1 + 0.5f * 61 / 60, model.localScale.x, 0.001f);
        Player.Run("click ZoomIn", "wait 3", "click RotateStop");
        // Three more seconds would pass 2, so the scale stops at 2.
        Assert.Equal(Vector3.one * 2, model.localScale);
        Player.Run("click NextArrow", "wait 0.5", "click CloseButton", "wait 0.5", "click Hotspot#1", "wait 0.5");
        Assert.Equal("The courtyard statue.", Get<UIPopupModel2d>("ModelPopup2D").popupText.text);   // reopened on page two
        Assert.True(Get<UIPopupModel2d>("ModelPopup2D").textBackground.activeSelf);

        Player.Run("click CloseButton", "wait 0.5", "click CardboardButton", "wait 0.2", "gaze Hotspot#1");   // the 3D popup
        Assert.True(Player.Until(() => PopupOpen, 3));
        var popup = Get<UIPopupModel>("ModelPopup");
        Assert.Equal("The courtyard statue.", popup.popupText.text);
        Assert.True(popup.textBackground.activeSelf);
        Player.Run("wait 0.5", "click PrevArrow", "wait 0.5");
        // Paging back to the textless first page hides the text background again.
        Assert.False(popup.textBackground.activeSelf);
        // Paging keeps a single model under the viewer rather than one per page visited.
        Assert.Equal(1, popup.modelViewer.transform.childCount);
    }

    [Fact]
    public void Job10_ListenHotspotPlaysAndDucksTheAmbient()
    {
        Open();
        Player.Run("tap", "wait 0.5", "click Hotspot#2", "wait 0.1");
        var hotspot = Get<UIHotSpotObject>("Hotspot#2");
        // The first click plays the clip, ducks the ambient to -80 and shows the on icon.
        Assert.True(hotspot.audioPlayer.isPlaying);
        Assert.Equal(-80, Ambient());
        Assert.Equal("listenOn", hotspot.objectIcon.sprite.name);
        // A second click stops the clip and restores the ambient to 0.
        Player.Run("click Hotspot#2", "wait 0.1");
        Assert.False(hotspot.audioPlayer.isPlaying);
        Assert.Equal(0, Ambient());
        Assert.Equal("listenOff", hotspot.objectIcon.sprite.name);
        Player.Run("click Hotspot#2", "wait 1");   // the half-second clip plays to its end
        Assert.False(hotspot.audioPlayer.isPlaying);
        Assert.Equal(0, Ambient());
        Assert.Equal("listenOff", hotspot.objectIcon.sprite.name);
    }

    [Fact]
    public void Job11_MapPopupPlacesPinsMarksTheCurrentOneAndGoesToAPin()
    {
        Open();
        // The 0.6 lets the map finish flying in.
        Player.Run("tap", "wait 0.5", "click MapHotspot", "wait 0.6");
        var map = Get<UIPopupMap>("MapPopup");
        Assert.True(UIPopupMap.shown);
        Near(-25, map.objectTransform.position.y, 1e-4f);     // flown in from the hotspot all the way
        Assert.Equal("Piano terra", map.titleText.text);
        Assert.Equal("map", map.popupImage.texture.name);
        Rect image = ((RectTransform)map.popupImage.transform).rect;
        Near(2 - 2 * 0.12f, image.width, 1e-4f);               // width 200, margins .12
        Near(image.width * 200 / 300, image.height, 1e-4f);    // reference 300 x 200
        UIPin[] pins = map.GetComponentsInChildren<UIPin>();
        // Pin positions in the map's 300 by 200 reference pixels, y downward: pin 0 at x 60 lands
        // at width * 60 / 300 and at y -height * 150 / 200.
        var expected = new[] { (60f, 150f), (150f, 100f), (240f, 50f) };
        for (int i = 0; i < 3; i++)
        {
            Near(image.width * expected[i].Item1 / 300, pins[i].myTransform.anchoredPosition.x, 1e-4f);
            Near(-image.height * expected[i].Item2 / 200, pins[i].myTransform.anchoredPosition.y, 1e-4f);
            // The pin of the current scene, pin 0, is red and the others white.
            Assert.Equal(i == 0 ? Color.red : Color.white, pins[i].myButton.colors.normalColor);
        }
        // Gazing at the map image shows the pointer at the gaze point; looking away hides it.
        Player.Run("gaze MapImage");
        Assert.True(map.pointer.gameObject.activeSelf);
        Near(0, (PointerPosition.currentPointerPosition - map.pointer.position).magnitude, 1e-4f);
        Player.Run("gaze -");
        Assert.False(map.pointer.gameObject.activeSelf);

        // Pin#2 goes to the third scene, and the map popup is closed after the change.
        Player.Run("click Pin#2");
        Settle();
        Assert.Equal("Cortile", Tour.currentScene.name);
        Player.Run("wait 0.5");
        Assert.False(UIPopupMap.shown);
        Player.Run("tap", "wait 0.5", "click MapHotspot", "wait 0.6");   // the scene's textures went, the map's stays
        Assert.Equal("map", Get<UIPopupMap>("MapPopup").popupImage.texture.name);
    }

    [Fact]
    public void Job12_TapsToggleHotspotsAndCardboardGazesAndTapsCloseAPopup()
    {
        Open();
        // One tap shows the hotspots; a second, half a second later, hides them again.
        Player.Run("tap", "wait 0.1");
        Assert.True(Tour.showHotspots);
        Player.Run("tap", "wait 0.5");
        Assert.False(Tour.showHotspots);
        Assert.Equal(0, Get<CanvasGroup>("Cursor").alpha);   // the second fade stopped the first

        // Cardboard gives headset input, the cardboard device, the 3D raycaster in place of the 2D
        // one, hands-free mode, a hidden 2D UI and a hint.
        Player.Run("click CardboardButton", "wait 0.2");
        var input = VRInputManager.instance;
        Assert.Equal(VRInputManager.inputMode.headset, input.currentInputMode);
        Assert.Equal("cardboard", UnityEngine.XR.XRSettings.loadedDeviceName);
        Assert.True(input.raycaster3d.enabled && !input.raycaster2d.enabled && input.handsFreeMode);
        Assert.False(input.UIRoot2D.activeSelf);
        Assert.NotNull(Find("HeadsetHint"));

        Player.Run("gaze Hotspot#1", "wait 1");
        // After one second of gaze the cursor timer is about half full; the popup follows once the
        // gaze has lasted long enough.
        Near(0.5f, Get<Image>("CursorTimer").fillAmount, 0.05f);
        Assert.True(Player.Until(() => PopupOpen, 2));
        Assert.Equal(Tour.floorCanvas.transform, Find("Popup").transform.parent);   // the 3D popup
        // Looking away and tapping closes the popup.
        Player.Run("gaze -", "tap");
        Assert.False(PopupOpen);
        // F5 recenters; the XR stub only logs the call.
        Player.Run("key F5");
        Assert.True(Player.Logged("Recenter"));

        // Escape leaves the headset but stays in vrscene, brings back the 2D UI and clears the
        // device name.
        Player.Run("key Escape", "wait 0.2");
        Assert.Equal("vrscene", Player.Scene);
        Assert.Equal(VRInputManager.inputMode.touchscreen, input.currentInputMode);
        Assert.True(input.UIRoot2D.activeSelf);
        Assert.Equal("", UnityEngine.XR.XRSettings.loadedDeviceName);
    }

    [Fact]
    public void Job14_EditorSelectsRetypesRetargetsAndSaves()
    {
        Open();
        // F10 enters edit mode with its canvas, crosshair and the overlay on the first hotspot.
        Player.Run("key F10");
        Assert.Equal(TourManager.UserMode.edit, Tour.userMode);
        Assert.True(Tour.editCanvas.activeSelf);
        Assert.NotNull(Find("Crosshair"));
        Assert.NotNull(Find("EditOverlay"));   // on the first hotspot
        Player.Run("wait 0.1");
        Text label = Get<Text>("EditTarget");
        // The label reads the selected hotspot's target as scene index and name.
        Assert.Equal("1 - Salone", label.text);
        Player.Run("key PageUp", "wait 0.1");
        Assert.Equal("2 - Cortile", label.text);
        // The export below shows what these keys did: the first hotspot keeps target 2 and the
        // second, Hotspot#1, now has type 4 and the photo icon.
        Player.Run("axis DPad X 1", "axis DPad X 0", "key Keypad4", "wait 0.1");
        Assert.Equal("10", label.text);
        Assert.Equal("photo", Get<UIHotSpotObject>("Hotspot#1").objectIcon.sprite.name);
        Player.Run("button Fire3");
        Assert.True(Player.Logged("<pivotPosition x=\"0.00\" y=\"0.00\" z=\"0.00\" />"));   // local, as in the file

        // The exported file is deleted in finally, so a failing assert leaves no file behind.
        string saved = Export();
        try
        {
            Assert.Equal("scene0.xml", Path.GetFileName(saved));
            Assert.Equal("Exports", Path.GetFileName(Path.GetDirectoryName(saved)));
            var xml = new XmlDocument();
            xml.Load(saved);
            XmlNodeList hotspots = xml.SelectNodes("/scene/hotspot");
            Assert.Equal("2", hotspots[0].Attributes["target"].Value);
            Assert.Equal("4", hotspots[1].Attributes["type"].Value);
        }
        finally { File.Delete(saved); }
        Player.Run("button Back", "button Back", "button Back");   // no hotspot left
        // Editing keys with no hotspot left must not fail with an index error.
        Assert.False(Player.Logged("ArgumentOutOfRange"));
        Player.Run("key F2");                                       // then another scene
        Settle();
        // F10 again returns to tour mode and hides the edit canvas.
        Player.Run("key F10");
        Assert.Equal(TourManager.UserMode.tour, Tour.userMode);
        Assert.False(Tour.editCanvas.activeSelf);
    }

    [Fact]
    public void Job17_DragTurnsTheCameraAndTheGazeHelpersFollow()
    {
        Open();
        Transform camera = VRInputManager.instance.MainCamera.transform, cursor = Find("Cursor").transform;
        Player.Run("drag 60 0");   // 60 px * 5 / 60 fps = 5° to the left
        // The yaw becomes 360 - 5 = 355.
        Near(355, camera.eulerAngles.y);
        // The gaze canvas turns with the camera.
        Same(camera.rotation, Find("GazeCanvas").transform.rotation);
        Assert.Equal(new Vector3(0, 0, 5), cursor.localPosition);                            // nothing hit
        Assert.Equal(Vector3.one * 5, cursor.localScale);
        var floor = (RectTransform)Tour.floorCanvas.transform;
        // The floor canvas width is 100 * sqrt(0.75) / sqrt(2), about 61.24.
        Near(100 * Mathf.Sqrt(0.75f) / Mathf.Sqrt(2), floor.rect.width);
        Assert.Equal(-25, floor.position.y);
        Player.Run("drag 840 -120", "wait 0.1");   // 70° further and 10° down: the map keeps within 60° of the yaw
        // The yaw is now 355 - 70 = 285; the map anchor stops 60 degrees from it, at 345, and does
        // not tilt with the camera.
        Near(345, Find("MapAnchor").transform.eulerAngles.y);
        Near(0, Find("MapAnchor").transform.eulerAngles.x);
        // Dragging back restores the earlier view.
        Player.Run("drag -840 120");

        // 1068 px * 5 / 60 = 89 degrees down.
        Player.Run("drag 0 -1068", "tap", "wait 0.5", "click MapHotspot", "wait 0.6");   // look down at the map
        Near(89, camera.eulerAngles.x);
        // The gaze hits the map's image collider 20 to 30 away, and the cursor moves and scales to
        // that distance.
        Assert.Equal(Get<UIPopupMap>("MapPopup").imageCollider.gameObject, PointerPosition.currentGameObject);
        Assert.InRange(PointerPosition.currentDistance, 20, 30);
        Near(PointerPosition.currentDistance, cursor.localPosition.z);
        Near(PointerPosition.currentDistance, cursor.localScale.x);
    }

    [Fact]
    public void Job18_PSavesAScreenshotNamedFromTheTime()
    {
        string data = Open();
        // One second back, since the file name holds whole seconds only.
        DateTime before = DateTime.Now.AddSeconds(-1);
        Player.Run("key P");
        // Exactly one PNG is written in the data folder.
        string shot = Directory.GetFiles(data, "*.png").Single();
        Match m = Regex.Match(Path.GetFileName(shot), @"^(\d{8}_\d{6})\.png$");
        Assert.True(m.Success, shot);
        // The name is the local time as yyyyMMdd_HHmmss.
        DateTime taken = DateTime.ParseExact(m.Groups[1].Value, "yyyyMMdd_HHmmss", CultureInfo.InvariantCulture);
        Assert.InRange(taken, before, DateTime.Now);
    }

    [Fact]
    public void Job19_ImagePositionNormalizerLogsPositionsOverTheReference()
    {
        Open();
        Assert.True(Player.Logged("x=\"0.5\" y=\"0.25\""));    // (512, 256) / (1024, 1024)
        Assert.True(Player.Logged("x=\"0.25\" y=\"0.75\""));   // (256, 768) / (1024, 1024)
    }

    // ---- the rules ----

    [Fact]
    public void SceneIndexesAndHotspotTargetsWrap()
    {
        Open();
        Player.Run("key F1");   // -1 -> the last
        Settle();
        Assert.Equal("Cortile", Tour.currentScene.name);
        Player.Run("key F2");   // count -> 0
        Settle();
        Assert.Equal("Ingresso", Tour.currentScene.name);

        Player.Run("key F10", "key PageDown", "key PageDown");   // 1 -> 0 -> -1, wrapped
        Assert.Equal(2, Tour.currentScene.hotspots[0].target);
        Player.Run("key PageUp");                                // 3, wrapped
        Assert.Equal(0, Tour.currentScene.hotspots[0].target);
    }

    [Fact]
    public void FileTourFollowsOverrideTxtXmlDefaultsAndSimpleMode()
    {
        string data = Player.Start("--source", "file", "--link", Link);   // asks for the permission, granted
        // The copy switches the tour to mode 0, makes scene0 stereo and adds a fourth pin outside
        // the map.
        CopyTour(Path.Combine(data, "tours", "copy"),
            ("abano.xml", "mode=\"1\"", "mode=\"0\""),
            ("scene0.xml", "rot=\"0.25\"/>", "eye=\"L\" rot=\"0.25\"/><image src=\"right.png\" eye=\"R\"/>"),   // stereo, as F8 saves it
            ("map.xml", "</map>", "<pin id=\"p3\" target=\"2\" x=\"450\" y=\"-30\"/></map>"));
        // A bare scene, to check the defaults of every attribute it leaves out.
        File.WriteAllText(Path.Combine(data, "tours", "copy", "scene2.xml"),
            "<scene><image src=\"scene2.png\"/><hotspot id=\"4\"/><popup id=\"7\"><text>Plain [[b]]text[[/b]]</text></popup></scene>");
        Directory.CreateDirectory(Path.Combine(data, "bridge", "nuovopalazzo"));
        File.WriteAllText(Path.Combine(data, "bridge", "nuovopalazzo", "override.txt"), "tours\n\ncopy/\n");   // "tours//copy/"
        string right = Path.Combine(data, "tours", "copy", "right.png");
        // A FIFO blocks whoever opens it for reading until a writer opens it, so the right eye's
        // load waits for the write below.
        System.Diagnostics.Process.Start("mkfifo", right).WaitForExit();   // the right eye's image comes once written
        TourManager.currentLanguage = "en";
        Player.Run("link " + Link);
        Assert.False(Player.Until(Loaded, 1));   // waiting for both eyes
        File.WriteAllBytes(right, File.ReadAllBytes(Path.Combine(Engine.ResourcesPath, "bridge", "nuovopalazzo", "photo.png")));
        Settle();
        // The right eye shows photo.png, 4 pixels wide.
        Assert.Equal((0.25f, 4), (Tour.currentScene.rotation, Tour.RightRenderer.material.GetTexture("_MainTex").width));
        // The folder comes from override.txt: tours/copy.
        Assert.Equal("tours/copy", Tour.resourcesFolder);
        Assert.True(Player.Logged("Loading scene from file " + Path.Combine(data, "tours", "copy", "scene0.xml")));
        Assert.Equal(new Vector2(1, 0), Tour.tour.maps[0].pins[3].position);   // x 450/300, y -30/200: clamped

        Assert.True(VRInputManager.instance.simplifiedMode);
        // In simple mode each tap moves on to the next scene.
        Player.Run("tap");   // simple mode: a tap goes on
        Settle();
        Assert.Equal("Salone", Tour.currentScene.name);
        Player.Run("tap");
        Settle();
        SceneDefinition plain = Tour.currentScene;
        Assert.Equal("Cortile", plain.name);
        // The bare scene has no rotation, tilt or map tag, and is mono.
        Assert.Equal((0f, Vector3.zero, "", false), (plain.rotation, plain.sceneTilt, plain.mapTag, plain.stereoscopic));
        HotSpotDefinition h = plain.hotspots.Single();
        // An id-only hotspot is an examine hotspot to scene 0, scale one, no pivot turn.
        Assert.Equal((HotSpotDefinition.HotSpotType.examine, 0, Vector3.one, Vector3.zero), (h.type, h.target, h.objectScale, h.pivotRotation));
        PopupDefinition p = plain.popups[7].Single();
        // Popup defaults: size 200, scale 1, rotation 270 about x, vertical, text size 8.
        Assert.Equal((200f, 1f, new Vector3(270, 0, 0), PopupDefinition.OrientationType.Vertical, 8f), (p.size, p.objectScale, p.objectRotation, p.orientation, p.textSize));
        // [[b]] and [[/b]] become <b> tags, and a text without localization gives its plain
        // content.
        Assert.Equal("Plain <b>text</b>", p.text.GetValue());
        Assert.Null(p.title);
        Assert.Null(p.imageName);
    }

    [Fact]
    public void FileTourListensOnTheFirstClick()
    {
        string data = Player.Start("--source", "file", "--link", Link);
        CopyTour(Path.Combine(data, "bridge", "nuovopalazzo"));
        Player.Run("link " + Link);
        Settle();
        // A tour read from files plays the listen clip on the first click; 10 leaves room for the
        // file load.
        Player.Run("tap", "wait 0.5", "click Hotspot#2");
        Assert.True(Player.Until(() => Get<UIHotSpotObject>("Hotspot#2").audioPlayer.isPlaying, 10));
    }

    [Fact]
    public void APageShowsItsOwnPictureOnceItArrives()
    {
        // A unique temporary folder, served with Player.Serve, holds the tour under
        // vrtours/bridge/nuovopalazzo.
        string root = Path.Combine(Path.GetTempPath(), "vrtour-tests", Guid.NewGuid().ToString("N")), dir = Path.Combine(root, "vrtours", "bridge", "nuovopalazzo");
        // Page one gets photo.png and page two late.png, which does not exist yet.
        CopyTour(dir, ("scene0.xml", "<text><localization language=\"it\">Pagina uno", "<image src=\"photo.png\"/><text><localization language=\"it\">Pagina uno"),
            ("scene0.xml", "<text><localization language=\"it\">Pagina due", "<image src=\"late.png\"/><text><localization language=\"it\">Pagina due"));
        // The definition is also copied under the name tour.
        File.Copy(Path.Combine(dir, "abano.xml"), Path.Combine(dir, "tour"));
        Open("--server", Player.Serve(root), "--source", "web", "--link", Link);
        Player.Run("tap", "wait 0.5", "click Hotspot#1");
        RawImage image = Get<UIPopupObject2d>("Popup2D").popupImage;
        Assert.True(Player.Until(() => image.texture != null && image.texture.width == 4));   // photo.png, 4 x 3
        Player.Run("click NextArrow");
        Assert.True(Player.Until(() => Player.Logged("late.png from web")));          // not there yet
        File.Copy(Path.Combine(dir, "scene0.png"), Path.Combine(dir, "late.png"));
        // Revisiting page two asks for the picture again and shows it now that it exists.
        Player.Run("click PrevArrow", "wait 0.5", "click NextArrow");
        Assert.True(Player.Until(() => image.texture.width == 8));                    // late.png, 8 x 4
    }

    /// In the headset the 3D popup shows no picture of another page while its own is missing, asks for the
    /// file again on the next visit, and a text too large for a horizontal popup doesn't freeze it.
    [Fact]
    public void HeadsetPopupShowsOnlyItsOwnPictureAndFitsLargeText()
    {
        // The tour is read from files in the data folder.
        string data = Player.Start("--source", "file", "--link", Link), dir = Path.Combine(data, "bridge", "nuovopalazzo");
        CopyTour(dir, ("scene0.xml", "<text><localization language=\"it\">Pagina uno", "<image src=\"photo.png\"/><text><localization language=\"it\">Pagina uno"),
            ("scene0.xml", "<text><localization language=\"it\">Pagina due", "<image src=\"late.png\"/><text><localization language=\"it\">Pagina due"),
            ("scene1.xml", "<text>", "<text size=\"300\">"));
        Player.Run("link " + Link);
        Settle();
        // 2.5 seconds of gaze opens the 3D popup.
        Player.Run("click CardboardButton", "wait 0.2", "gaze Hotspot#1", "wait 2.5");
        RawImage image = Get<UIPopupObject>("Popup").popupImage;
        Assert.Equal(4, image.texture.width);                                          // photo.png
        Player.Run("gaze NextArrow", "wait 2.5");
        Assert.Null(image.texture);                                                    // late.png is missing
        File.Copy(Path.Combine(dir, "scene0.png"), Path.Combine(dir, "late.png"));
        // Gazing back and forth revisits page two, which then loads late.png, 8 pixels wide.
        Player.Run("gaze PrevArrow", "wait 2.5", "gaze NextArrow", "wait 2.5");
        Assert.True(Player.Until(() => image.texture != null && image.texture.width == 8));
        Player.Run("gaze -", "tap", "key F2");
        Settle();
        // Run on another task so that a freeze fails after 60 seconds instead of hanging the test
        // run.
        var open = System.Threading.Tasks.Task.Run(() => Player.Run("tap", "wait 0.5", "gaze Hotspot#2", "wait 2.5"));
        Assert.True(open.Wait(TimeSpan.FromSeconds(60)), "the large text froze the popup");
        Assert.True(PopupOpen);
    }

    /// A scene whose input manager is set to the headset starts in the headset.
    [Fact]
    public void ASceneSetToTheHeadsetStartsInTheHeadset()
    {
        Player.Start();
        UnityEngine.SceneManagement.SceneManager.LoadScene("vrscene");
        // One frame, so that instance can be read while, per the comment below, Start has not yet
        // run.
        Engine.Frame();
        var input = VRInputManager.instance;
        input.currentInputMode = VRInputManager.inputMode.headset;   // as the scene's inspector would set it, before Start
        Settle();
        Player.Run("wait 0.2");
        Assert.Equal(VRInputManager.inputMode.headset, input.currentInputMode);
        // Started in the headset: cardboard on, the 3D raycaster and XR enabled, 2D UI hidden.
        Assert.True(input.IsCardboardEnabled && input.raycaster3d.enabled && UnityEngine.XR.XRSettings.enabled);
        Assert.False(input.UIRoot2D.activeSelf);
    }

    [Fact]
    public void FileSourceWithoutStoragePermissionAsksForIt()
    {
        Player.Start("--source", "file", "--permission", "denied", "--link", Link);
        // The file source asks for the storage permission at start.
        Assert.True(Player.Logged("Permission requested: android.permission.WRITE_EXTERNAL_STORAGE"));
        Assert.True(Engine.QuitCalled);   // denied: the app closes
        // After the denial no scenes are loaded.
        Assert.Empty(Tour.tour.scenes);
    }

    [Fact]
    public void SavedScenesReloadAsTheyWere()
    {
        Open();
        // For each of the three scenes: enter edit mode, export, leave, then load the file into a
        // fresh definition.
        for (int i = 0; i < 3; i++)
        {
            Player.Run("key F10");
            string saved = Export();
            Player.Run("key F10");
            try
            {
                var reloaded = new SceneDefinition(i, "");
                // loadFromFile takes the folder with a trailing / and the file name apart.
                Assert.True(reloaded.loadFromFile(Path.GetDirectoryName(saved) + "/", Path.GetFileName(saved), false));
                // Describe covers all the scene holds, so any value lost or changed by saving
                // fails here.
                Assert.Equal(Describe(Tour.currentScene), Describe(reloaded));
            }
            finally { File.Delete(saved); }
            // F2 moves on to the next scene.
            Player.Run("key F2");
            Settle();
        }
    }

    [Fact]
    public void PopupPagingStopsAtTheLastPage()
    {
        Open();
        Player.Run("click CardboardButton", "wait 0.2", "gaze Hotspot#1");
        Assert.True(Player.Until(() => PopupOpen, 3));
        Player.Run("wait 0.5");
        var popup = Get<UIPopupObject>("Popup");
        Player.Run("gaze NextArrow");
        Assert.True(Player.Until(() => popup.wholePanel.alpha < 1, 3));   // the gaze clicked: the page turns
        // Looking away and back at NextArrow while the page turns must not turn it again: the
        // popup stays on page two, the last.
        Player.Run("gaze -", "gaze NextArrow", "wait 3");                   // looked away and back meanwhile
        Assert.Equal("Page two: the main door.", popup.popupText.text);
        // PrevArrow still goes back to page one.
        Player.Run("gaze PrevArrow", "wait 3");
        Assert.Equal("Page one: the palace entrance.", popup.popupText.text);
    }

    [Fact]
    public void TutorialShowsTimesToShowTimes()
    {
        Open();
        Assert.True(Find("Tutorial").activeSelf);
        // A count of 1, under timesToShow, still shows the tutorial on the next visit.
        PlayerPrefs.SetInt("tutorial", 1);
        Player.Run("link " + Link);
        Settle();
        Assert.NotNull(Find("Tutorial"));
        PlayerPrefs.SetInt("tutorial", 2);   // timesToShow
        Player.Run("link " + Link);
        Settle();
        // At 2 the tutorial is gone.
        Assert.Null(Find("Tutorial"));
    }

    [Fact]
    public void Job13_TutorialPanelsFollowTheTourAndAFinishedRunIsCounted()
    {
        Open();
        var tutorial = Get<TutorialManager>("Tutorial");
        Assert.True(Player.Until(() => Panel(tutorial) == 0, 1));
        Player.Run("click CardboardButton");                        // on the welcome panel, where clicks don't close it
        Assert.True(Player.Until(() => Panel(tutorial) == 1, 4));
        Player.Run("tap", "wait 0.5", "tap");                       // the switch showed them: hidden, then shown
        Assert.True(Player.Until(() => Panel(tutorial) == 2, 1));
        Player.Run("gaze Hotspot#1");                               // hands-free: the gaze opens a popup of two pages
        Assert.True(Player.Until(() => Panel(tutorial) == 3, 4));
        Player.Run("key Escape");                                   // the map
        Assert.True(Player.Until(() => Panel(tutorial) == 4, 1));
        Player.Run("tap", "wait 0.5");
        // A finished run adds 1 to the count and hides the tutorial.
        Assert.Equal(1, PlayerPrefs.GetInt("tutorial", 0));
        Assert.False(tutorial.gameObject.activeSelf);
    }

    [Fact]
    public void Job15_EscapeLeavesCardboardFirstThenSendsADeepLinkedTourToTheBackground()
    {
        Open();
        // The first Escape only leaves the cardboard view.
        Player.Run("click CardboardButton", "wait 0.2", "key Escape", "wait 0.2");
        Assert.False(VRInputManager.instance.IsCardboardEnabled || Engine.Paused);
        Player.Run("key Escape");
        // The second sends the app to the background, still in vrscene, with the deep link
        // cleared.
        Assert.True(Engine.Paused);
        Assert.Equal("vrscene", Player.Scene);
        Assert.Equal("", CrossLevelVariables.instance.DeepLinkUrl);
    }
}
