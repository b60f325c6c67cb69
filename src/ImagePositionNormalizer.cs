/*
 * Logs each position divided component-wise by reference, formatted as x and y attribute text.
 */
using UnityEngine;

public class ImagePositionNormalizer : MonoBehaviour {

	public Vector2[] positions;
	public Vector2 reference;

	// Use this for initialization
	void Start () {
		foreach(Vector2 pos in positions){
			Debug.Log(string.Format("x=\"{0}\" y=\"{1}\"",pos.x/reference.x,pos.y/reference.y));
		}
	}
}
