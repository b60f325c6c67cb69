using UnityEngine;

/// <summary>
/// Holds the model shown by a model popup, under this object, and turns or zooms it each frame
/// while a direction (-1, 0 or 1) is set by the popup's buttons.
/// </summary>
public class ModelViewer : MonoBehaviour
{
	public Transform Model;
	public float rotationSpeed = 90f;
	public float zoomSpeed = 0.5f;
	public float minScale = 0.5f;
	public float maxScale = 2f;

	int rotationDirection;
	int rotationYDirection;
	int zoomDirection;

	public void Event_SetRotationDirection(int direction)
	{
		rotationDirection = direction;
	}

	public void Event_SetRotationYDirection(int direction)
	{
		rotationYDirection = direction;
	}

	public void Event_SetZoomDirection(int direction)
	{
		zoomDirection = direction;
	}

	public void resetRotation()
	{
		if (Model != null)
			Model.localRotation = Quaternion.identity;
	}

	public void DestroyCurrentModel()
	{
		if (Model != null)
		{
			Destroy(Model.gameObject);
			Model = null;
		}
	}

	void Update()
	{
		if (Model == null)
			return;

		// Vertical buttons turn about the horizontal axis and the others about the vertical one.
		Model.Rotate(Vector3.up, rotationDirection * rotationSpeed * Time.deltaTime, Space.World);
		Model.Rotate(Vector3.right, rotationYDirection * rotationSpeed * Time.deltaTime, Space.World);

		if (zoomDirection != 0)
		{
			float scale = Mathf.Clamp(Model.localScale.x + zoomDirection * zoomSpeed * Time.deltaTime, minScale, maxScale);
			Model.localScale = new Vector3(scale, scale, scale);
		}
	}
}
