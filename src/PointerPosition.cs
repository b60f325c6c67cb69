/*
 * Raycasts along this object's forward axis each Update and publishes hit point, distance and
 * object in static fields; a miss sets -1, zero and null.
 */
using UnityEngine;

public class PointerPosition : MonoBehaviour
{
	public static Vector3 currentPointerPosition;

	public static GameObject currentGameObject;

	public static float currentDistance;

	private Transform myTransform;

	private RaycastHit rayHit;

	public static bool hideCursor
	{
		get
		{
			if (currentGameObject)
			{
				return currentGameObject.CompareTag("HideCursor");
			}
			return false;
		}
	}

	private void Awake()
	{
		myTransform = GetComponent<Transform>();
	}

	private void Update()
	{
		if (Physics.Raycast(myTransform.position, myTransform.forward, out rayHit))
		{
			currentDistance = rayHit.distance;
			currentPointerPosition = rayHit.point;
			currentGameObject = rayHit.collider.gameObject;
		}
		else
		{
			// -1 marks a miss, since real hit distances are never negative.
			currentDistance = -1f;
			currentPointerPosition = Vector3.zero;
			currentGameObject = null;
		}
	}
}
