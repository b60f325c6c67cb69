/*
 * Holds a map read from XML, which can come from Resources, a local file or a URL. Each loader
 * records the source name and base folder, then passes the text to loadFromXML. That method reads
 * the root "map" attributes, requests the map texture through ResourcesLoader and builds one
 * PinDefinition for each "pin" element, with its position normalized to 0..1. loadFromXML returns
 * false when the root element is missing or parsing throws.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Xml;
using System.Threading.Tasks;
using System.Diagnostics;

public class MapDefinition  {

	public string id;
	public string name;
	public float width;
	public string image;
	public string fullImagePath;
	public float nameSize = 6f;
	public float pinSize = 4f;
	public float referenceX = 1f;
	public float referenceY = 1f;

	/// <summary>
	/// Pins are appended on each load and are never cleared, so loading twice into one instance
	/// keeps the earlier pins.
	/// </summary>
	public List<PinDefinition> pins;

	public string sourceFileName { get; protected set; }
	/// <summary>
	/// This prefix is joined directly to the image name to form fullImagePath.
	/// </summary>
	string resourcesBaseFolder;

	public MapDefinition() {
		pins = new List<PinDefinition>();
	}

	public bool loadFromResources(string resourcesBaseFolder, string sourceFile, 
	                              bool preloadImages) {
		this.sourceFileName = sourceFile;
		this.resourcesBaseFolder = resourcesBaseFolder;

		string fileName = ResourcesLoader.getResourceFileName (resourcesBaseFolder + sourceFile);

		bool ret = false;


		TextAsset text = Resources.Load<TextAsset> (fileName);
		if (text != null) {
			ret = loadFromXML (text.text, preloadImages, TourManager.SourceType.resources);
			// The text asset is unloaded right after parsing, because only its string was needed.
			Resources.UnloadAsset (text);
			text = null;
		}

		
		return ret;
	}

	public bool loadFromFile(string baseFolder, string sourceFile, bool preloadImages) {

		sourceFileName = sourceFile;
		resourcesBaseFolder = baseFolder;
		string sPath = baseFolder + sourceFile;


		UnityEngine.Debug.Log(string.Format("Loading scene from file {0}", sPath));

		bool ret = false;

		if (System.IO.File.Exists(sPath)) {
			using (System.IO.StreamReader sr = new System.IO.StreamReader(sPath)) {
				string XMLstring = sr.ReadToEnd();
				ret = loadFromXML(XMLstring, preloadImages, TourManager.SourceType.file);
			}

		}

		return ret;
	}


	/// <summary>
	/// A response without a success status leaves the result false.
	/// </summary>
	public async Task<bool> loadFromWeb(string baseUrl, string sourceFile, bool preloadImages) {

		sourceFileName = sourceFile;
		resourcesBaseFolder = baseUrl;
		string url = baseUrl + "/" + sourceFile;

		bool ret = false;

		using (System.Net.Http.HttpClient client = new System.Net.Http.HttpClient()) {
			var response = await client.GetAsync(url);
			if (response.IsSuccessStatusCode) {
				ret = loadFromXML(await response.Content.ReadAsStringAsync(), preloadImages, TourManager.SourceType.web);
			}
		}

		return ret;
	}
	private bool loadFromXML(string xml, bool preloadImages, TourManager.SourceType fromSource) {

		bool ret = false;

		try {
			XmlDocument doc = new XmlDocument();
			doc.XmlResolver = null;
			doc.LoadXml(xml);

			// process root node
			XmlNode pRootNode = doc.SelectSingleNode("map");
			// A document whose root is not "map" is rejected before any field is changed.
			if (pRootNode == null) return false;

			id = XMLUtils.ReadStringAttribute(pRootNode, "id");
			name = XMLUtils.ReadStringAttribute(pRootNode, "name");
			image  = XMLUtils.ReadStringAttribute(pRootNode, "src");

			// Missing attributes fall back to a width of 200, a pin size of 4 and references of 1.
			// nameSize is never read from XML.
			width = XMLUtils.ReadFloatAttribute(pRootNode, "width", 200f);
			pinSize = XMLUtils.ReadFloatAttribute(pRootNode, "pinsize", 4f);
			referenceX = XMLUtils.ReadFloatAttribute(pRootNode, "x", 1f);
			referenceY = XMLUtils.ReadFloatAttribute(pRootNode, "y", 1f);

			fullImagePath = resourcesBaseFolder + image;

			// The texture is requested as soon as the map is parsed, before its pins are read.
			ResourcesLoader.instance.LoadTexture(fullImagePath, fromSource, true);

			XmlNodeList pinsNodeList = pRootNode.SelectNodes("pin");
			foreach(XmlNode pinNode in pinsNodeList) {
				PinDefinition pin = new PinDefinition();
				pin.id = XMLUtils.ReadStringAttribute(pinNode, "id");
				pin.targetScene = XMLUtils.ReadIntAttribute(pinNode, "target");
				// Each coordinate is divided by its reference and clamped. For example, x=150 with
				// a reference of 300 gives 0.5, and x=450 clamps to 1. With the default reference
				// of 1, raw coordinates must already lie between 0 and 1.
				pin.position = new Vector2(UnityEngine.Mathf.Clamp01(XMLUtils.ReadFloatAttribute(pinNode, "x") / referenceX),
					UnityEngine.Mathf.Clamp01(XMLUtils.ReadFloatAttribute(pinNode, "y") / referenceY));

				pins.Add(pin);
			}

			ret = true;

		} catch(System.Exception excpt) {
			UnityEngine.Debug.LogError(string.Format("loadFromXML(): {0}", excpt.Message));
		}
		
		return ret;
	}
}
