using UnityEngine;

public class PermissionsErrorPopup : MonoBehaviour
{
	public void ShowPopup()
	{
		this.gameObject.SetActive (true);
	}

	public void CloseMessage()
	{
		this.gameObject.SetActive (false);
	}

	public void OpenSettings()
	{
		#if UNITY_ANDROID && !UNITY_EDITOR
		AndroidRuntimePermissions.OpenSettings();
		#endif
		this.CloseMessage();
	}
}
