using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs the 3D tour: the player rig stands at one of the TeleportManager's destinations at a time,
/// whose hotspots alone are shown, and examine hotspots open the page popup of the input mode.
/// </summary>
public class Tour3DManager : MonoBehaviour
{
	public static Tour3DManager instance = null;

	public Transform player;
	public UI3DScenePopup2D popup2D;
	public UI3DScenePopup3D popup3D;
	public UICursor cursor;

	int currentSceneIndex;
	bool popupOpened;

	GoogleAnalyticsV4 _googleAnalytics;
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

	public bool isSceneLoaded { get; private set; }

	public bool isPopupOpened
	{
		get { return popupOpened; }
	}

	List<TeleportDestination> destinations
	{
		get { return TeleportManager.Instance.destinations; }
	}

	void Awake()
	{
		instance = this;
	}

	void Start()
	{
		goToScene(0);
	}

	void OnDestroy()
	{
		unloadObjects();
	}

	public void goToNextScene()
	{
		goToScene(currentSceneIndex + 1);
	}

	public void goToScene(int index)
	{
		if (destinations.Count == 0)
		{
			Debug.LogWarning("Tour3DManager.goToScene(): Zero destinations defined.");
			return;
		}
		// Wraps like TourManager.goToScene: with 3 destinations, -1 becomes 2 and 4 becomes 1.
		while (index < 0)
		{
			index += destinations.Count;
		}
		currentSceneIndex = index % destinations.Count;

		closePopups(false);
		player.position = destinations[currentSceneIndex].transform.position;
		for (int i = 0; i < destinations.Count; i++)
		{
			destinations[i].SetHotspotVisibility(i == currentSceneIndex, true);
		}
		_showHotspots = true;
		isSceneLoaded = true;

		googleAnalytics?.LogEvent("3D", "VaiAllaScena", destinations[currentSceneIndex].name, currentSceneIndex);
	}

	public void openPopup(UIHotspot3dObject hotspot)
	{
		if (VR3DInputManager.instance.currentInputMode == VR3DInputManager.inputMode.touchscreen)
		{
			popup2D.OpenPopup(hotspot);
		}
		else
		{
			popup3D.OpenPopup(hotspot);
		}
		popupOpened = true;
		googleAnalytics?.LogEvent("3D", "ApriDettaglio", hotspot.name, currentSceneIndex);
	}

	public void closePopups(bool immediate)
	{
		popup2D.ClosePopup(immediate);
		popup3D.ClosePopup(immediate);
		popupOpened = false;
		setHotspotVisibility(true, immediate);
	}

	bool _showHotspots;
	public bool showHotspots
	{
		get
		{
			return _showHotspots;
		}
		set
		{
			setHotspotVisibility(value, false);
		}
	}

	public void setHotspotVisibility(bool visible, bool immediate, bool alsocursor = true)
	{
		_showHotspots = visible;
		destinations[currentSceneIndex].SetHotspotVisibility(visible, immediate);

		if (cursor != null && alsocursor) {
			if (visible) {
				cursor.FadeIn(immediate);
			}
			else {
				cursor.FadeOut(immediate);
			}
		}
	}

	/// <summary>
	/// Unloads the asset bundles the scene loaded, with their objects, so a later visit can load
	/// them again.
	/// </summary>
	public void unloadObjects()
	{
		AssetBundle.UnloadAllAssetBundles(true);
	}
}
