/*
 * Shows a 3D model popup for a hotspot, with a title, optional text and a model instance placed in
 * a ModelViewer. Opening resumes at the page the hotspot last showed, because the index setter
 * writes every change back to the hotspot's lastPopupIndex. Each applyDefinition places the pivot
 * and object from the page, swaps the model and sets toResize. LateUpdate then sizes the panel and
 * fonts.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UIPopupModel : UIPopupBase
{
	public TextMeshProUGUI titleText;
	public ModelViewer modelViewer;
	public TextMeshProUGUI popupText;
	public GameObject textBackground;
	private string modelName;
	public BoxCollider popupCollider;
	public int UILayerId;

	private RectTransform _titleTransform;

	private RectTransform titleTransform
	{
		get
		{
			if (_titleTransform == null && titleText != null)
				_titleTransform = titleText.GetComponent<RectTransform>();
			return _titleTransform;
		}
	}

	private RectTransform _textTransform;

	private RectTransform textTransform
	{
		get
		{
			if (_textTransform == null && popupText != null)
				_textTransform = popupText.GetComponent<RectTransform>();
			return _textTransform;
		}
	}

	private bool toResize;

	// <summary>
	// Some times this is definition opener, not UIPopupBase opener
	// </summary>
	public HotSpotDefinition myHotspot
	{ get => myOpener as HotSpotDefinition; set => myOpener = value; }

	PopupDefinition currentPopupDefinition => currentDefinition as PopupDefinition;

	/// <summary>
	/// Writing the clamped index back to the hotspot lets reopening the same hotspot return to the
	/// page that was left open.
	/// </summary>
	protected override int currentDefinitionIndex
	{
		get => _currentDefinitionIndex;
		set
		{
			if (myDefinition == null) return;
			_currentDefinitionIndex = Mathf.Clamp(value, 0, myDefinition.Count - 1);

			if (myHotspot != null)
				myHotspot.lastPopupIndex = _currentDefinitionIndex;
		}
	}

	public override void applyDefinitionList(System.Collections.Generic.List<object> definition, object opener)
	{
		myOpener = opener;
		myDefinition = definition;
		// The opener must be a HotSpotDefinition here, since its lastPopupIndex is read without a
		// null check.
		applyDefinition(myHotspot.lastPopupIndex);
	}

	protected override void applyDefinition(int index)
	{
		base.applyDefinition(index);

		// The hotspot's pivot rotation is added to the page's own, so each page is placed relative
		// to its hotspot.
		if (myHotspot != null)
			pivotTransform.localEulerAngles = myHotspot.pivotRotation + currentPopupDefinition.pivotRotation;
		else
			pivotTransform.localEulerAngles = currentPopupDefinition.pivotRotation;

		pivotTransform.localPosition = currentPopupDefinition.pivotPosition;
		objectTransform.localEulerAngles = currentPopupDefinition.objectRotation;
		objectTransform.localPosition = currentPopupDefinition.objectPosition;
		// scaleEnd follows the page's scale, so the opening fade grows the panel to this size.
		scaleEnd = objectTransform.localScale = new Vector3(currentPopupDefinition.objectScale, currentPopupDefinition.objectScale, currentPopupDefinition.objectScale);

		titleText.text = currentPopupDefinition.GetLocalizedTitle();
		popupText.text = currentPopupDefinition.GetLocalizedText();
		// The text background shows only when the page has text.
		textBackground.SetActive(!string.IsNullOrEmpty(popupText.text));

		modelName = currentPopupDefinition.modelName;

		modelViewer.DestroyCurrentModel();
		ResourcesLoader.instance.LoadModel(modelName);
		if (ResourcesLoader.instance.isModelLoaded(modelName))
		{
			GameObject model = ResourcesLoader.instance.getLoadedModel(modelName);
			GameObject go = Instantiate(model, modelViewer.transform, false);
			modelViewer.Model = go.transform;
			go.layer = UILayerId;
			// Only the root and its direct children get the UI layer; deeper descendants keep
			// their own layers.
			foreach (Transform t in go.transform)
			{
				t.gameObject.layer = UILayerId;
			}
		}
		toResize = true;
	}

	void ResizePopup()
	{
		var popupDef = currentPopupDefinition;

		float height = 0, width = 0;

		// The panel is square, so a size of 300 gives 3 on both sides. Font sizes are also divided
		// by 100.
		width = height = popupDef.size / 100;

		objectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);

		titleText.fontSize = popupDef.titleSize / 100;
		popupText.fontSize = popupDef.textSize / 100;

		objectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height);
	}

	private void Update()
	{
	}

	private void LateUpdate()
	{
		if (toResize)
		{
			ResizePopup();
		}
	}
}
