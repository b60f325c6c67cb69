// Jobs 1-7 and 20: start-up and deep links, the menu pages, the tour lists and their entries, the main-app
// prompt, extra translations, localization and GoToScene, driven as a user drives the player.
using System.Linq;
using System.Xml;
using Localization;
using TMPro;
using UnityEngine;
using Xunit;

/// <summary>
/// Tests drive the player with Player.Run commands and read results from named scene objects,
/// Engine's recorded URLs and quit flag, CrossLevelVariables, PlayerPrefs and the player's log.
/// </summary>
public class MenuTests
{
    /// <summary>
    /// Must be a const because InlineData takes it as an attribute argument; PanoramaTests uses the
    /// same link as its Link.
    /// </summary>
    const string VrTour = "solvidexmedia://vr/bridge/nuovopalazzo/abano.xml";

    // ---- helpers ----

    /// Starts the player; the language is derived again from --lang, as in a fresh process.
    static string Start(params string[] args)
    {
        string data = Player.Start(args);
        // Ready runs after every start, so each test begins with the language read afresh and half
        // a second of frames already played.
        Ready();
        return data;
    }

    /// Starts the player again on the same data folder, as after a restart of the app.
    static void Restart(string data)
    {
        // Only the server and data folder are passed, with no --link, so a deep link or prompt
        // choice seen after the restart can only come from what the first run left in that folder.
        Program.Boot("--server", Player.Server, "--data", data);
        // The result is not asserted; callers check the scene themselves, as Job1 does with main.
        Player.Until(() => Player.Scene != "startup", 2);
        Ready();
    }

    static void Ready()
    {
        // Clearing it keeps a language set by an earlier test, such as Job7's it, from carrying
        // into this one.
        LocalizationManager.CurrentLanguage = null;
        Player.Run("wait 0.5");
    }

    /// HTTP answers: a wide margin for them.
    static bool Download(System.Func<bool> condition) => Player.Until(condition, 60);

    /// <summary>
    /// Hidden pages and popups are checked as !Shown, so these tests depend on Player.Find giving
    /// null for them, as for MainPage while a sub page is up.
    /// </summary>
    static bool Shown(string name) => Player.Find(name) != null;

    /// <summary>
    /// Throws if the object is absent or has no TextMeshProUGUI, so tests call it only after a wait
    /// or a Shown check.
    /// </summary>
    static string Text(string name) => Player.Find(name).GetComponent<TextMeshProUGUI>().text;

    /// The entries of a list root: "prefab: title", in order.
    static string[] Entries(string list)
    {
        // For example, a child named VREntry(Clone) whose ListEntry title reads New Palace becomes
        // "VREntry: New Palace"; the (Clone) suffix that Unity gives instantiated copies is
        // dropped so the prefab name remains.
        Transform root = Player.Find(list).transform;
        return Enumerable.Range(0, root.childCount).Select(i => root.GetChild(i))
            .Select(e => e.name.Replace("(Clone)", "") + ": " + e.GetComponent<ListEntry>().titleText.text).ToArray();
    }

    /// <summary>
    /// Both must hold: for prefix VR, VRValid is shown and VRList has at least one child, so a
    /// valid but empty list still counts as not loaded.
    /// </summary>
    static bool ListLoaded(string prefix) => Shown(prefix + "Valid") && Player.Find(prefix + "List").transform.childCount > 0;

    static void OpenList(string button, string prefix)
    {
        Player.Run("click " + button, "wait 0.5");
        Assert.True(Download(() => ListLoaded(prefix)), prefix + " list not loaded");
    }

    /// <summary>
    /// Reads Localization/en.json beside the resources folder, so error texts are compared with the
    /// bundled English string rather than a copy kept in the test; a missing key throws.
    /// </summary>
    static string Bundled(string key) => Newtonsoft.Json.Linq.JObject.Parse(System.IO.File.ReadAllText(
        System.IO.Path.Combine(Engine.ResourcesPath, "..", "Localization", "en.json")))["Localization"][key].ToString();

    // ---- one test per job ----

