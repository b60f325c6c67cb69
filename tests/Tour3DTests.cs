// Job 16 (the 3D tour) and Scene3DMenu's side of job 15, driven through vrscene3d as a user drives it.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.XR;
using Xunit;

/// <summary>
/// Drives the 3D tour scene through the same text commands a user would issue, using the Player
/// helpers to start a fresh player and wait on frames. Each test reaches vrscene3d either from the
/// main menu or with a deep link. It then checks the rig position, which objects are active, the
/// input mode and the XR settings. The helpers share the VR3DInputManager singleton and the rig
/// found by name, and tests run one at a time because parallelization is disabled for the assembly.
/// </summary>
public class Tour3DTests
{
    /// <summary>
    /// Matches the plain name or the name plus "(Clone)", so objects placed in the scene and
    /// instantiated prefabs both count.
    /// </summary>
    static bool Shown(string name) => Commands.Active().Any(g => g.name == name || g.name == name + "(Clone)");
    /// <summary>
    /// Waypoint clicks move this object, so tests compare its position against exact vectors.
    /// </summary>
    static Vector3 Rig => Player.Find("Player").transform.position;
    static VR3DInputManager Input3D => VR3DInputManager.instance;

    /// <summary>
    /// Each step waits for the previous screen to appear before clicking, and the scene counts as
    /// ready only once ModelRoot holds a child, which must be the Museum prefab instance.
    /// </summary>
    static void EnterFromMenu()
    {
        Player.Run("wait 0.5", "click VRListButton");
        Assert.True(Player.Until(() => Shown("VR3DEntry")));
        Player.Run("wait 0.5", "click VR3DEntry");
        Assert.True(Player.Until(() => Player.Scene == "vrscene3d" && Player.Find("ModelRoot").transform.childCount > 0));
        Assert.Equal("Museum(Clone)", Player.Find("ModelRoot").transform.GetChild(0).name);
    }

    /// <summary>
    /// The half-second wait gives the mode switch frames to finish before the mode is checked.
    /// </summary>
    static void Headset()
    {
        Player.Run("click CardboardButton", "wait 0.5");
        Assert.Equal(VR3DInputManager.inputMode.headset, Input3D.currentInputMode);
    }

    [Fact]
    public void Tour3D_UserWalksExaminesSwitchesModesAndLeaves()
    {
        Player.Start();
        EnterFromMenu();

        // Hotspots toggle with each tap: the first tap hides WalkTo1 and Examine, the second
        // brings them back.
        Player.Run("tap", "wait 0.5");
        Assert.False(Shown("WalkTo1") || Shown("Examine"));
        Player.Run("tap", "wait 0.5");
        Assert.True(Shown("WalkTo1") && Shown("Examine"));

        Player.Run("click WalkTo1", "wait 0.5");
        // Walking to point 1 puts the rig at (10,0,0) and shows only that point's own hotspot,
        // WalkTo2, while the previous point's hotspots are hidden.
        Assert.Equal(new Vector3(10, 0, 0), Rig);
        Assert.True(Shown("WalkTo2"));
        Assert.False(Shown("WalkTo1") || Shown("Examine") || Shown("WalkTo0"));
        Player.Run("click WalkTo2", "wait 0.5", "click WalkTo0", "wait 0.5");
        Assert.Equal(new Vector3(0, 0, 0), Rig);

        // In touchscreen mode Examine opens the 2D popup, whose pages run text, then an image
        // named painting, and back.
        Player.Run("click Examine", "wait 0.5");
        Assert.True(Shown("Popup2D"));
        Assert.False(Shown("Popup3D"));
        Assert.Equal("The ballroom", Player.Find("TextArea").GetComponent<TMPro.TextMeshProUGUI>().text);
        Player.Run("click NextArrow", "wait 0.1");
        Assert.Equal("painting", Player.Find("ImageArea").GetComponent<Image>().sprite.name);
        Player.Run("click PrevArrow", "wait 0.1");
        Assert.Equal("The ballroom", Player.Find("TextArea").GetComponent<TMPro.TextMeshProUGUI>().text);

        // Switching to the headset closes the 2D popup and turns on the 3D raycasters, including
        // each hotspot's own raycaster.
        Headset();
        Assert.False(Shown("Popup2D"));
        Assert.True(Input3D.raycaster3d.enabled);
        Assert.False(Input3D.raycaster2d.enabled);
        var walk = Player.Find("WalkTo1");
        Assert.True(walk.GetComponent<GvrPointerGraphicRaycaster>().enabled);
        Assert.False(walk.GetComponent<GraphicRaycaster>().enabled);
        Assert.False(Shown("UIRoot2D") || Shown("BackToMenuButton"));
        Assert.True(Shown("HeadsetHint"));
        Assert.Equal("cardboard", XRSettings.loadedDeviceName);
        Assert.True(XRSettings.enabled);

        // The first Escape only leaves headset mode, restoring the touchscreen UI; the second
        // leaves for main.
        Player.Run("key Escape", "wait 0.1");
        Assert.Equal("vrscene3d", Player.Scene);
        Assert.Equal(VR3DInputManager.inputMode.touchscreen, Input3D.currentInputMode);
        Assert.True(Shown("BackToMenuButton") && Input3D.raycaster2d.enabled);
        Assert.False(Shown("HeadsetHint") || XRSettings.enabled);

        Player.Run("key Escape");
        Assert.True(Player.Until(() => Player.Scene == "main"));
        // Entering again must not log "already loaded", so leaving has to release the model first.
        EnterFromMenu();
        Assert.False(Player.Logged("already loaded"));
    }

