/*
 * A popup that sets its text and shows its own object when opened, and hides that object when
 * closed.
 */
using UnityEngine;
using TMPro;

public class MenuErrorPopup : MonoBehaviour {
	public TextMeshProUGUI errorText;

	public void ShowMessage(string message)
	{
		this.gameObject.SetActive (true);
		this.errorText.text = message;
	}

	public void CloseMessage()
	{
		this.gameObject.SetActive (false);
	}
}