    [Fact]
    public void Job2_MenuButtonsFadeBetweenPages()
    {
        Start();
        // Each tuple is a menu button, the page it opens and that page's back button; each page
        // must open alone, fully faded in, and lead back to MainPage.
        foreach (var (button, page, back) in new[] { ("VRListButton", "VRListPage", "VRBackButton"),
            ("ARListButton", "ARListPage", "ARBackButton"), ("CreditsButton", "CreditsPage", "CreditsBackButton") })
        {
            Player.Run("click " + button, "wait 0.5");
            Assert.True(Shown(page) && !Shown("MainPage"), page);
            Assert.Equal(1f, Player.Find(page).GetComponent<CanvasGroup>().alpha);
            Player.Run("click " + back, "wait 0.5");
            Assert.True(Shown("MainPage") && !Shown(page), page + " back");
        }
        Player.Run("click WebsiteButton");
        // Exactly one URL: the page changes above open none, only WebsiteButton does.
        Assert.Equal(new[] { "https://example.org" }, Engine.OpenedUrls);
    }

    [Fact]
    public void Job3_ListsShowOneEntryPerElementAlsoWhenOpenedAgain()
    {
        Start();
        OpenList("VRListButton", "VR");
        // VR entries use a prefab per kind, VREntry for the panorama tour and VR3DEntry for the 3D
        // museum, in the elements' order.
        Assert.Equal(new[] { "VREntry: New Palace", "VR3DEntry: 3D Museum" }, Entries("VRList"));
        Assert.False(Shown("VRLoading") || Shown("VRError"));
        Player.Run("click VRBackButton", "wait 0.5");
        OpenList("ARListButton", "AR");
        Assert.Equal(new[] { "AREntry: Facade", "AREntry: Fountain" }, Entries("ARList"));
        Player.Run("click ARBackButton", "wait 0.5");
        OpenList("VRListButton", "VR");
        // The extra half second gives a second fill of the reopened list time to happen; the same
        // two entries must remain, not four.
        Player.Run("wait 0.5");
        Assert.Equal(new[] { "VREntry: New Palace", "VR3DEntry: 3D Museum" }, Entries("VRList"));
    }

    /// <summary>
    /// Each case is the list button, list prefix, entry clicked, URL the click stores and scene it
    /// opens; AREntry#1 is the second AREntry, Fountain, hence ar/fountain.
    /// </summary>
    [Theory]
    [InlineData("VRListButton", "VR", "VR3DEntry", "solvidexmedia://vr/museum3d", "vrscene3d")]
    [InlineData("VRListButton", "VR", "VREntry", VrTour, "vrscene")]
    [InlineData("ARListButton", "AR", "AREntry#1", "solvidexmedia://ar/fountain", "arscene")]
    public void Job4_ChoosingAnEntryLoadsItsScene(string button, string list, string entry, string url, string scene)
    {
        Start("--link", "https://example.org/x");
        OpenList(button, list);
        Player.Run("click " + entry);
        Assert.Equal(url, CrossLevelVariables.instance.CrossLevelUrl);
        Assert.True(Player.Until(() => Player.Scene == scene, 1));
        Player.Run("wait 0.5", "key Escape");
        Assert.True(Player.Until(() => Player.Scene == "main", 1));
    }

    [Fact]
    public void Job5_MainAppOpenOpensTheStoreFallbackForGood()
    {
        string data = Start();
        Assert.True(CrossLevelVariables.ShowMainAppPrompt);
        Assert.True(Shown("MainAppPopup"));
        Player.Run("click MainAppOpen");
        Assert.True(Download(() => !Shown("MainAppPopup")));
        // The store page is the only URL opened, and the prompt is switched off from then on.
        Assert.Equal(new[] { "market://details?id=com.example.tours" }, Engine.OpenedUrls);
        Assert.False(CrossLevelVariables.ShowMainAppPrompt);
        // After a restart on the same data the prompt stays off and main shows without it.
        Restart(data);
        Assert.Equal("main", Player.Scene);
        Assert.False(Shown("MainAppPopup"));
    }

