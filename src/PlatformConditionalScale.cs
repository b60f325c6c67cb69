/*
 * On the chosen platform only, replaces this object's local scale when it wakes.
 */
using UnityEngine;

public class PlatformConditionalScale : MonoBehaviour {

    public RuntimePlatform targetPlatform;
    public Vector3 targetScale;

	void Awake () {
		if(Application.platform == targetPlatform){
			GetComponent<Transform>().localScale = targetScale;
		}
	}
}
