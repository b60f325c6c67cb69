/*
 * Shows a tour map page with a title, the map image and one pin per pin definition, and flags the
 * pin for the current scene. applyDefinitionList turns the popup to the UI camera's yaw and opens
 * on the map tagged for the current scene. applyDefinition rebuilds the pins and sets toResize;
 * LateUpdate then lays out the title, image, collider and pins from the definition's sizes. The
 * static shown flag stays true from opening until the popup is destroyed, and fadeIn also flies
 * the panel out of and back into the map hotspot.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UIPopupMap : UIPopupBase
{
	/// <summary>
	/// Set on opening and cleared in OnDestroy, so other code can tell whether a map popup exists.
	/// </summary>
	public static bool shown = false;

	public GameObject pinPrefab;
	public TextMeshProUGUI titleText;

	public RawImage popupImage;
	public BoxCollider imageCollider;
	string imageName;
	public RectTransform pointer;


	private List<UIPin> _pins;

	Texture loadedImage;

	private List<UIPin> pins
	{
		get
		{
			if (_pins == null)
			{
				_pins = new List<UIPin>();
			}
			return _pins;
		}
	}

	RectTransform _titleTransform;
	RectTransform titleTransform
	{
		get
		{
			if (_titleTransform == null && titleText != null)
				_titleTransform = titleText.GetComponent<RectTransform>();
			return _titleTransform;
		}
	}

	RectTransform _imageTransform;
	RectTransform imageTransform
	{
		get
		{
			if (_imageTransform == null && popupImage != null)
				_imageTransform = popupImage.GetComponent<RectTransform>();
			return _imageTransform;
		}
	}

	MapDefinition currentMapDefinition => currentDefinition as MapDefinition;


	protected override void applyDefinition(int index)
	{
		base.applyDefinition(index);
		// Old pins are destroyed before new ones are made, so switching maps never leaves pins
		// from the previous map.
		foreach (var pin in pins)
		{
			Destroy(pin.gameObject);
		}

		pins.Clear();

		titleText.text = currentMapDefinition.name;

		imageName = currentMapDefinition.fullImagePath;

		// The map's texture is kept when scenes change (never unloaded), so it is assigned here
		// once the tour has loaded it.
		ResourcesLoader.instance.LoadTexture(imageName, TourManager.instance.loadFrom, true);
		// If the texture is not loaded yet, the image keeps whatever texture it already had.
		if (ResourcesLoader.instance.isTextureLoaded(imageName))
		{
			loadedImage = ResourcesLoader.instance.getLoadedTexture(imageName);
			popupImage.texture = loadedImage;
		}

		foreach (var pinDef in currentMapDefinition.pins)
		{
			var pinObject = Instantiate(pinPrefab);
			pinObject.SetActive(true);

			var pin = pinObject.GetComponent<UIPin>();
			pin.myDefinition = pinDef;

			pin.myTransform.SetParent(imageTransform);
			pin.myTransform.localEulerAngles = Vector3.zero;
			pin.myTransform.localScale = Vector3.one;
			pin.myTransform.localPosition = Vector3.zero;

			// The pin is marked only when the scene's map tag matches this map and its pin tag
			// matches this pin.
			pin.current = TourManager.instance.currentScene.mapTag == currentMapDefinition.id && TourManager.instance.currentScene.pinTag == pinDef.id;
			pins.Add(pin);
		}
		// Detaching and reattaching makes the pointer the last child of the image, so it draws
		// above the pins just added.
		pointer.SetParent(null);
		pointer.SetParent(imageTransform);
		// This flag is never reset here, so ResizePopup runs on every LateUpdate from the first
		// page on.
		toResize = true;
	}

	public override void applyDefinitionList(List<object> definition, object opener)
	{
		shown = true;
		myOpener = opener;
		myDefinition = definition;
		// A pitch of 90 combined with the camera's yaw lays the pivot flat, turned toward the
		// direction the viewer faces.
		pivotTransform.eulerAngles = new Vector3(90, VRInputManager.UICamera.GetComponent<Transform>().eulerAngles.y, 0f);
		pivotTransform.localPosition = Vector3.zero;
		objectTransform.localPosition = new Vector3(0f, .75f, 0f);
		scaleEnd = objectTransform.localScale = Vector3.one;
		applyDefinition(currentSceneMap());
	}

	/// <summary>
	/// Returns the first map whose id equals the current scene's map tag, or 0 when none does.
	/// </summary>
	int currentSceneMap()
	{
		for (int i = 0; i < myDefinition.Count; i++)
		{
			if ((myDefinition[i] as MapDefinition).id == TourManager.instance.currentScene.mapTag)
			{
				return i;
			}
		}
		return 0;
	}

	/// <summary>
	/// Sizes in the definition are divided by 100. Example with margin .12: a width of 300 gives 3,
	/// so the image width is 2.76. With reference 200 by 100, the image height is 1.38. A title of
	/// height .3 puts the image at y −.54 (two margins plus the title). The panel height is then .3
	/// + 1.38 + .36 = 2.04, where the three margins include the bottom one.
	/// </summary>
	private void ResizePopup()
	{
		var def = currentMapDefinition;

		// we need to care whether previously block had text
		float marginCount = 1;

		float height = 0,
			titleHeight = 0,
			width = 0,
			imageWidth = 0;

		// Popup width
		width = def.width / 100;
		float imageHeight = 0;

		objectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);

		// Text width
		titleTransform.anchoredPosition = new Vector2(0, -margin);
		imageWidth = width - margin * 2;
		titleTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, imageWidth);
		titleText.fontSize = def.nameSize / 100;

		// An empty title takes no height and adds no margin, so the image moves up to sit just
		// below the top margin.
		if (!string.IsNullOrEmpty(titleText.text))
		{
			marginCount += 1;
			titleHeight = LayoutUtility.GetPreferredHeight(titleTransform);
		}

		titleTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, titleHeight);

		imageTransform.anchoredPosition = new Vector2(margin, -margin * marginCount - titleHeight);
		imageWidth = width - margin * 2;
		imageTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, imageWidth);

		marginCount += 1;
		imageHeight = imageWidth / (def.referenceX / def.referenceY);
		imageTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, imageHeight);

		height = titleHeight + imageHeight + margin * marginCount;

		objectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height);
		imageCollider.size = new Vector3(width, height, .001f);
		foreach (var pin in pins)
		{
			pin.myTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, currentMapDefinition.pinSize / 100);
			pin.myTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, currentMapDefinition.pinSize / 100);
			// Pin positions are fractions of the image size, with y measured downward from the top
			// edge.
			pin.myTransform.anchoredPosition = new Vector2(imageWidth * pin.myDefinition.position.x, -imageHeight * pin.myDefinition.position.y);
		}
	}

	bool pointerEnabled
	{
		get => _pointerEnabled;
		set
		{
			_pointerEnabled = value;
			pointer.gameObject.SetActive(_pointerEnabled);
		}
	}

	bool _pointerEnabled;

	void OnDestroy()
	{
		UIPopupMap.shown = false;
	}

	void LateUpdate()
	{
		if (toResize)
		{
			ResizePopup();
		}

		if (pointerEnabled)
		{
			pointer.position = PointerPosition.currentPointerPosition;
		}

	}

	void Awake()
	{
		pointerEnabled = false;
	}

	public void EnablePointer(bool state)
	{
		pointerEnabled = state;
	}

	bool toResize;

	/// <summary>
	/// Works like the base fade, but while scaling it also moves the panel from the hotspot's
	/// position to where the panel stood when the fade began. The panel therefore appears to grow
	/// out of the hotspot, and it shrinks back into it when reversed.
	/// </summary>
	public override IEnumerator fadeIn(bool reverse = false, bool scale = true, float fadeDuration = fadeDuration)
	{
		var targetPos = objectTransform.position;
		fading = true;
		timeStart = Time.time;

		while (Time.time < timeStart + fadeDuration)
		{
			t = (Time.time - timeStart) / fadeDuration;
			if (reverse) t = 1 - t;

			wholePanel.alpha = Mathf.Lerp(alphaStart, alphaEnd, fadeCurve.Evaluate(t));

			if (scale)
			{
				objectTransform.localScale = Vector3.Lerp(scaleStart, scaleEnd, fadeCurve.Evaluate(t));
				if (UIMapHotSpot.instance != null)
					objectTransform.position =
						Vector3.Lerp(UIMapHotSpot.instance.position, targetPos, fadeCurve.Evaluate(t));
			}


			yield return 0;
		}

		t = reverse ? 0 : 1;
		wholePanel.alpha = Mathf.Lerp(alphaStart, alphaEnd, t);

		if (scale)
		{
			objectTransform.localScale = Vector3.Lerp(scaleStart, scaleEnd, t);
			if (UIMapHotSpot.instance != null)
				objectTransform.position = Vector3.Lerp(UIMapHotSpot.instance.position, targetPos, t);
		}

		fading = false;
	}
}