    [Fact]
    public void Job6_CreditsShowTheDownloadedTextsLoadedOnce()
    {
        Start();
        Player.Run("click CreditsButton");
        Assert.True(Shown("CreditsOverlay") && !Shown("CreditsText"));
        Assert.True(Download(() => Shown("CreditsText")));
        Player.Run("wait 0.1");
        Assert.False(Shown("CreditsOverlay"));
        Assert.Equal("Virtual tours app. Extra credits from the content server.", Text("CreditsText"));
        Assert.Equal("Welcome from the content server", Text("ExtraGreeting"));
        Assert.Equal("Back to the menu", Player.Find("CreditsBackButton").GetComponentInChildren<TextMeshProUGUI>().text);
        // Pointing the loader at a missing file and then reopening the credits shows the texts are
        // not fetched again: a failed fetch shows ErrorPopup, as FilesMissingOrNoServer checks,
        // and here none appears.
        Object.FindObjectOfType<AdditionalLocalizationLoader>().jsonUrl = Player.Server + "missing/extra_en.json";
        Player.Run("wait 0.5", "click CreditsBackButton", "wait 0.5", "click CreditsButton", "wait 3");
        Assert.False(Shown("ErrorPopup") || Shown("CreditsOverlay"));
        Assert.Equal("Virtual tours app. Extra credits from the content server.", Text("CreditsText"));
    }

    [Fact]
    public void Job7_LabelsFollowTheCurrentLanguage()
    {
        Start();
        TextMeshProUGUI label = Player.Find("VRListButton").GetComponentInChildren<TextMeshProUGUI>();
        Assert.Equal("Virtual tours", label.text);
        // No wait follows: setting CurrentLanguage must relabel the existing button at once.
        LocalizationManager.CurrentLanguage = "it";
        Assert.Equal("Tour virtuali", label.text);
        LocalizationManager.CurrentLanguage = "en";
        Assert.Equal("Virtual tours", label.text);
    }

    [Fact]
    public void Job20_GoToSceneLinkWithThe3DPrefixOpensThe3DTourAndIgnoresOthers()
    {
        Start();
        // Job1 routes this same link to vrscene3d as a deep link, but GoToScene ignores it here:
        // main stays and no loading overlay appears.
        Object.FindObjectOfType<GoToScene>().LoadSceneByLink("solvidexmedia://vr/museum3d");
        Player.Run("wait 0.2");
        Assert.False(Player.Scene != "main" || Shown("LoadingOverlay"));
        Object.FindObjectOfType<GoToScene>().LoadSceneByLink("smartmarcamedia://3d/museum");
        Assert.True(Shown("LoadingOverlay"));
        Assert.True(Player.Until(() => Player.Scene == "vrscene3d", 1));
    }

    // ---- the rules these jobs rest on ----

    /// Each kind of link goes to its scene, is used once (a restart shows the menu) and turns the main-app
    /// prompt off only for vr and ar.
    [Theory]
    [InlineData(VrTour, "vrscene", "VR", false)]
    [InlineData("solvidexmedia://vr/museum3d", "vrscene3d", "VR", false)]
    [InlineData("solvidexmedia://ar/facade", "arscene", "AR", false)]
    [InlineData("https://example.org/tours", "main", "Altro", true)]
    public void Job1_DeepLinksRouteByKindAndAreUsedOnce(string link, string scene, string category, bool prompt)
    {
        // For the https case the scene is main, the category Altro and the prompt stays on; each
        // of the other three links picks its own scene and category and turns the prompt off.
        string data = Start("--link", link);
        Assert.Equal(scene, Player.Scene);
        Assert.True(Player.Logged($"GoogleAnalytics event: DeepLink / {category} / {link}"));
        // No DeepLinkUrl is left in PlayerPrefs, and the restart below must show main, so the link
        // is used once.
        Assert.False(PlayerPrefs.HasKey("DeepLinkUrl"));
        Assert.Equal(prompt, CrossLevelVariables.ShowMainAppPrompt);
        Restart(data);
        Assert.Equal("main", Player.Scene);
        Assert.Equal(prompt, Shown("MainAppPopup"));
    }

    [Fact]
    public void LinkHandedInTheBackgroundIsRoutedOnResume()
    {
        Start();
        Player.Run("link solvidexmedia://ar/facade");
        Assert.True(Player.Until(() => Player.Scene == "arscene", 1));
        Assert.Equal("solvidexmedia://ar/facade", CrossLevelVariables.instance.DeepLinkUrl);
    }

