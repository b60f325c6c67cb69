/*
 * These are serializable shapes for a JSON list of entries. Each entry's title is the Italian text
 * when the current language is "it" and the English text for any other language.
 */
using System.Collections.Generic;

[System.Serializable]
public class JsonList {
	public List<JsonListElement> list;
}

[System.Serializable]
public class JsonListElement {
	public string title_it;
	public string title_en;
	public string path;

	public string title { get { return Localization.LocalizationManager.CurrentLanguage == "it" ? this.title_it : this.title_en; }}
}
