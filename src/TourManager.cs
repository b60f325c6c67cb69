/*
 * Runs a stereo 360-degree tour. Awake picks the tour location from cross-scene variables or a
 * deep link, and Start loads the tour XML from bundled resources, a documents folder or a web
 * folder, then shows the starting scene. Each scene change stops running coroutines and starts one
 * that waits for both eye textures, crossfades them through a transition shader, rebuilds the
 * hotspot objects on the floor canvas and restores the normal shader. Two lists, hotspot objects
 * and open popups, are shared by the visibility, popup and edit methods. Keyboard keys switch to
 * an edit mode for selecting, adding, retyping, retargeting and saving hotspots, and load errors
 * send the user back to a menu with a localized message.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using System.Threading.Tasks;
using Localization;
using System.Linq;
using UnityEngine.SceneManagement;
using System;

public partial class TourManager : MonoBehaviour
{
	/// <summary>
	/// Chooses which loader Start runs, and is also passed to the XML and texture loaders so that
	/// relative file names resolve from the same source.
	/// </summary>
	public enum SourceType
	{
		resources,
		file,
        web
	}

	public delegate void IntEvent(int value);
	public delegate void BoolEvent(bool value);

	public enum UserMode
	{
		tour,
		edit
	};

	public enum PopupType
	{
		map, detail, model
	}

	/// <summary>
	/// Web loading appends the resources folder and a slash to this prefix to form the folder URL.
	/// </summary>
	public string webBaseUrl = "https://vrtours.example/extra/vrtours/";
	/// <summary>
	/// Deep links and the resources fallback can replace this name; web loading always asks for a
	/// file named "tour" instead.
	/// </summary>
	public string definitionFile = "tour";
    
    
    public SourceType loadFrom;

    GoogleAnalyticsV4 _googleAnalytics;
    /// <summary>
    /// The instance is fetched on first read and then cached.
    /// </summary>
    public GoogleAnalyticsV4 googleAnalytics
    {
	    get
	    {
		    if (_googleAnalytics == null) {
			    _googleAnalytics = GoogleAnalyticsV4.getInstance();
		    }
		    return _googleAnalytics;
	    }
    }


    public UserMode userMode;
	public GameObject editCanvas;
	public UICursor cursor;
	public List<Fade> loadingIndicators;

	static string _currentLanguage;

	public string resourcesFolder;

	/// <summary>
	/// An unset or empty value falls back to defaultLanguage on the next read, so setting null or
	/// "" resets to the system language.
	/// </summary>
	public static string currentLanguage
	{
		get
		{
			if (string.IsNullOrEmpty(_currentLanguage))
			{
				_currentLanguage = defaultLanguage;
			}
			return _currentLanguage;
		}
		set
		{
			_currentLanguage = value;
		}
	}

    /// <summary>
    /// An Italian system language maps to "it"; every other language maps to "en".
    /// </summary>
    public static string defaultLanguage
    {
        get
        {
            switch (Application.systemLanguage)
            {
                case SystemLanguage.Italian:
                    return "it";
                default:
                    return "en";
            }
        }
    }

    /// <summary>
    /// Set false by applyDefinition and true only at the end of a successful doLoadResources;
    /// Update blocks the edit toggle while it is false.
    /// </summary>
    public bool isSceneLoaded { get; private set; }

	public bool preloadImages;
	public bool preloadModels;

	public Renderer LeftRenderer;
	public Renderer RightRenderer;

	/// <summary>
	/// Holds the first TourManager to run Awake; later copies destroy their own GameObject.
	/// </summary>
	public static TourManager instance = null;
	public TourDefinition tour;
	public int startingScene;
	/// <summary>
	/// Always within 0..scenes.Count-1 after goToScene, because goToScene wraps the index.
	/// </summary>
	int currentSceneIndex;
	public Canvas floorCanvas;
	public Canvas ui2dCanvas;
	Transform floorTransform;

	public UIMapHotSpot mapHotspot;

	// prefabs
	public GameObject hotSpotUIPrefab;
    public GameObject popupUIPrefab;
    public GameObject popupUIPrefab2d;
    public GameObject mapUIPrefab;
	public GameObject modelUIPrefab;
    public GameObject modelUIPrefab2d;
	List<UIHotSpotObject> hotspotObjects = new List<UIHotSpotObject>();
	List<UIPopupBase> popupObjects = new List<UIPopupBase>();

	public GameObject cardboardButton;
	public GameObject closePopupButton;
	public GameObject crosshairObject;

	/// <summary>
	/// Shader property names: the current texture, the incoming texture used during a crossfade,
	/// and the blend amount between them.
	/// </summary>
	string texProperty = "_MainTex";
	string fadeTexProperty = "_FadeTex";
	string fadeProperty = "_Fade";

	public Shader normalShader;
	public Shader transitionShader;

	/// <summary>
	/// Platforms listed here get the FLIP_ON shader keyword on both eye materials in Awake.
	/// </summary>
	public List<RuntimePlatform> flipShaderOnPlatforms;

    public GameObject packageErrorObject;

	public GameObject tutorialRoot;

	/// <summary>
	/// Looked up inside the resources folder under the documents path; its first three lines
	/// replace the folder.
	/// </summary>
	string overrideFileName = "override.txt";

	/// <summary>
	/// Null until a tour is assigned; otherwise the scene at currentSceneIndex as returned by
	/// getSceneAtIndex.
	/// </summary>
	public SceneDefinition currentScene
	{
		get
		{
			if (tour != null) {
				return tour.getSceneAtIndex(currentSceneIndex);
			}
			return null;
		}
	}

	/// <summary>
	/// Awake must run before Start, because Start reads the resourcesFolder and definitionFile that
	/// SetRequestedTour may overwrite here. The sphere's base rotation is kept so that
	/// ApplySphereTilt can tilt from it.
	/// </summary>
	void Awake()
	{
		if (instance == null)
		{
			instance = this;
			floorTransform = floorCanvas.transform;
			equiBaseRotation = equiSphere.transform.rotation;

			// mobile print dispatch bug fix
			if (flipShaderOnPlatforms.Contains(Application.platform)) {
				string[] keywords = new string[]{"FLIP_ON"};
				LeftRenderer.material.shaderKeywords = keywords;
				RightRenderer.material.shaderKeywords = keywords;
			}

			SetRequestedTour();
		}
		else
		{
			Destroy(gameObject);
		}
	}

	/// <summary>
	/// DeepLinkUrl takes precedence over CrossLevelUrl; when both are blank, the inspector values
	/// stay.
	/// </summary>
	private void SetRequestedTour() 
	{
		if (CrossLevelVariables.instance != null) {
			// downloaded tours takes precedence
			if (!String.IsNullOrWhiteSpace(CrossLevelVariables.instance.DeepLinkUrl)) {
				SetRequestedTour(CrossLevelVariables.instance.DeepLinkUrl);
			}
			else if (!String.IsNullOrWhiteSpace(CrossLevelVariables.instance.CrossLevelUrl)) {
				SetRequestedTour(CrossLevelVariables.instance.CrossLevelUrl);
			}
		}
	}

	/// <summary>
	/// The URL is unescaped before it is split, so encoded slashes also act as separators. For
	/// example, prefix plus "museum/hall/main" gives resourcesFolder "museum/hall" and
	/// definitionFile "main". With a single segment nothing changes, and segments after the third
	/// are ignored.
	/// </summary>
	private void SetRequestedTour(string uri) 
	{
		if (string.IsNullOrEmpty(uri)) { return; }
		if (uri.StartsWith("solvidexmedia://vr/")) {
			var relativeUri = uri.Substring("solvidexmedia://vr/".Length);
			relativeUri = WWW.UnEscapeURL(relativeUri);
			var splits = relativeUri.Split('/');
			if (splits.Length > 1) {
				this.resourcesFolder = splits[0] + "/" + splits[1];
			}
			if (splits.Length > 2) {
				this.definitionFile = splits[2];
			}
		}
	}

    /// <summary>
    /// When any loader reports failure, an error message is shown instead of the tour; when all
    /// goes well, the tour is initialised and the starting scene is opened.
    /// </summary>
    async void Start()
	{
		bool success = false;
		switch (loadFrom)
		{
            case SourceType.resources:
                // The fallback folder and definition apply only when no tour was requested through
                // Awake.
                if (string.IsNullOrEmpty(this.resourcesFolder)) {
                    this.resourcesFolder = "bridge/nuovopalazzo";
                    this.definitionFile = "abano"; 
                }
                success = await loadTourFromResources(this.resourcesFolder, this.definitionFile);
                break;
            case SourceType.file:
				// Without the storage permission, Start stops here; a granted request reloads
				// scene 0, so Start runs again with the permission in place.
				if (!CheckPermissions()) {
					RequestPermission();
					return;
				}
				// The override file's first three lines are joined with slashes; for example "a",
				// "b", "c" gives "a/b/c". A missing line reads as null, which interpolates as
				// empty, so two lines "a", "b" give "a/b/" before cleanPath.
				string overrideFilePath = Storage.combinePath(Storage.documents, this.resourcesFolder, this.overrideFileName);
				if (File.Exists(overrideFilePath)) {
					using (StreamReader reader = new StreamReader(overrideFilePath)) {
						var overrideDocPath = $"{reader.ReadLine()}/{reader.ReadLine()}/{reader.ReadLine()}";
						this.resourcesFolder = Storage.cleanPath(overrideDocPath);
					}
				}
				// The path is built after the override, so the definition is read from the
				// overridden folder.
				success = await loadTourFromFile(Storage.combinePath(Storage.documents, this.resourcesFolder, this.definitionFile));
				break;
            case SourceType.web:
                success = await loadTourFromWebAsync(this.resourcesFolder, "tour");
                break;
		}

		if (success)
		{
			tour.init();
			// The start scene comes from CrossLevelVariables when it exists, replacing the
			// inspector value.
			if (CrossLevelVariables.instance != null)
				startingScene = CrossLevelVariables.instance.StartScene;
            // goToScene wraps the index, so a starting scene outside the scene range still maps
            // onto a valid scene.
            goToScene(startingScene);
        }
		else
		{
            Debug.LogWarning("Unable to initialize the VR experience.");
            ShowErrorMessage();
		}
	}

    void RequestPermission() 
    {
        // On grant, build scene 0 is reloaded so loading restarts from Awake; on denial, the
        // application quits.
        AndroidPermissionsManager.RequestPermission(new[] {PERMISSION}, new AndroidPermissionCallback(
        grantedPermission => {
			SceneManager.LoadScene(0);
        }, deniedPermission => {
            Application.Quit();
        }));
    }

    /// <summary>
    /// Platforms other than Android need no runtime permission and always pass.
    /// </summary>
    bool CheckPermissions() 
    {
        if (Application.platform != RuntimePlatform.Android) 
        {
            return true;
        }
        return AndroidPermissionsManager.IsPermissionGranted(PERMISSION);
    }

	/// <summary>
	/// F10 switches between tour and edit mode once a scene is loaded; F8 in edit mode saves the
	/// current scene to its source file. F1 and F2 step through scenes with wrap-around, and Escape
	/// toggles the map.
	/// </summary>
	void Update()
	{
		if (Input.GetKeyDown(KeyCode.F10) && isSceneLoaded)
		{
			switch (userMode)
			{
				case UserMode.tour:
					setUserMode(UserMode.edit);
					break;
				case UserMode.edit:
					setUserMode(UserMode.tour);
					break;
			}
		}

		if (userMode == UserMode.edit && Input.GetKeyDown(KeyCode.F8) && currentScene != null)
		{
			currentScene.SaveToFile(currentScene.sourceFileName);
		}

		if (Input.GetKeyDown(KeyCode.F1))
		{
			goToPrevScene();
		}
		else if (Input.GetKeyDown(KeyCode.F2))
		{
			goToNextScene();
		}

		if (Input.GetKeyDown(KeyCode.Escape))
		{
			toggleMap();
		}
	}

	/// <summary>
	/// Tour mode clears every hotspot's editing state and hides the edit canvas and crosshair. Edit
	/// mode shows hotspots immediately, closes popups and selects hotspot 0. doLoadResources calls
	/// this both before and after it rebuilds the hotspots, so the selection lands on the new
	/// objects.
	/// </summary>
	void setUserMode(UserMode newMode)
	{
		userMode = newMode;
		switch (newMode)
		{
			case UserMode.tour:
				foreach (UIHotSpotObject i in hotspotObjects)
				{
					i.setEditing(false);
				}
				editCanvas.SetActive(false);
				crosshairObject.SetActive(false);

				break;
			case UserMode.edit:
				editCanvas.SetActive(true);
				setHotspotVisibility(true, true, true);
				closePopups();

				editHotspot(0);

				crosshairObject.SetActive(true);
				break;
		}
	}

	/// <summary>
	/// Position in hotspotObjects of the hotspot being edited, or -1 when there are none.
	/// </summary>
	int _editHotspotIndex;

	public void editNextHotspot()
	{
		editHotspot(_editHotspotIndex + 1);
	}

	public void editPrevHotspot()
	{
		editHotspot(_editHotspotIndex - 1);
	}

	public void addNewHotspot()
	{
		// The new id equals the current count; with 3 hotspots it gets id 3, which is also its
		// position in the list, so editHotspot(h.id) selects it.
		HotSpotDefinition h = new HotSpotDefinition(hotspotObjects.Count, HotSpotDefinition.HotSpotType.examine);
		h.setDefaultValues();

		GameObject go = Instantiate(hotSpotUIPrefab);

		UIHotSpotObject hotSpotObject = go.GetComponent<UIHotSpotObject>();
		hotSpotObject.transform.SetParent(floorCanvas.transform, false);

		hotSpotObject.applyDefinition(h);
		hotspotObjects.Add(hotSpotObject);
		currentScene.addHotspot(h);

		editHotspot(h.id);
	}

	/// <summary>
	/// After RemoveAt, the same index points at the next hotspot, and editHotspot wraps it;
	/// deleting index 4 of 5 leaves 4 and selects index 0.
	/// </summary>
	public void deleteSelectedHotspot()
	{
		HotSpotDefinition hd = hotspotObjects[_editHotspotIndex].getDefinition();
		currentScene.removeHotspot(hd);
		// Editing stops at once, as Destroy waits for the end of the frame.
		hotspotObjects[_editHotspotIndex].setEditing(false);
		Destroy(hotspotObjects[_editHotspotIndex].gameObject);
		hotspotObjects.RemoveAt(_editHotspotIndex);
		editHotspot(_editHotspotIndex);
	}

	void editHotspot(int index)
	{
		// Wraps any integer into 0..Count-1, also for negatives: with 5 hotspots, -1 becomes 4 and
		// 5 becomes 0. With no hotspots the index is -1 and nothing is selected.
		index = hotspotObjects.Count > 0 ? (index % hotspotObjects.Count + hotspotObjects.Count) % hotspotObjects.Count : -1;
		_editHotspotIndex = index;
		for (var i = 0; i < hotspotObjects.Count; i++)
		{
			hotspotObjects[i].setEditing(i == index);
		}

		if (EditUIManager.instance != null) {
			EditUIManager.instance.currentHotspot = index >= 0 ? hotspotObjects[index].getDefinition() : null;
		}
	}

	public void setHotspotType(HotSpotDefinition.HotSpotType type)
	{
		// The type is changed on the definition, and applyDefinition() then refreshes the object's
		// visuals from it.
		hotspotObjects[_editHotspotIndex].getDefinition().type = type;
		hotspotObjects[_editHotspotIndex].applyDefinition();
	}

	public void saveHotspotTransforms()
	{
		hotspotObjects[_editHotspotIndex].saveTransforms();
	}

	/// <summary>
	/// Wraps the target into the scene range; with 5 scenes, -1 becomes 4 and 7 becomes 2.
	/// </summary>
	public void setHotspotTarget(int target)
	{
		int sceneCount = tour.scenes.Count;
		while (target < 0)
		{
			target += sceneCount;
		}
		target = target % sceneCount;
		hotspotObjects[_editHotspotIndex].getDefinition().target = target;
	}

	public void increaseHotspotTarget(int qta)
	{
		// Moves the selected hotspot's target by a relative amount, wrapped by setHotspotTarget.
		setHotspotTarget(hotspotObjects[_editHotspotIndex].getDefinition().target + qta);
	}

	/// <summary>
	/// Checked and requested only for file loading on Android.
	/// </summary>
	private const string PERMISSION = "android.permission.WRITE_EXTERNAL_STORAGE";

	//REMOTE / RESOURCES

	async Task<bool> loadTourFromResources(string inputResourcesFolder, string definitionFilename)
	{
		// An empty definition name fails at once, without touching Resources.
		if (string.IsNullOrEmpty(definitionFilename))
		{
			return false;
		}

		// The trailing slash lets the definition name be appended directly, and the same folder is
		// then passed as the base for the tour's relative files.
		if (!inputResourcesFolder.EndsWith("/"))
		{
			inputResourcesFolder = inputResourcesFolder + "/";
		}

		var filename = ResourcesLoader.getResourceFileName(inputResourcesFolder + definitionFilename);

		bool result = false;

		var xmlFile = Resources.Load<TextAsset>(filename);
		if (xmlFile != null)
		{
			result = await tour.loadFromXML(this, xmlFile.text, inputResourcesFolder, preloadImages, TourManager.SourceType.resources);
			// The text asset is released once the XML has been parsed.
			Resources.UnloadAsset(xmlFile);
			xmlFile = null;
		}
		else
		{
			return false;
		}
		return result;
	}

	async Task<bool> loadTourFromFile(string filename)
	{
		// The base folder is everything up to and including the last '/'; "docs/a/b/tour" gives
		// "docs/a/b/", and a path with no slash gives an empty base.
		return await tour.loadFromXML(this, File.ReadAllText(filename), filename.Substring(0, filename.LastIndexOf('/') + 1), preloadImages, TourManager.SourceType.file);
	}

	async Task<bool> loadTourFromWebAsync(string inputResourcesFolder, string filename)
	{
		// unity seems like it crashes with my xml error (A.K.A: IL2CPP)
		try {
			// Any exception is logged and turned into false, so Start shows the error message
			// instead of failing.
			return await loadTourDefinitionFromWebAsync(inputResourcesFolder, filename);
		}
		catch (Exception e)
		{
			Debug.LogError(e.Message);
		}
		return false;
	}

	async Task<bool> loadTourDefinitionFromWebAsync(string inputResourcesFolder, string filename)
	{
		// The folder's URL is the base of the scene, map and image files named in the tour.
		var folderUrl = webBaseUrl + inputResourcesFolder + "/";
		// The client is disposed once the response has been read.
		using (var client = new System.Net.Http.HttpClient())
		{
			var response = await client.GetAsync(folderUrl + filename);
			// A non-success status returns false without reading the body.
			if (!response.IsSuccessStatusCode)
			{
				return false;
			}
			return await tour.loadFromXML(this, await response.Content.ReadAsStringAsync(), folderUrl, preloadImages, TourManager.SourceType.web);
		}
	}

	public void goToNextScene()
	{
		goToScene(currentSceneIndex + 1);
	}

	public void goToPrevScene()
	{
		goToScene(currentSceneIndex - 1);
	}

	/// <summary>
	/// Negative indexes are raised by whole scene counts and then taken modulo the count; with 4
	/// scenes, -1 becomes 3 and 5 becomes 1. When images are not preloaded, the outgoing scene's
	/// two textures are unloaded before the switch.
	/// </summary>
	public void goToScene(int index)
	{
		if (tour.scenes.Count > 0)
		{
            while(index < 0) 
            {
                index += tour.scenes.Count;
            }

			if (!preloadImages)
			{
				ResourcesLoader.instance.UnloadResources(new List<Texture2D>(){
					LeftRenderer.material.GetTexture(texProperty) as Texture2D,
					RightRenderer.material.GetTexture(texProperty) as Texture2D
				});
			}
			currentSceneIndex = index % tour.scenes.Count;
			// Hotspots fade out and popups close through their own close animation before the new
			// scene starts loading.
			setHotspotVisibility(false, false, true);
			RemoveAllPopups(false);

			applyDefinition(tour.scenes[currentSceneIndex]);
			// Each scene visit sends an analytics event carrying the folder and the scene id.
			googleAnalytics?.LogEvent("VR", "VaiAllaScena", resourcesFolder, tour.scenes[currentSceneIndex].id);
			Debug.unityLogger.Log(string.Format("Current scene: [{0}] {1}", currentSceneIndex, tour.scenes[currentSceneIndex].name));
		}
		else
		{
			Debug.LogWarning("TourManager.goToScene(): Zero scenes defined.");
		}
	}

	/// <summary>
	/// StopAllCoroutines cancels any transition still running, so only one doLoadResources works on
	/// the materials at a time.
	/// </summary>
	void applyDefinition(SceneDefinition def)
	{
		isSceneLoaded = false;
		StopAllCoroutines();
		
		ResourcesLoader.instance.NewScene();

		StartCoroutine(doLoadResources(def));
	}

	/// <summary>
	/// Maps transition progress t (0..1) to the blend amount; transitionTime is the fade length in
	/// seconds.
	/// </summary>
	public AnimationCurve transitionCurve;
	public float transitionTime = 0.4f;
	float t;
	/// <summary>
	/// True while a scene loads and fades; openPopup and the showHotspots setter ignore calls while
	/// it is set.
	/// </summary>
	bool fading;

	public GameObject equiSphere;
	Quaternion equiBaseRotation;

	/// <summary>
	/// The new textures go into the fade slot while the old ones stay in the main slot. After the
	/// fade, the new textures move to the main slot and the normal shader returns. The method polls
	/// every frame until both eye textures are loaded.
	/// </summary>
	IEnumerator doLoadResources(SceneDefinition def)
	{
		fading = true;
		setUserMode(userMode);
		if (def != null)
		{
			loadingIndicators.ForEach(i => i.fade(true));
			ResourcesLoader.instance.LoadTexture(def.leftImageFile, loadFrom);
			ResourcesLoader.instance.LoadTexture(def.rightImageFile, loadFrom);
			while (!ResourcesLoader.instance.isTextureLoaded(def.leftImageFile) || !ResourcesLoader.instance.isTextureLoaded(def.rightImageFile))
			{
				yield return new WaitForEndOfFrame();
			}

			LeftRenderer.material.shader = transitionShader;
			RightRenderer.material.shader = transitionShader;

			LeftRenderer.material.SetTexture(fadeTexProperty, ResourcesLoader.instance.getLoadedTexture(def.leftImageFile));
			RightRenderer.material.SetTexture(fadeTexProperty, ResourcesLoader.instance.getLoadedTexture(def.rightImageFile));

			// currentScene already points at the new scene here, so the fade texture gets the new
			// scene's rotation.
			applyRotation(false);

			loadingIndicators.ForEach(i => i.fade(false));

			t = 0;
			while (t < 1)
			{
				// At 60 frames per second with transitionTime 0.4, t grows by about 0.042 per
				// frame, so the fade takes about 24 frames.
				t += Time.deltaTime / transitionTime;
				LeftRenderer.material.SetFloat(fadeProperty, Mathf.Lerp(0f, 1f, transitionCurve.Evaluate(t)));
				RightRenderer.material.SetFloat(fadeProperty, Mathf.Lerp(0f, 1f, transitionCurve.Evaluate(t)));

				yield return new WaitForEndOfFrame();
			}

			// The old hotspots stay until the fade ends and are replaced only then.
			RemoveAllHotspots();

			foreach (var h in def.hotspots)
			{
				GameObject go = Instantiate(hotSpotUIPrefab);
				UIHotSpotObject hotSpotObject = go.GetComponent<UIHotSpotObject>();
				hotSpotObject.transform.SetParent(floorCanvas.transform, false);
				hotSpotObject.applyDefinition(h);
				hotspotObjects.Add(hotSpotObject);
			}
			def.loadPopupResources();
			setHotspotVisibility(false, true, true);

			LeftRenderer.material.SetTexture(texProperty, ResourcesLoader.instance.getLoadedTexture(def.leftImageFile));
			RightRenderer.material.SetTexture(texProperty, ResourcesLoader.instance.getLoadedTexture(def.rightImageFile));
			LeftRenderer.material.shader = normalShader;
			RightRenderer.material.shader = normalShader;

			ApplySphereTilt(def.sceneTilt);
			applyRotation();

			setUserMode(userMode);

			isSceneLoaded = true;
			// When hotspots are set to always show, they and the cursor fade in after loading.
			if (VRInputManager.instance.hotspotsAlwaysEnabled) {
				setHotspotVisibility(true, false);
			} 
		}
		else
		{
			Debug.LogWarning("TourManager.applyDefinition(): undefined scene.");
		}
		// Cleared also when the scene is null, so popups and the hotspot toggle work again.
		fading = false;
	}

	void ApplySphereTilt(Vector3 sceneTilt)
	{
		// The tilt is applied to the rotation captured in Awake, so tilts from earlier scenes do
		// not accumulate.
		equiSphere.transform.rotation = equiBaseRotation * Quaternion.Euler(sceneTilt);
	}

	/// <summary>
	/// scene.rotation is a fraction of a full turn: it sets the horizontal texture offset, and the
	/// floor yaw is -360 times it. A rotation of 0.25 gives offset 0.25 and a yaw of -90 degrees.
	/// With main false, only the fade texture slot changes.
	/// </summary>
	void applyRotation(bool main = true)
	{
		var scene = currentScene;

		if (main) {
			LeftRenderer.material.SetTextureOffset(texProperty, new Vector2(scene.rotation, 0));
			RightRenderer.material.SetTextureOffset(texProperty, new Vector2(scene.rotation, 0));
			LeftRenderer.material.SetTextureScale(texProperty, Vector2.one);
			RightRenderer.material.SetTextureScale(texProperty, Vector2.one);
			floorTransform.rotation = Quaternion.Euler(90f, -360 * scene.rotation, 0);
		}
		else {
			LeftRenderer.material.SetTextureOffset(fadeTexProperty, new Vector2(scene.rotation, 0));
			RightRenderer.material.SetTextureOffset(fadeTexProperty, new Vector2(scene.rotation, 0));
			LeftRenderer.material.SetTextureScale(fadeTexProperty, Vector2.one);
			RightRenderer.material.SetTextureScale(fadeTexProperty, Vector2.one);
		}

	}

	public void rotate(float amount)
	{
		// Both slots are updated so the fade and main textures stay aligned.
		currentScene.rotation += amount;
		applyRotation(false);
		applyRotation();
	}

	/// <summary>
	/// OnDestroy is called directly before Destroy, and the list is cleared so that no destroyed
	/// objects remain in it.
	/// </summary>
	void RemoveAllHotspots()
	{
		foreach (UIHotSpotObject h in hotspotObjects)
		{
			h.OnDestroy();
			Destroy(h.gameObject);
		}
		hotspotObjects.Clear();
	}

	void setTexture(Renderer r, Texture tex)
	{
		r.material.SetTexture(texProperty, tex);
	}

	/// <summary>
	/// Calls during a fade are ignored. Existing popups close and hotspots hide without touching
	/// the cursor. On touchscreen, detail and model popups use the 2D prefabs on the UI canvas;
	/// otherwise they use the world prefabs on the floor canvas. Maps always go on the floor
	/// canvas.
	/// </summary>
	internal void openPopup(int popupId, object sender, PopupType type)
	{
		if (fading)
		{
			return;
		}
		RemoveAllPopups(false);
		setHotspotVisibility(false, false, false);

		if (cardboardButton)
		{
			cardboardButton.SetActive(false);
		}
		if (closePopupButton)
		{
			closePopupButton.SetActive(true);
		}

		switch (type)
		{
			case PopupType.detail:
				{
					var popupDef = tour.scenes[currentSceneIndex].getPopupDefinition(popupId);
					if (popupDef != null)
					{
						GameObject go;
                        UIPopupBase popup;
                        if (VRInputManager.instance.currentInputMode == VRInputManager.inputMode.touchscreen) {
							go = Instantiate(popupUIPrefab2d, ui2dCanvas.transform as RectTransform, false);
							popup = go.GetComponent<UIPopupBase>();
							popup.transform.SetParent(ui2dCanvas.transform, false);
						} else {
							go = Instantiate(popupUIPrefab);
							popup = go.GetComponent<UIPopupBase>();
                            popup.transform.SetParent(floorCanvas.transform, false);
						}
						googleAnalytics?.LogEvent("VR", "ApriDettaglio", resourcesFolder, tour.scenes[currentSceneIndex].id);

						// The definitions are cast to a list of objects so that one popup method
						// can accept detail, model and map lists.
						popup.applyDefinitionList(popupDef.Cast<object>().ToList(), sender);
						go.SetActive(true);
						popup.OnShow(); 
						popupObjects.Add(popup);

						if (OnPopupOpened != null) {
							OnPopupOpened(popupDef.Count);
						}
					}
				}
				break;
			case PopupType.model:
				{
					var popupDef = tour.scenes[currentSceneIndex].getPopupDefinition(popupId);
					if (popupDef != null)
					{
						GameObject go;
                        UIPopupBase popup;
                        if (VRInputManager.instance.currentInputMode == VRInputManager.inputMode.touchscreen) {
							go = Instantiate(modelUIPrefab2d, ui2dCanvas.transform as RectTransform, false);
							popup = go.GetComponent<UIPopupBase>();
							popup.transform.SetParent(ui2dCanvas.transform, false);
						} else {
							go = Instantiate(modelUIPrefab);
							popup = go.GetComponent<UIPopupBase>();
                            popup.transform.SetParent(floorCanvas.transform, false);
						}
						googleAnalytics?.LogEvent("VR", "ApriModello", resourcesFolder, tour.scenes[currentSceneIndex].id);

						popup.applyDefinitionList(popupDef.Cast<object>().ToList(), sender);
						go.SetActive(true);
						popup.OnShow(); 
						popupObjects.Add(popup);

						if (OnPopupOpened != null) {
							OnPopupOpened(popupDef.Count);
						}
					}
				}
				break;
			case PopupType.map:
				{
					var popupDef = tour.maps;
					if (popupDef != null)
					{
						GameObject go = Instantiate(mapUIPrefab);
						UIPopupBase popup = go.GetComponent<UIPopupBase>();
						popup.transform.SetParent(floorCanvas.transform, false);
						googleAnalytics?.LogEvent("VR", "ApriMappa", resourcesFolder, tour.scenes[currentSceneIndex].id);

						popup.applyDefinitionList(popupDef.Cast<object>().ToList(), sender);

						go.SetActive(true);
						popup.OnShow();
						popupObjects.Add(popup);

						if (OnMapOpened != null) {
							OnMapOpened(popupDef.Count);
						}
					}
				}
				break;
			default:
				break;
		}

		if (closePopupButton)
		{
			// Moving the close button to the last sibling draws it above the popup just added.
			closePopupButton.transform.SetAsLastSibling();
		}
	}

	/// <summary>
	/// OnPopupOpened receives the number of definitions in an opened detail or model popup;
	/// OnMapOpened receives the number of maps.
	/// </summary>
	public IntEvent OnPopupOpened;
	public IntEvent OnMapOpened;

	/// <summary>
	/// With immediate, popups are destroyed at once; otherwise each closes itself. The list is
	/// cleared in both cases, and the cardboard and close buttons swap back.
	/// </summary>
	void RemoveAllPopups(bool immediate)
	{
		foreach (UIPopupBase p in popupObjects)
		{
			if (immediate)
			{
				Destroy(p.gameObject);
			}
			else
			{
				p.ClosePopup();
			}
		}
		popupObjects.Clear();

		if (cardboardButton)
		{
			cardboardButton.SetActive(true);
		}
		if (closePopupButton)
		{
			closePopupButton.SetActive(false);
		}
	}


	public BoolEvent OnShowHotspots;

	/// <summary>
	/// setHotspotVisibility writes this field directly without raising OnShowHotspots; only the
	/// property setter raises it.
	/// </summary>
	bool _showHotspots;
	public bool showHotspots {
		get {
			return _showHotspots;
		}
		set {
			if (!fading) {
				_showHotspots = value;
				setHotspotVisibility(value, false);
				if (OnShowHotspots != null) {
					OnShowHotspots(_showHotspots);
				}
			}
		}
	}

	/// <summary>
	/// Hidden hotspots are reactivated, and those still hiding stop. Every hotspot also gets a
	/// mouse exit, so no hover state carries over. The map hotspot follows the same rules, and the
	/// cursor changes only when alsocursor is set.
	/// </summary>
	public void setHotspotVisibility(bool visible, bool immediate, bool alsocursor = true)
	{
		_showHotspots = visible;
		foreach (UIHotSpotObject h in hotspotObjects)
		{
			if (visible) {
				if (h.gameObject.activeSelf) {
					h.StopHiding();
				}
				else {
					h.gameObject.SetActive(true);
				}
			}
			else {
				h.Hide(immediate);
			}

			h.Event_MouseExit();
		}

		if (mapHotspot) {
			if (visible) {
				if (mapHotspot.gameObject.activeSelf) {
					mapHotspot.StopHiding();
				} else {
					mapHotspot.gameObject.SetActive(true);
				}
			} else {
				mapHotspot.Hide(immediate);
			}
		}

		// set gaze cursor visibility
		if (cursor != null && alsocursor) {
			if (visible) {
				cursor.FadeIn(immediate);
			}
			else {
				cursor.FadeOut(immediate);
			}
		}
	}

	internal bool isPopupOpened()
	{
		return popupObjects.Count > 0;
	}

	public void closePopups()
	{
		RemoveAllPopups(false);
		// Hotspots come back after popups close, while the cursor is left as it is.
		setHotspotVisibility(true, false, false);
	}

	internal void stopAllAudio()
	{
		foreach (UIHotSpotObject h in hotspotObjects)
		{
			h.StopAudio();
		}
	}

	public void toggleMap()
	{
        // Without a map hotspot, Escape and other map toggles do nothing; the open state comes
        // from UIPopupMap.shown.
        if (!mapHotspot) return;

		if (!UIPopupMap.shown) {
			openPopup(0, this, PopupType.map);
		}
		else {
			closePopups();
		}
	}

	private const string DEFAULT_ERROR_MESSAGE = "downloadError";

	/// <summary>
	/// Does nothing without both singletons. A blank localization falls back to the key itself. The
	/// message is stored for the menu, and the deep link is cleared so SetRequestedTour does not
	/// pick the same link again. Cardboard view switches back to 2D before the menu is opened, when
	/// a menu exists.
	/// </summary>
	public static void ShowErrorMessage(string message = DEFAULT_ERROR_MESSAGE) 
	{
		if (instance == null) { return; }
		if (CrossLevelVariables.instance == null) { return; }
 
		// If no SceneMenu is found, the message is only logged and kept for the menu.
		var menu = UnityEngine.Object.FindObjectOfType<SceneMenu>();
		
		if (menu == null) {
			Debug.Log("Missing \"SceneMenu\" component in the scene");
		}
		
		var localizedMessage = LocalizationManager.GetLocalizedString(message);
		if (string.IsNullOrWhiteSpace(localizedMessage)) {
			localizedMessage = message;
		}
		CrossLevelVariables.instance.CrossLevelErrorMessage = localizedMessage;
		CrossLevelVariables.instance.DeepLinkUrl = String.Empty;

		if (VRInputManager.instance != null && VRInputManager.instance.IsCardboardEnabled) {
			VRInputManager.instance.SwitchTo2D();
		}
		if (menu != null) {
			menu.BackToMenu();
		}
	}

    #region GoogleAnalytics

    /// <summary>
    /// Sends an analytics screen view each time the component is enabled.
    /// </summary>
    void OnEnable()
	{
		googleAnalytics?.LogScreen("VR");
	}

    #endregion
}
