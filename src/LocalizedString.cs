/*
 * Holds one text in several languages, read from the "localization" children of an XML node. A
 * lookup falls back to the tour's default language and then to the node's own text. It can also
 * write the text back as XML.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Xml;

public class LocalizedString  {

	Dictionary<string, string> values;

	string defaultValue;

	public LocalizedString(XmlNode node) {

		values = new Dictionary<string, string>();

		foreach (XmlNode localizedValueNode in node.SelectNodes("localization")) {
			if ( localizedValueNode.Attributes["language"] != null) {
				string language = localizedValueNode.Attributes["language"].Value;
				values[language] = SceneDefinition.processText(localizedValueNode.InnerText);
			}
		}
			
		// The node's own text becomes the default only when no child carries a language attribute.
		// Otherwise defaultValue stays null.
		if (values.Count==0) {
			defaultValue = SceneDefinition.processText(node.InnerText);

		}
	
	}


	/// <summary>
	/// For example, a request for "fr" when only the default language is stored returns that
	/// language's text. If neither language is stored, the result is defaultValue.
	/// </summary>
	public string GetValue(string language) {
		if (!values.ContainsKey(language)) {
			language = TourManager.defaultLanguage;
		}
		
		if (values.ContainsKey(language)) {
			return values[language];
		} else {
			return defaultValue;
		}
	}

	public string GetValue() {

		return GetValue(TourManager.currentLanguage);
	}

	internal void SaveToXml(XmlDocument document, XmlNode pTxtNode, List<string> forcedLanguages = null) {

		if (forcedLanguages == null) {
			pTxtNode.InnerText = defaultValue;
			foreach(string language in values.Keys) {
				XmlNode pNode = document.CreateElement("localization");
				pNode.InnerText = values[language];
				XMLUtils.appendAttribute(document, pNode, "language", language);
				pTxtNode.AppendChild(pNode);
			}
		} else {

			// Each forced language gets its own value when one is stored. Otherwise it gets the
			// text in the current language.
			foreach(string language in forcedLanguages) {

				string currentValue = GetValue();

				if (values.ContainsKey(language))
					currentValue = values[language];

				XmlNode pNode = document.CreateElement("localization");
				pNode.InnerText = currentValue;
				XMLUtils.appendAttribute(document, pNode, "language", language);
				pTxtNode.AppendChild(pNode);
			
			}

		}

	}
}