    /// Escape on a sub page goes to main, on main quits, and is ignored while two pages cross-fade.
    [Fact]
    public void EscapeGoesBackOrQuitsButNotWhileFading()
    {
        Start();
        Player.Run("click VRListButton", "wait 0.5", "key Escape", "wait 0.5");
        Assert.True(Shown("MainPage") && !Shown("VRListPage"));
        Assert.False(Engine.QuitCalled);
        // Escape comes during the back fade with no wait, so it must be dropped: QuitCalled stays
        // false even though MainPage ends up shown.
        Player.Run("click CreditsButton", "wait 0.5", "click CreditsBackButton", "key Escape", "wait 0.5");
        Assert.True(Shown("MainPage") && !Shown("CreditsPage"));
        Assert.False(Engine.QuitCalled);
        Player.Run("key Escape");
        Assert.True(Engine.QuitCalled);
    }

    /// A tour that can't be loaded carries the download error back to the menu, shown once only.
    [Fact]
    public void ErrorCarriedBackFromATourShowsOnce()
    {
        Start("--link", "solvidexmedia://vr/no/such/tour.xml");
        // Both the return to main and the popup depend on the failed download, so Download's
        // margin is used.
        Assert.True(Download(() => Player.Scene == "main" && Shown("ErrorPopup")));
        Assert.Equal(Bundled("downloadError"), Text("ErrorText"));
        Player.Run("wait 0.5", "click ErrorClose");
        Assert.False(Shown("ErrorPopup"));
        // A later good tour visit and return must not bring the old error back.
        OpenList("VRListButton", "VR");
        Player.Run("click VREntry");
        Assert.True(Player.Until(() => Player.Scene == "vrscene", 1));
        Player.Run("wait 0.5", "key Escape");
        Assert.True(Player.Until(() => Player.Scene == "main", 1));
        Player.Run("wait 0.5");
        Assert.False(Shown("ErrorPopup"));
    }

    [Fact]
    public void ArEntryWithTheCameraDeniedShowsThePermissionsPopup()
    {
        Start("--permission", "denied");
        OpenList("ARListButton", "AR");
        Player.Run("click AREntry", "wait 0.1");
        // With the camera refused, the AR entry stays on main and shows the permissions popup
        // instead of loading.
        Assert.Equal("main", Player.Scene);
        Assert.True(Shown("PermissionsPopup"));
        Assert.False(Shown("LoadingOverlay"));
        Player.Run("click OpenSettings");
        Assert.Equal(1, Permissions.SettingsOpened);
        Assert.False(Shown("PermissionsPopup"));
    }

    [Fact]
    public void MainAppCloseHidesThePromptAcrossARestart()
    {
        string data = Start();
        Player.Run("click MainAppClose");
        Assert.False(Shown("MainAppPopup"));
        Assert.Empty(Engine.OpenedUrls);
        Restart(data);
        Assert.False(CrossLevelVariables.ShowMainAppPrompt);
        Assert.False(Shown("MainAppPopup"));
    }

    /// Files missing on the server, or a server that can't be reached: the list's error, the download error
    /// and back to main, and the main-app prompt opens nothing and comes back.
    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void FilesMissingOrNoServerShowTheListErrorOrTheDownloadErrorAndGoBack(bool unreachable)
    {
        // unreachable uses a free local port with nothing listening; otherwise the server's
        // missing/ folder, where the files are absent.
        Start("--server", unreachable ? $"http://127.0.0.1:{Player.FreePort()}/" : Player.Server + "missing/");
        Player.Run("click VRListButton");
        Assert.True(Download(() => Shown("VRError")));
        Assert.False(Shown("VRValid") || Shown("VRLoading"));
        Player.Run("wait 0.5", "click VRBackButton", "wait 0.5", "click CreditsButton");
        Assert.True(Download(() => Shown("ErrorPopup")));
        Assert.Equal(Bundled("downloadError"), Text("ErrorText"));
        Player.Run("wait 0.5");
        Assert.True(Shown("MainPage") && !Shown("CreditsPage"));
        // With no server, MainAppOpen opens no URL and the prompt stays on.
        Player.Run("click ErrorClose", "click MainAppOpen");
        Assert.True(Download(() => !Shown("MainAppPopup")));
        Assert.Empty(Engine.OpenedUrls);
        Assert.True(CrossLevelVariables.ShowMainAppPrompt);
    }

