/*
 * Outside the editor, deactivates its GameObject on devices without a gyroscope or on an iPad.
 */
using UnityEngine;

public class DisableIfVRUnsupported : MonoBehaviour {

	// Use this for initialization
	void Start () {
		if(!Application.isEditor){
			if(!SystemInfo.supportsGyroscope || isTablet()){
				this.gameObject.SetActive(false);
			}
		}
	}

	bool isTablet(){
		return (Application.platform == RuntimePlatform.IPhonePlayer && SystemInfo.deviceModel.Contains("iPad"));
	}
		
}
