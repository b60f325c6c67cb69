/*
 * Every Update, overwrites this object's world rotation with rotationSource's; rotationSource must
 * be assigned.
 */
using UnityEngine;

public class CopyRotation : MonoBehaviour
{
	public Transform rotationSource;

	private Transform myTransform;

	private void Awake()
	{
		myTransform = GetComponent<Transform>();
	}

	private void Update()
	{
		myTransform.rotation = rotationSource.rotation;
	}
}
