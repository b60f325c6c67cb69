/*
 * Copies one Euler angle of the UI camera onto one axis of this object, scaled by an optional sign
 * flip and offset by delta. When tolleranceRange is positive, it instead keeps the object's own
 * adjusted angle within a wrapped window around the camera's angle. baseRotation supplies the
 * other two axes, which are never rewritten.
 */
using UnityEngine;

public class CopyCameraRotationAxis : MonoBehaviour {

	Transform toCopy;
	Transform myTransform;
	public Vector3 baseRotation;
	public Axis sourceAxis;
	public Axis targetAxis;
	public float delta;
	public bool invert;
	float sign;
	public enum Axis{X,Y,Z};

	Vector3 newRotation;
	float value;

	public float tolleranceRange;

	void Awake () {
		myTransform = GetComponent<Transform>();
        newRotation = baseRotation;
        // Read once here, so later changes to invert have no effect.
        sign = invert?-1:1;
		
		
	}
	
    void Start () {
		toCopy = VRInputManager.UICamera.GetComponent<Transform>();
	}

	/// <summary>
	/// Re-reads the UI camera's transform for when the camera is replaced.
	/// </summary>
	public void Reassign(){
		toCopy = VRInputManager.UICamera.GetComponent<Transform>();
	}

	float rangeMin{
		get{
			float min = value - tolleranceRange;
			return processRange(min);
		}
	}
	float rangeMax{
		get{
			float max = value + tolleranceRange;
			return processRange(max);
		}
	}
	
	// Update is called once per frame
	void Update () {
		switch(sourceAxis){
			case Axis.X:
				value = toCopy.eulerAngles.x;
				break;
			case Axis.Y:
				value = toCopy.eulerAngles.y;
				break;
			case Axis.Z:
				value = toCopy.eulerAngles.z;
				break;
		}
        
        if(tolleranceRange<=0){

			switch(targetAxis){
				case Axis.X:
					// Direct copy, e.g. camera angle 30, inverted, delta 90 gives 60.
					newRotation.x = value * sign + delta;
					break;
				case Axis.Y:
					newRotation.y = value * sign + delta;
					break;
				case Axis.Z:
					newRotation.z = value * sign + delta;
					break;
			}
		}else{
			switch(targetAxis){
				case Axis.X:
					newRotation.x = processValue(myTransform.eulerAngles.x);
					break;
				case Axis.Y:
					newRotation.y = processValue(myTransform.eulerAngles.y);
					break;
				case Axis.Z:
					newRotation.z = processValue(myTransform.eulerAngles.z);
					break;
			}
		}
		myTransform.eulerAngles = newRotation;
	}

	float min;
	float max;
	/// <summary>
	/// Both window edges come from processRange and land in 0..360, so a window crossing 0 is
	/// unwrapped first, e.g. value 350 with tolerance 20 gives 330..10, and max becomes 370. rot is
	/// shifted by a whole turn when it lies more than 180 outside the window, e.g. 5 becomes 365,
	/// and is then clamped.
	/// </summary>
	float processValue(float rot){
		rot = rot * sign + delta;
		min = rangeMin;
		max = rangeMax;

		if(value > max){
			max += 360;
		}
		else if(value < min){
			min -= 360;
		}

		if(rot>(max +180)){
			rot -= 360;
		}else if(rot<(min -180)){
			rot += 360;
		}
		
		return Mathf.Clamp(rot,min,max);
	}

	float processRange(float rot){
		while(rot<0)
			rot+=360;
		return rot%360;
	}
}