    /// Translations that arrive after the user left the credits leave the page hidden; it shows them when opened.
    [Fact]
    public void TranslationsArrivingAfterLeavingTheCreditsKeepThePageHidden()
    {
        // Port 0 lets the system choose a free port; the test then acts as the server itself and
        // answers only when it chooses.
        var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
        listener.Start();
        Start("--server", $"http://127.0.0.1:{((System.Net.IPEndPoint)listener.LocalEndpoint).Port}/");
        Player.Run("click CreditsButton", "wait 0.5", "click CreditsBackButton", "wait 0.5");
        Assert.False(Shown("CreditsPage"));
        byte[] body = System.IO.File.ReadAllBytes(System.IO.Path.Combine(Player.Content, "localization", "extra_en.json"));
        using (var client = listener.AcceptTcpClient())
        {
            var request = new System.IO.StreamReader(client.GetStream());
            while (request.ReadLine() != "") { }
            // A minimal HTTP/1.1 answer: Content-Length tells the client where the body ends, and
            // Connection: close matches the socket being disposed right after.
            byte[] head = System.Text.Encoding.ASCII.GetBytes($"HTTP/1.1 200 OK\r\nContent-Length: {body.Length}\r\nConnection: close\r\n\r\n");
            client.GetStream().Write(head.Concat(body).ToArray());
        }
        // An unknown key reads as an empty string (see MissingLanguageFallsBackToTheDefault), so a
        // non-empty greeting means the translations arrived.
        Assert.True(Download(() => LocalizationManager.GetLocalizedString("extraGreeting") != ""));
        Player.Run("wait 0.2");
        // Their arrival after the user left must not bring the credits page back.
        Assert.False(Shown("CreditsPage"));
        Player.Run("click CreditsButton", "wait 0.5");
        Assert.Equal("Welcome from the content server", Text("ExtraGreeting"));
    }

    /// A language without a file falls back to the default language (from the system's); an unknown key is empty.
    [Fact]
    public void MissingLanguageFallsBackToTheDefault()
    {
        // --lang Italian makes it the default, so de, which has no file, falls back to the Italian
        // text for back.
        Start("--lang", "Italian");
        LocalizationManager.CurrentLanguage = "de";
        Assert.Equal("Indietro", LocalizationManager.GetLocalizedString("back"));
        Assert.Equal("", LocalizationManager.GetLocalizedString("noSuchKey"));
    }

    /// Tour texts follow TourManager.currentLanguage, falling back to the phone's language.
    [Theory]
    [InlineData("it", "Ingresso")]
    [InlineData("de", "Entrance")]
    public void TourTextsFollowTheTourLanguage(string language, string expected)
    {
        Engine.SystemLanguage = SystemLanguage.English;
        var xml = new XmlDocument();
        xml.LoadXml("<title><localization language=\"it\">Ingresso</localization><localization language=\"en\">Entrance</localization></title>");
        // it finds its own entry; de has none, so the phone's English gives Entrance.
        TourManager.currentLanguage = language;
        Assert.Equal(expected, new LocalizedString(xml.DocumentElement).GetValue());
        // currentLanguage is static, so it is reset for the tests that follow.
        TourManager.currentLanguage = null;
    }

    [Fact]
    public void GoToSceneLoadsByIndexAndByName()
    {
        Start();
        // Index 4 loads arscene, with the loading overlay shown at once.
        Object.FindObjectOfType<GoToScene>().LoadScene(4);
        Assert.True(Shown("LoadingOverlay"));
        Assert.True(Player.Until(() => Player.Scene == "arscene", 1));
        Start();
        Object.FindObjectOfType<GoToScene>().LoadSceneByName("vrscene3d");
        Assert.True(Player.Until(() => Player.Scene == "vrscene3d", 1));
    }
}
