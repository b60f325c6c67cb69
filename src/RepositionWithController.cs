/*
 * A debug tool that moves a hotspot model every frame from controller input, can place its pivot
 * in front of the camera and can log the values as XML elements. Holding LButton changes the two
 * stick axes from yaw and pitch to roll and vertical movement, and holding RButton multiplies
 * every speed by 8. After each frame's changes it asks TourManager to save the hotspot transforms.
 * Fire3 prints the values.
 */
using UnityEngine;
using UnityEngine.UI;

/* DO NOT DELETE THIS SCRIPT! USED TO DEBUG MODELS POSITION, SCALE AND ROTATION*/

public class RepositionWithController : MonoBehaviour {

	public RectTransform pivotTransform;
	public RectTransform objectTransform;
	public GameObject editOverlayObj;
	private Color prevColor;

	private float rotSpeed = 4.0f;
	private float movSpeed = 10.0f;
	private float scalSpeed = 0.5f;
	private float speedMult = 1.0f;


	private string floatFormat = "f2";

	void Update() {
		if (Input.GetButton ("RButton")) 
			speedMult = 8.0f;
		else
			speedMult = 1.0f;

		bool isChangingPivotMode = Input.GetButton ("LButton");

		// These rotations are read before this frame's changes, so Fire3 logs them from the start
		// of the frame. The logged position and scale include this frame's changes.
		Vector3 newPivotEulerAngles = pivotTransform.localEulerAngles;
		Vector3 newPivotPosition = pivotTransform.position;
		Vector3 newObjectPosition= objectTransform.localPosition;
		Vector3 newObjectEulerAngles = objectTransform.localEulerAngles;
		Vector3 newObjectScale = objectTransform.localScale;

		if (isChangingPivotMode) {
			objectTransform.Rotate (Vector3.forward, Input.GetAxis ("Horizontal") * Time.deltaTime * rotSpeed * speedMult, Space.Self);

		} else {
			objectTransform.Rotate (Vector3.up, Input.GetAxis ("Horizontal") * Time.deltaTime * rotSpeed * speedMult, Space.Self);
		}

		if (isChangingPivotMode) {
			newObjectPosition.y += Input.GetAxis ("Vertical") * Time.deltaTime * movSpeed * speedMult;

		} else {
			objectTransform.Rotate (Vector3.right, Input.GetAxis ("Vertical") * Time.deltaTime * rotSpeed * speedMult, Space.Self);
		}



		// Only x follows the axis, and y and z copy it, so the scale stays uniform. For example, x
		// of 2 with an axis of 1, deltaTime of 0.02 and a multiplier of 1 becomes 2.01 on every
		// axis.
		newObjectScale.x += Input.GetAxis ("Vertical2") * Time.deltaTime * scalSpeed * speedMult;
		newObjectScale.y = newObjectScale.z = newObjectScale.x;



		// Fire2 places the pivot at the camera's height and yaws it to the camera heading plus the
		// scene rotation times 360. For example, a scene rotation of 0.25 adds 90 degrees. It then
		// pitches the pivot to match the camera.
		if (Input.GetButton ("Fire2")) {
			newPivotPosition.y = VRInputManager.UICamera.transform.position.y;
			pivotTransform.position = newPivotPosition;
			Vector3 cameraEulerAngles = VRInputManager.UICamera.transform.rotation.eulerAngles;
			pivotTransform.localEulerAngles = Vector3.zero;
			pivotTransform.Rotate (Vector3.up, cameraEulerAngles.y + TourManager.instance.currentScene.rotation * 360.0f, Space.World);
			pivotTransform.Rotate (Vector3.right, cameraEulerAngles.x, Space.Self);
		}

		objectTransform.localPosition = newObjectPosition;
		objectTransform.localScale = newObjectScale;

		TourManager.instance.saveHotspotTransforms();

		if (Input.GetButtonDown ("Fire3")) {
			string outputXML = string.Empty;
			outputXML += LogVector3 ("pivotRotation", newPivotEulerAngles);
			outputXML += LogVector3 ("pivotPosition", pivotTransform.localPosition);
			outputXML += LogVector3 ("objectRotation", newObjectEulerAngles);
			outputXML += LogVector3 ("objectPosition", newObjectPosition);
			outputXML += LogVector3 ("objectScale", newObjectScale);
			Debug.Log (outputXML);
		}


	}

	/// <summary>
	/// Uses two decimals, so (270, 0, 0) logs as objectRotation x="270.00" y="0.00" z="0.00".
	/// </summary>
	string LogVector3(string propertyName, Vector3 value){
		return string.Format ("<{0} x=\"{1}\" y=\"{2}\" z=\"{3}\" />\n", propertyName, value.x.ToString(floatFormat), value.y.ToString(floatFormat), value.z.ToString(floatFormat));
	}

	/// <summary>
	/// The overlay is shown only while this component is enabled.
	/// </summary>
	void OnEnable () {
		if (editOverlayObj) 
			editOverlayObj.SetActive (true);
	}

	void OnDisable () {
		if (editOverlayObj)
			editOverlayObj.SetActive (false);
	}
	        
}
