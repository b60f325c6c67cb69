/*
 * Holds a source camera and a layer mask set in the inspector.
 */
using UnityEngine;

public class UIRaycaster : MonoBehaviour {

	public Camera sourceCamera;
	public LayerMask raycastMask;

	void Update () {
    }
}