    [Fact]
    public void Tour3D_GoToSceneWrapsBothWays()
    {
        Player.Start("--link", "solvidexmedia://vr/museum3d");
        Assert.True(Player.Until(() => Tour3DManager.instance != null && Tour3DManager.instance.isSceneLoaded));
        // Indexes wrap in both directions: -1 lands on the last point at (10,0,10), and 3 lands
        // back on the first at the origin.
        Tour3DManager.instance.goToScene(-1);
        Player.Run("wait 0.5");
        Assert.Equal(new Vector3(10, 0, 10), Rig);
        Assert.True(Shown("WalkTo0"));
        Tour3DManager.instance.goToScene(3);
        Player.Run("wait 0.5");
        Assert.Equal(Vector3.zero, Rig);
        Assert.True(Shown("WalkTo1") && !Shown("WalkTo0"));
    }

    [Fact]
    public void Tour3D_PageArrowsFollowThePage()
    {
        Player.Start("--link", "solvidexmedia://vr/museum3d");
        // Arrows follow the page position: the first page shows only Next, the middle page shows
        // both, and the last page shows only Prev.
        Player.Run("wait 0.5", "click Examine", "wait 0.5");
        Assert.True(Shown("NextArrow") && Shown("TextPanel"));
        Assert.False(Shown("PrevArrow") || Shown("ImagePanel"));
        Player.Run("click NextArrow");
        Assert.True(Shown("ImagePanel") && Shown("PrevArrow") && Shown("NextArrow"));
        Assert.False(Shown("TextPanel"));
        Player.Run("click NextArrow");
        Assert.Equal("The frescoed ceiling", Player.Find("TextArea").GetComponent<TMPro.TextMeshProUGUI>().text);
        Assert.True(Shown("PrevArrow"));
        Assert.False(Shown("NextArrow") || Shown("ImagePanel"));
    }

    [Fact]
    public void Tour3D_InHeadsetATapClosesTheGazedPopupAndGazeWalksOnlyAfterTheGazeTimer()
    {
        Player.Start("--link", "solvidexmedia://vr/museum3d");
        Player.Run("wait 0.5");
        Headset();
        Player.Run("gaze Examine", "wait 2.5");
        Assert.True(Shown("Popup3D"));
        Assert.False(Shown("Popup2D"));
        Assert.True(Tour3DManager.instance.isPopupOpened);

        // With the gaze cleared, a tap closes the gazed popup, restores the hotspots and leaves
        // the cursor fully opaque.
        Player.Run("gaze -", "tap", "wait 0.5");
        Assert.False(Shown("Popup3D"));
        Assert.False(Tour3DManager.instance.isPopupOpened);
        Assert.True(Shown("Examine") && Shown("WalkTo1"));
        Assert.Equal(1f, Player.Find("Cursor").GetComponent<CanvasGroup>().alpha);

        var timer = Player.Find("CursorTimer").GetComponent<Image>();

        // One second of gaze fills the timer part way; looking away resets it to zero without
        // walking.
        Player.Run("gaze WalkTo1", "wait 1");
        Assert.InRange(timer.fillAmount, 0.3f, 0.7f);
        Player.Run("gaze -", "wait 2");
        Assert.Equal(0f, timer.fillAmount);
        Assert.Equal(Vector3.zero, Rig);

        // The rig is still at the origin after 1.5 seconds and has moved by 2.1, so the walk fires
        // only once the timer completes, somewhere between those times.
        Player.Run("gaze WalkTo1", "wait 1.5");
        Assert.Equal(Vector3.zero, Rig);
        Player.Run("wait 0.6");
        Assert.Equal(new Vector3(10, 0, 0), Rig);
        Assert.True(Shown("WalkTo2"));
    }

    [Fact]
    public void Tour3D_ASceneSetToTheHeadsetStartsInTheHeadset()
    {
        Player.Start();
        // One frame lets the manager exist, so the mode can be set before its Start runs.
        UnityEngine.SceneManagement.SceneManager.LoadScene("vrscene3d");
        Engine.Frame();
        Input3D.currentInputMode = VR3DInputManager.inputMode.headset;   // as the scene's inspector would set it, before Start
        Player.Run("wait 0.5");
        Assert.Equal(VR3DInputManager.inputMode.headset, Input3D.currentInputMode);
        Assert.True(Input3D.IsCardboardEnabled && Input3D.raycaster3d.enabled && XRSettings.enabled);
        Assert.False(Shown("UIRoot2D"));
    }

    [Fact]
    public void Tour3D_EscapeAfterADeepLinkSendsTheAppToTheBackgroundAndANewLinkShowsTheModel()
    {
        Player.Start("--link", "solvidexmedia://vr/museum3d");
        // After a deep-link start, Escape pauses the engine instead of leaving the scene, and a
        // new link shows the model again.
        Player.Run("wait 0.5", "key Escape", "wait 0.5");
        Assert.True(Engine.Paused);
        Assert.Equal("vrscene3d", Player.Scene);
        Player.Run("link solvidexmedia://vr/museum3d");
        Assert.True(Player.Until(() => Player.Scene == "vrscene3d" && Player.Find("ModelRoot").transform.childCount > 0));
    }
}
