/*
 * Each LateUpdate, places this object at the UI camera and either copies its rotation or rebuilds
 * it from camera yaw plus the scene's rotation, then camera pitch, dropping roll.
 */
using UnityEngine;

public class CopyCameraRotation : MonoBehaviour
{
	public bool directlyCopy;

	private Transform cameraTransform;

	private Transform myTransform;

	private Vector3 cameraEulerRotation;

	private Vector3 zero = Vector3.zero;

	private void Awake()
	{
		myTransform = GetComponent<Transform>();
	}

	private void Start()
	{
		Reassign();
	}

	public void Reassign()
	{
		cameraTransform = VRInputManager.UICamera.transform;
	}

	private void LateUpdate()
	{
		myTransform.position = cameraTransform.position;
		if (directlyCopy)
		{
			myTransform.eulerAngles = cameraTransform.eulerAngles;
		}
		else
		{
			cameraEulerRotation = VRInputManager.UICamera.transform.rotation.eulerAngles;
			myTransform.localEulerAngles = zero;
			// Scene rotation is scaled by 360, so a value of 0.25 adds 90 degrees of yaw.
			myTransform.Rotate(Vector3.up, cameraEulerRotation.y + TourManager.instance.currentScene.rotation * 360f, Space.World);
			myTransform.Rotate(Vector3.right, cameraEulerRotation.x, Space.Self);
		}
	}
}
