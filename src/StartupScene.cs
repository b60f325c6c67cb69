/*
 * Opens the first scene: it sets up the HTTP client, then loads the scene a pending deep link asks
 * for, or the main menu when no link is pending.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class StartupScene : MonoBehaviour {

	public StartupScene() {

	}

	// Use this for initialization
	public void Start() {
		HttpUtilities.SetupHttpClient();
		// Needs CrossLevelVariables.instance to exist already, or this line throws.
		if (!CrossLevelVariables.instance.LoadRequestedScene())
			SceneManager.LoadScene(CrossLevelVariables.instance.MainMenuScene);

	}

	/// <summary>
	/// Makes the same choice after waiting the given number of seconds.
	/// </summary>
	private IEnumerator DelayedStart(float delay) {
		yield return new WaitForSeconds(delay);

		if (!CrossLevelVariables.instance.LoadRequestedScene())
			SceneManager.LoadScene(CrossLevelVariables.instance.MainMenuScene);

	}


}
