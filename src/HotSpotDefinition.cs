/*
 * Holds the data for one hotspot in a tour scene: its id, type, target, source and the transforms
 * of its pivot and object.
 */
using UnityEngine;
using UnityEngine.UI;

public class HotSpotDefinition
{
	public enum HotSpotType {

		walk = 1,
		examine = 2,
		listen = 3,
		photo = 4,
		model = 5
	}

	public int id;
	public int target;
	public int lastPopupIndex;
	public HotSpotType type;
	public Vector3 pivotRotation;
	public Vector3 pivotPosition;
	public Vector3 objectPosition;
	public Vector3 objectRotation;
	public Vector3 objectScale;
	public string sourceFilename;
	public TourManager.SourceType fromSource;

	public HotSpotDefinition(int id, HotSpotType type)
	{
		this.id = id;
		this.type = type;
	}

	/// <summary>
	/// The defaults rotate the object 270 degrees about X, raise it 200 units and scale it by 2 on
	/// every axis.
	/// </summary>
	internal void setDefaultValues()
	{
		pivotRotation = Vector3.zero;
		pivotPosition = Vector3.zero;
		objectRotation = new Vector3 (270, 0, 0);
		objectPosition = new Vector3 (0, 200, 0);
		objectScale = new Vector3 (2, 2, 2);
	}
}
