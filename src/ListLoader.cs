/*
 * Downloads a JSON list from a set URL and switches among loading, error and valid panels. On
 * success it clears the list container and creates one entry per element, passing each its element
 * through a SetupElement message. Subclasses can override which prefab an element uses and how
 * each entry is made.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Net.Http;

public class ListLoader : MonoBehaviour
{
	public string targetUrl;
	private List<JsonListElement> jsonElements;

	public GameObject loadingStateRoot;
	public GameObject errorStateRoot;
	public GameObject validStateRoot;
	public RectTransform listRootTransform;
	public GameObject listEntryPrefab;

	/// <summary>
	/// The name matches the message MenuPage sends when a page starts to appear, and each call
	/// fetches the list again.
	/// </summary>
	async public void OnAppearing()
	{
		this.SetLoadingState ();

		using (var client = new HttpClient()) {
			HttpResponseMessage response;
			try {
				response = await client.GetAsync(targetUrl);
			}
			catch (HttpRequestException) {
				// No answer at all, as when the host can't be reached, is an error too.
				this.SetErrorState ();
				return;
			}
			// Any non-success status shows the error panel. JsonUtility needs a top-level object,
			// so the body must have the form {"list": [...]}.
			if (response.IsSuccessStatusCode) {
				string jsonString = await response.Content.ReadAsStringAsync();
				JsonList jsonList = JsonUtility.FromJson<JsonList>(jsonString);
				this.jsonElements = jsonList.list;
				this.SetValidState ();
			}
			else {
				this.SetErrorState ();
			}
		}
	}

	private void SetLoadingState()
	{
		loadingStateRoot.SetActive(true);
		errorStateRoot.SetActive(false);
		validStateRoot.SetActive(false);
	}

	private void SetErrorState()
	{
		loadingStateRoot.SetActive(false);
		errorStateRoot.SetActive(true);
		validStateRoot.SetActive(false);
	}

	private void SetValidState()
	{
		loadingStateRoot.SetActive(false);
		errorStateRoot.SetActive(false);
		validStateRoot.SetActive(true);
		
		// Old entries are destroyed before new ones are made, so reloading does not duplicate
		// them.
		foreach (Transform child in listRootTransform)
		{
			Destroy(child.gameObject);
		}
		foreach (JsonListElement ele in this.jsonElements)
		{
			this.InstantiateEntry(ele);
		}
	}

	protected virtual void InstantiateEntry(JsonListElement element)
	{
		GameObject newEntry = Instantiate(this.GetEntryPrefab(element), Vector3.zero, Quaternion.identity, listRootTransform);
		// Forces the entry's local scale to one, whatever the parent's scale is.
		newEntry.transform.localScale = Vector3.one;
		// DontRequireReceiver lets a prefab without a SetupElement method be created without
		// error.
		newEntry.SendMessage("SetupElement", element, SendMessageOptions.DontRequireReceiver);
	}

	protected virtual GameObject GetEntryPrefab(JsonListElement element)
	{
		return listEntryPrefab;
	}
}
