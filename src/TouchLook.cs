using UnityEngine;

// Rotates the object while a finger is dragged on the touchscreen.
public class TouchLook : MonoBehaviour 
{
	public bool invertX = false;
	public bool invertY = false;
	public float sensitivityX = 5f;
	public float sensitivityY = 5f;

	void Start () 
	{
	}

	// Update is called once per frame
	void Update () 
	{
		// Only a single moving touch drives the view, and only in touchscreen mode with no popup
		// open, so popups keep their drags.
		if (VRInputManager.instance.currentInputMode == VRInputManager.inputMode.touchscreen &&
			Input.touches.Length > 0 && 
			!TourManager.instance.isPopupOpened () && 
			Input.touches[0].phase == TouchPhase.Moved) {

			Vector2 eventCenter = Input.touches[0].deltaPosition;

			float newAngleX = eventCenter.x * sensitivityX * Time.deltaTime; 
			// By default the angle is negated so the view moves against the finger, like dragging
			// the scene; invert flags keep the raw sign.
			newAngleX = invertX ? newAngleX :  newAngleX * -1;
			
			float newAngleY = eventCenter.y * sensitivityY * Time.deltaTime;
			newAngleY = invertY ? newAngleY :  newAngleY * -1;

			// Screen x drives yaw and screen y drives pitch, which is why the components are
			// swapped here.
			transform.localEulerAngles += new Vector3(newAngleY, newAngleX, 0);
		}
	}
}
