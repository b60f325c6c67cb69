// The app's scenes built in code, as Unity would load them from scene files: startup (build index 0),
// main, vrscene, vrscene3d and arscene, with the inspector values the scripts read.
using System.Collections.Generic;
using System.IO;
using Localization;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    /// The content server every URL is built from.
    public static string Server = "http://127.0.0.1:8000/";

    /// Where vrscene's TourManager reads the tour.
    public static TourManager.SourceType Source = TourManager.SourceType.resources;

    /// The tour folder and file that the file and web sources start from (resources has its own).
    public static string TourFolder = "bridge/nuovopalazzo";
    /// <summary>
    /// VrScene uses it bare as the definition name for the web source and with ".xml" added for the
    /// file source.
    /// </summary>
    public static string TourFile = "abano";

    /// <summary>
    /// List entries get these prefixes: AR entries ArPrefix, and both VR entry prefabs VrPrefix.
    /// </summary>
    public const string VrPrefix = "solvidexmedia://vr/";
    public const string ArPrefix = "solvidexmedia://ar/";

    /// <summary>
    /// Registering only binds each name to its builder. Server and Source are read when a scene is
    /// built, so they must be set before that, as Program.Boot does before Engine.Start.
    /// </summary>
    public static void Register()
    {
        Engine.RegisterScene("startup", Startup);
        Engine.RegisterScene("main", MainMenu);
        Engine.RegisterScene("vrscene", VrScene);
        Engine.RegisterScene("vrscene3d", VrScene3D);
        Engine.RegisterScene("arscene", ArScene);
    }

    static void Startup()
    {
        // All startup objects are roots. The language files are read from disk while the scene is
        // built, so a missing file throws from File.ReadAllText at that point.
        Build.Obj<CrossLevelVariables>("CrossLevelVariables", null);
        var localization = Build.Obj<LocalizationManager>("LocalizationManager", null);
        localization.LocalizationFiles = new List<TextAsset> { LanguageFile("en"), LanguageFile("it") };
        Build.Obj<GoogleAnalyticsV4>("GoogleAnalytics", null);
        Build.Obj<StartupScene>("StartupScene", null);
        Build.EventSystem();
    }

    /// A bundled language file, from src/Localization beside src/Resources.
    static TextAsset LanguageFile(string language)
    {
        string path = Path.Combine(Engine.ResourcesPath, "..", "Localization", language + ".json");
        // The asset is named by the language code alone, without path or extension.
        return new TextAsset(File.ReadAllText(path)) { name = language };
    }

    static void MainMenu()
    {
        Build.EventSystem();
        // MenuNavigation sits on the canvas root, and each page's buttons are wired to its methods
        // as persistent listeners.
        var nav = Build.Ui<MenuNavigation>("MenuCanvas", null, typeof(Canvas), typeof(GraphicRaycaster));
        nav.transitionCurve = Build.Curve();
        nav.transitionTime = 0.25f;
        Transform canvas = nav.transform;

        var mainPage = Build.Ui<CanvasGroup>("MainPage", canvas);
        Build.Tmp("Title", mainPage.transform, "Virtual Tours");
        Build.Btn("VRListButton", mainPage.transform, "menuVR", nav.GoToVRList);
        Build.Btn("ARListButton", mainPage.transform, "menuAR", nav.GoToARList);
        Build.Btn("CreditsButton", mainPage.transform, "menuCredits", nav.GoToCredits);
        // No label key is given, so no label child is made. The URL reaches OpenWebsite as the
        // listener's string argument.
        Build.On(Build.Btn("WebsiteButton", mainPage.transform).onClick, nav.OpenWebsite, "https://example.org");

        var credits = Build.Ui<CanvasGroup>("CreditsPage", canvas);
        var extra = credits.gameObject.AddComponent<AdditionalLocalizationLoader>();
        // Server is read here at build time, so a later change affects only scenes built
        // afterwards.
        extra.jsonUrl = Server + "localization/extra_en.json";
        extra.localizedObjects = new List<GameObject>
        {
            Build.Label("CreditsText", credits.transform, "creditsText").gameObject,
            Build.Label("ExtraGreeting", credits.transform, "extraGreeting").gameObject,
        };
        extra.loadingOverlay = Build.Label("CreditsOverlay", credits.transform, "loading").gameObject;
        Build.Btn("CreditsBackButton", credits.transform, "back", nav.GoToMain);

        var arPage = Build.Ui<CanvasGroup>("ARListPage", canvas);
        var arList = arPage.gameObject.AddComponent<ListLoader>();
        // ListStates sets the URL and the state roots. Only the VR page gets a second prefab, for
        // 3D entries.
        ListStates(arList, "AR", "lists/ar.json");
        arList.listEntryPrefab = ListEntryPrefab("AREntry", "arscene", ArPrefix, true);
        Build.Btn("ARBackButton", arPage.transform, "back", nav.GoToMain);

        var vrPage = Build.Ui<CanvasGroup>("VRListPage", canvas);
        var vrList = vrPage.gameObject.AddComponent<VRListLoader>();
        ListStates(vrList, "VR", "lists/vr.json");
        vrList.listEntryPrefab = ListEntryPrefab("VREntry", "vrscene", VrPrefix, false);
        vrList.VR3DListEntryPrefab = ListEntryPrefab("VR3DEntry", "vrscene3d", VrPrefix, false);
        Build.Btn("VRBackButton", vrPage.transform, "back", nav.GoToMain);
        // The pages go to pageCanvases in this order: main, credits, AR, VR.
        nav.pageCanvases = new List<CanvasGroup> { mainPage, credits, arPage, vrPage };

        var error = Build.Ui<MenuErrorPopup>("ErrorPopup", canvas, typeof(Image));
        error.errorText = Build.Tmp("ErrorText", error.transform);
        Build.Btn("ErrorClose", error.transform, "errorClose", error.CloseMessage);
        nav.errorPopup = error;

        var permissions = Build.Ui<PermissionsErrorPopup>("PermissionsPopup", canvas, typeof(Image));
        Build.Label("PermissionsText", permissions.transform, "permissionsError");
        Build.Btn("OpenSettings", permissions.transform, "openSettings", permissions.OpenSettings);
        Build.Btn("PermissionsClose", permissions.transform, "errorClose", permissions.CloseMessage);
        // The permissions popup starts inactive; the error and main-app popups are left active.
        nav.permissionErrorPopup = Build.Off(permissions);

        var mainApp = Build.Ui<MenuMainAppPopup>("MainAppPopup", canvas, typeof(Image));
        Build.Label("MainAppPrompt", mainApp.transform, "mainAppPrompt");
        var open = Build.Btn("MainAppOpen", mainApp.transform, "mainAppOpen", mainApp.OpenStore);
        // MainAppButton sits on the open button itself, and its JSON URL is built from Server.
        mainApp.appButton = open.gameObject.AddComponent<MainAppButton>();
        mainApp.appButton.jsonUrl = Server + "main_app.json";
        mainApp.appButton.loadingOverlay = Build.Label("MainAppOverlay", mainApp.transform, "loading").gameObject;
        Build.Btn("MainAppClose", mainApp.transform, "mainAppClose", mainApp.ClosePopup);
        nav.mainAppPopup = mainApp;

        var goToScene = Build.Ui<GoToScene>("GoToScene", canvas);
        // The overlay hangs off the canvas rather than GoToScene and starts inactive.
        goToScene.loadingOverlay = Build.Off(Build.Label("LoadingOverlay", canvas, "loading").gameObject);
    }

    /// A list page's loading, error and valid roots, the list root inside the valid one, and its URL.
    static void ListStates(ListLoader list, string prefix, string path)
    {
        // The loading, error and valid roots are siblings on the page.
        Transform page = list.transform;
        list.targetUrl = Server + path;
        list.loadingStateRoot = Build.Label(prefix + "Loading", page, "loading").gameObject;
        list.errorStateRoot = Build.Label(prefix + "Error", page, "listError").gameObject;
        list.validStateRoot = Build.Ui(prefix + "Valid", page);
        // The list root is nested in the valid root, so it is hidden whenever the valid root is
        // inactive.
        list.listRootTransform = (RectTransform)Build.Ui(prefix + "List", list.validStateRoot.transform).transform;
    }

    static GameObject ListEntryPrefab(string name, string scene, string prefix, bool ar)
    {
        // Each call makes a new prefab asset, so the VR and VR3D entries are separate prefabs even
        // though they are built alike.
        GameObject prefab = Build.Prefab(name);
        prefab.AddComponent<Image>();
        var entry = prefab.AddComponent<ListEntry>();
        entry.targetScene = scene;
        entry.deepLinkPrefix = prefix;
        entry.targetsAR = ar;
        entry.titleText = Build.Tmp("Title", prefab.transform);
        Build.On(prefab.AddComponent<Button>().onClick, entry.Selected);
        return prefab;
    }

    static void ArScene()
    {
        Build.EventSystem();
        // The AR scene holds only the event system, the canvas with the scene label and back
        // button, and the menu.
        var canvas = Build.Ui<Canvas>("ARCanvas", null, typeof(GraphicRaycaster));
        var menu = Build.Obj<SceneMenu>("SceneMenu", null);
        menu.SceneNameLabel = Build.Text("SceneLabel", canvas.transform);
        Build.Btn("BackToMenuButton", canvas.transform, "back", menu.BackToMenu);
    }
}
