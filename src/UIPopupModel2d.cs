/*
 * A variant of the model popup that shows its model in the shared 2D model viewer taken from
 * VRInputManager and fades only alpha. Like UIPopupModel, it resumes at the hotspot's last page
 * and stores each page change back there. applyDefinition swaps the title, text and model, and
 * resets the viewer's rotation for each new model. The SetRotation and SetZoom methods pass a
 * direction on to the viewer, and a tap handler stays subscribed while the component is enabled.
 */
using System.Collections;
using Lean.Touch;
using UnityEngine;
using TMPro;

public class UIPopupModel2d : UIPopupBase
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


	// <summary>
	// Some times this is definition opener, not UIPopupBase opener
	// </summary>
	public HotSpotDefinition myHotspot
	{ get => myOpener as HotSpotDefinition; set => myOpener = value; }

	PopupDefinition currentPopupDefinition => currentDefinition as PopupDefinition;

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

	/// <summary>
	/// scale is forced to false, so the panel only fades and keeps its transform whatever the
	/// caller passes.
	/// </summary>
	public override IEnumerator fadeIn(bool reverse = false, bool scale = true, float fadeDuration = fadeDuration)
	{
		scale = false;
		fading = true;
		timeStart = Time.time;

		while (Time.time < timeStart + fadeDuration)
		{
			t = (Time.time - timeStart) / fadeDuration;
			if (reverse) t = 1 - t;

			wholePanel.alpha = Mathf.Lerp(alphaStart, alphaEnd, fadeCurve.Evaluate(t));

			if (scale)
				objectTransform.localScale = Vector3.Lerp(scaleStart, scaleEnd, fadeCurve.Evaluate(t));

			yield return 0;
		}

		t = reverse ? 0 : 1;
		wholePanel.alpha = Mathf.Lerp(alphaStart, alphaEnd, t);

		if (scale)
			objectTransform.localScale = Vector3.Lerp(scaleStart, scaleEnd, t);

		fading = false;
	}

	public override void applyDefinitionList(System.Collections.Generic.List<object> definition, object opener)
	{
		myOpener = opener;
		myDefinition = definition;
		applyDefinition(myHotspot.lastPopupIndex);
	}

	protected override void applyDefinition(int index)
	{
		base.applyDefinition(index);

		// Replaces any viewer set in the inspector with the shared one before the old model is
		// removed from it.
		modelViewer = VRInputManager.instance.modelViewer2d;
		modelViewer.DestroyCurrentModel();

		// The title and text are set only if their components are assigned.
		if (titleText) titleText.text = currentPopupDefinition.GetLocalizedTitle();
		if (popupText) popupText.text = currentPopupDefinition.GetLocalizedText();
		if (textBackground)
		{
			textBackground.SetActive(!string.IsNullOrEmpty(popupText.text));
		}

		modelName = currentPopupDefinition.modelName;

		ResourcesLoader.instance.LoadModel(modelName);

		if (ResourcesLoader.instance.isModelLoaded(modelName))
		{
			GameObject model = ResourcesLoader.instance.getLoadedModel(modelName);
			GameObject go = Instantiate(model, modelViewer.transform, false);
			modelViewer.Model = go.transform;
			// Each new model starts from the viewer's reset rotation rather than the previous
			// model's rotation.
			modelViewer.resetRotation();
			go.layer = UILayerId;
			// As in UIPopupModel, only the root and its direct children get the UI layer.
			foreach (Transform t in go.transform)
			{
				t.gameObject.layer = UILayerId;
			}
		}
	}

	/// <summary>
	/// The direction value is passed through unchanged; ModelViewer decides what it means.
	/// </summary>
	public void SetRotationX(int direction)
	{
		if (modelViewer)
		{
			modelViewer.Event_SetRotationDirection(direction);
		}
	}
	public void SetRotationY(int direction)
	{
		if (modelViewer)
		{
			modelViewer.Event_SetRotationYDirection(direction);
		}
	}
	public void SetZoom(int direction)
	{
		if (modelViewer)
		{
			modelViewer.Event_SetZoomDirection(direction);
		}
	}

	public void CloseButtonPressed()
	{
		TourManager.instance.closePopups();
	}

	/// <summary>
	/// Subscribing here and unsubscribing in OnDisable keeps the static tap event from holding this
	/// handler while the popup is disabled or destroyed.
	/// </summary>
	private void OnEnable()
	{
		LeanTouch.OnFingerTap += LeanTest;
	}

	void LeanTest(LeanFinger finger)
	{
		// Only writes one line to the console on each tap.
		System.Console.WriteLine("LeanTest");
	}

	private void OnDisable()
	{
		LeanTouch.OnFingerTap -= LeanTest;
	}
	
	void Update()
	{

	}
}
