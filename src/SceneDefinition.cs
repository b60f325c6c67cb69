/*
 * Describes one scene of a tour: its panorama image or stereo image pair, a list of hotspots and
 * popups grouped by id. Each of the three loaders records the base folder or URL and hands the XML
 * text to loadFromXML. loadFromXML prefixes every relative src with that base. SaveToFile writes
 * the same element layout into the Exports folder and cuts the base back off with GetLocalPath, so
 * a scene must have been loaded before it is saved. loadPopupResources asks ResourcesLoader for
 * popup textures and models after loading.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Xml;
using System.IO;
using System.Net.Http;
using System;
using UnityEngine;


/// <summary>
/// Plain data holder filled by the loaders or by the add and remove methods. The popups dictionary
/// keeps every popup read, even when several share one id.
/// </summary>
[System.Serializable]
public class SceneDefinition 
{
    public int id;
    public string name;

    public string mapTag;   // tag that the object with map MUST have to allow the pin placement on it
    public string pinTag;   // tag that the pin MUST have to be identified as a pin

    /// <summary>
    /// Read from the xtilt, ytilt and ztilt attributes of the scene element, each 0 when absent.
    /// </summary>
    public Vector3 sceneTilt = Vector3.zero;

    /// <summary>
    /// Set from the rot attribute of each image element, with the current value as the default.
    /// With a left and a right image, a rot on either one wins if it comes last. SaveToFile writes
    /// it on the left image only.
    /// </summary>
    public float rotation;
    public List<HotSpotDefinition> hotspots;
    /// <summary>
    /// Key is the popup id; the list holds every popup read with that id, in file order.
    /// </summary>
    public Dictionary<int, List<PopupDefinition>> popups;


    /// <summary>
    /// Handed to LocalizedString.SaveToXml for popup text and titles when saving.
    /// </summary>
    private List<string> forcedLanguages = new List<string>(new string[] { "it", "en" });
    

    // the base folder where the images, sound, etc. are
    private string resourcesBaseFolder = null;
    /// <summary>
    /// A relative path, so it is resolved against the process's current working directory.
    /// </summary>
    private const string exportsFolder = "Exports";

    /// <summary>
    /// Creates the collections empty so addHotspot and addPopup work at once. The image file
    /// properties stay null until setImageFileName runs.
    /// </summary>
    public SceneDefinition(int id, string name)
    {
        this.id = id;
        this.name = name;
        this.hotspots = new List<HotSpotDefinition>();
        this.popups = new Dictionary<int, List<PopupDefinition>>();
    }

    /// <summary>
    /// The three image properties are written only by setImageFileName.
    /// </summary>
    public string leftImageFile { get; private set; }
    public string rightImageFile { get; private set; }
    public bool stereoscopic { get; private set; }

    public string sourceFileName
    {
        get; protected set;
    }


    /// <summary>
    /// Returns false when no TextAsset exists under the computed name or when parsing fails. The
    /// asset is unloaded once its text has been parsed.
    /// </summary>
    public bool loadFromResources(string resourcesBaseFolder, string sourceFile, bool preloadImages)
    {
        this.sourceFileName = sourceFile; // used to reload it
        // Must be stored before parsing, because loadFromXML prefixes every src with it and
        // GetLocalPath later strips it.
        this.resourcesBaseFolder = resourcesBaseFolder;
        string completeFilename = ResourcesLoader.getResourceFileName(resourcesBaseFolder + sourceFile);
        bool loaded = false;

        var xmlAsset = Resources.Load<TextAsset>(completeFilename); // no extension to avoid Android issues
        if (xmlAsset != null)
        {
            loaded = this.loadFromXML(xmlAsset.text, preloadImages, TourManager.SourceType.resources);
            Resources.UnloadAsset(xmlAsset);
            xmlAsset = null;
        }

        return (loaded);
    }

    public bool loadFromFile(string baseFolder, string sourceFile, bool preloadImages)
    {
        this.sourceFileName = sourceFile; // used to reload it
        this.resourcesBaseFolder = baseFolder;
        // Plain concatenation, so baseFolder must end with a separator, e.g. "Tours/" +
        // "scene1.xml".
        string completeFilename = baseFolder + sourceFile;
        Debug.Log(string.Format("Loading scene from file {0}", completeFilename));
        bool loaded = false;

        // A missing file returns false with only the log line above.
        if (File.Exists(completeFilename))
        {
            using (StreamReader reader = new StreamReader(completeFilename))
            {
                string text = reader.ReadToEnd();
                loaded = this.loadFromXML(text, preloadImages, TourManager.SourceType.file);
            }
        }

        return (loaded);
    }

    /// <summary>
    /// A non-success status code yields false. Exceptions thrown by GetAsync are not caught here
    /// and reach the awaiting caller.
    /// </summary>
    public async Task<bool> loadFromWebAsync(string baseUrl, string sourceFile, bool preloadImages)
    {
        this.sourceFileName = sourceFile; // used to reload it
        this.resourcesBaseFolder = baseUrl;
        bool loaded = false;

        // The base URL and file name are joined with a single slash.
        string url = baseUrl + "/" + sourceFile;

        using (HttpClient client = new HttpClient())
        {
            var response = await client.GetAsync(url);

            if (response.IsSuccessStatusCode)
            {
                using (var content = response.Content)
                {
                    string xml = await content.ReadAsStringAsync();
                    loaded = this.loadFromXML(xml, preloadImages, TourManager.SourceType.web);
                }
            }
        }

        return (loaded);
    }

    /// <summary>
    /// Parses a scene document whose root element is "scene" and fills this instance. Nothing is
    /// cleared first, so loading into the same instance twice appends hotspots and popups again.
    /// Any exception is logged and makes the method return false. Hotspots and popups added before
    /// the exception stay in place.
    /// </summary>
    private bool loadFromXML(string xml, bool preloadImages, TourManager.SourceType fromSource)
    {
        // reset status
        bool loaded = false;
        try
        {
            XmlDocument xmlDocument = new XmlDocument();
            xmlDocument.LoadXml(xml);

            XmlNode sceneNode = xmlDocument.SelectSingleNode("scene");
            // Returns before any field is touched when the root is not a scene element.
            if (sceneNode == null)
                return (false);   // not a valid scene file

            this.mapTag = XMLUtils.ReadStringAttribute(sceneNode, "map", string.Empty);
            this.pinTag = XMLUtils.ReadStringAttribute(sceneNode, "pin", string.Empty);
            this.sceneTilt = new Vector3(XMLUtils.ReadFloatAttribute(sceneNode, "xtilt", 0f), XMLUtils.ReadFloatAttribute(sceneNode, "ytilt", 0f), XMLUtils.ReadFloatAttribute(sceneNode, "ztilt", 0f));

            // An image without eye sets both sides as mono, and one with eye sets a single side
            // and marks the scene stereoscopic. Order matters: a mono image after an eye-tagged
            // one overwrites both files but leaves stereoscopic false.
            foreach (XmlNode node in sceneNode.SelectNodes("image"))
            {
                string eye = XMLUtils.ReadStringAttribute(node, "eye", string.Empty);
                string filename = XMLUtils.ReadStringAttribute(node, "src", string.Empty);
                this.rotation = XMLUtils.ReadFloatAttribute(node, "rot", this.rotation);

                this.setImageFileName(fromSource, resourcesBaseFolder + filename, eye, preloadImages);
            }

            foreach (XmlNode node in sceneNode.SelectNodes("hotspot"))
            {
                // Id defaults to 0 and type to examine. The type is stored as an integer and cast
                // to the enum as read.
                HotSpotDefinition hotspot = new HotSpotDefinition(XMLUtils.ReadIntAttribute(node, "id", 0),
                                                                  (HotSpotDefinition.HotSpotType)XMLUtils.ReadIntAttribute(node, "type", (int)HotSpotDefinition.HotSpotType.examine));

                // get rotation, position and scale from hotspot (stored in local coordinates, so all the hotspot will be moved around the object)
                hotspot.pivotRotation = XMLUtils.ReadVector3Element(node, "pivotRotation", Vector3.zero);
                hotspot.pivotPosition = XMLUtils.ReadVector3Element(node, "pivotPosition", Vector3.zero);
                hotspot.objectRotation = XMLUtils.ReadVector3Element(node, "objectRotation", Vector3.zero);
                hotspot.objectPosition = XMLUtils.ReadVector3Element(node, "objectPosition", Vector3.zero);
                hotspot.objectScale = XMLUtils.ReadVector3Element(node, "objectScale", new Vector3(1f, 1f, 1f));

                hotspot.target = XMLUtils.ReadIntAttribute(node, "target", 0);

                // Without a src attribute this is the base folder alone, e.g. "Tours/". On save,
                // GetLocalPath turns that into "", and the src attribute is left out.
                hotspot.sourceFilename = resourcesBaseFolder + XMLUtils.ReadStringAttribute(node, "src", string.Empty);
                hotspot.fromSource = fromSource;

                this.addHotspot(hotspot);
            }

            foreach (XmlNode node in sceneNode.SelectNodes("popup"))
            {
                PopupDefinition popup = new PopupDefinition(XMLUtils.ReadIntAttribute(node, "id", 0),
                                                            (PopupDefinition.PopupType)XMLUtils.ReadIntAttribute(node, "type", (int)PopupDefinition.PopupType.closeUp));
                popup.size = XMLUtils.ReadFloatAttribute(node, "size", 200f);        // size is in mm
                popup.objectScale = XMLUtils.ReadFloatAttribute(node, "scale", 1f);   // scale is multiplied by the size

                popup.pivotRotation = XMLUtils.ReadVector3Element(node, "pivotRotation", Vector3.zero);
                popup.pivotPosition = XMLUtils.ReadVector3Element(node, "pivotPosition", Vector3.zero);
                // Unlike hotspots, a popup with no objectRotation element defaults to 270 degrees
                // about X.
                popup.objectRotation = XMLUtils.ReadVector3Element(node, "objectRotation", new Vector3(270f, 0f, 0f));
                popup.objectPosition = XMLUtils.ReadVector3Element(node, "objectPosition", Vector3.zero);

                // Only the exact lowercase value "horizontal" gives Horizontal; anything else,
                // including "Horizontal", becomes Vertical.
                popup.orientation = (XMLUtils.ReadStringAttribute(node, "orientation", "vertical") == "horizontal") ? PopupDefinition.OrientationType.Horizontal : PopupDefinition.OrientationType.Vertical;
                XmlNode imageNode = node.SelectSingleNode("image");
                if (imageNode != null)
                {
                    popup.imageName = resourcesBaseFolder + XMLUtils.ReadStringAttribute(imageNode, "src", string.Empty);
                    // -1 marks an unknown size; SaveToFile then writes the loaded texture's size
                    // in its place.
                    popup.imageWidth = XMLUtils.ReadFloatAttribute(imageNode, "width", -1);
                    popup.imageHeight = XMLUtils.ReadFloatAttribute(imageNode, "height", -1);
                }
                XmlNode modelNode = node.SelectSingleNode("model");
                if (modelNode != null)
                {
                    popup.modelName = resourcesBaseFolder + XMLUtils.ReadStringAttribute(modelNode, "src", string.Empty);
                }
                XmlNode textNode = node.SelectSingleNode("text");
                if (textNode != null)
                {
                    // Text size defaults to 8 and title size to 14 when the node has no size
                    // attribute.
                    popup.text = new LocalizedString(textNode);
                    popup.textSize = XMLUtils.ReadFloatAttribute(textNode, "size", 8f);
                }
                XmlNode titleNode = node.SelectSingleNode("title");
                if (titleNode != null)
                {
                    popup.title = new LocalizedString(titleNode);
                    popup.titleSize = XMLUtils.ReadFloatAttribute(titleNode, "size", 14f);

                }

                popup.fromSource = fromSource;

                // Popups with the same id are collected in one list.
                this.addPopup(popup);
            }

            // Set only after all three sections parse without an exception.
            loaded = true;
        }
        catch (Exception e)
        {
           Debug.LogError(string.Format("loadFromXML(): {0}", e.Message));
        }


        return (loaded);
    }

    /// <summary>
    /// Turns double-bracket markup into angle brackets and trims, e.g. "  [[b]]Hi[[/b]] " becomes
    /// "&lt;b&gt;Hi&lt;/b&gt;".
    /// </summary>
    public static string processText(string text)
    {
        return text.Replace("[[", "<").Replace("]]", ">").Trim();
    }
    
    /// <summary>
    /// Writes this scene as XML to Exports/filename, in the element layout loadFromXML reads back.
    /// It returns true whenever it returns: directory or write failures throw instead of returning
    /// false.
    /// </summary>
    public bool SaveToFile(string filename)
    {
        if (!Directory.Exists(exportsFolder))
        {
            Directory.CreateDirectory(exportsFolder);
        }

        bool saved = false;

        XmlDocument xmlDoc = new XmlDocument();  // create new XML file

        XmlNode sceneNode = xmlDoc.CreateElement("scene");
        XMLUtils.appendAttribute(xmlDoc, sceneNode, "map", this.mapTag);
        XMLUtils.appendAttribute(xmlDoc, sceneNode, "pin", this.pinTag);
        XMLUtils.appendAttribute(xmlDoc, sceneNode, "xtilt", this.sceneTilt.x);
        XMLUtils.appendAttribute(xmlDoc, sceneNode, "ytilt", this.sceneTilt.y);
        XMLUtils.appendAttribute(xmlDoc, sceneNode, "ztilt", this.sceneTilt.z);

        XmlNode imageNode = xmlDoc.CreateElement("image"); // create new XML node
        // resourcesBaseFolder is set only by the loaders, and the image path must begin with it
        // for the strip to be correct.
        XMLUtils.appendAttribute(xmlDoc, imageNode, "src", GetLocalPath(this.leftImageFile));
        XMLUtils.appendAttribute(xmlDoc, imageNode, "rot", this.rotation);
        sceneNode.AppendChild(imageNode);

        // A mono scene saves one image with no eye attribute, which loads back as mono. A stereo
        // scene tags the first image "L" and adds a second one tagged "R".
        if (this.stereoscopic)
        {
            XMLUtils.appendAttribute(xmlDoc, imageNode, "eye", "L");

            XmlNode rightImageNode = xmlDoc.CreateElement("image"); // create new XML node
            XMLUtils.appendAttribute(xmlDoc, rightImageNode, "src", GetLocalPath(this.rightImageFile));
            XMLUtils.appendAttribute(xmlDoc, rightImageNode, "eye", "R");
            sceneNode.AppendChild(rightImageNode);
        }

        // save hotspots
        foreach (HotSpotDefinition hotspot in hotspots)
        {
            XmlNode hotspotNode = xmlDoc.CreateElement("hotspot"); // create new XML node
            XMLUtils.appendAttribute(xmlDoc, hotspotNode, "id", hotspot.id);
            XMLUtils.appendAttribute(xmlDoc, hotspotNode, "type", (int)hotspot.type);

            XMLUtils.appendAttribute(xmlDoc, hotspotNode, "target", hotspot.target);

            // Only a non-empty remainder after the base folder is written, so a hotspot loaded
            // without src is saved without one too.
            if (!string.IsNullOrEmpty(hotspot.sourceFilename))
            {
                string localPath = GetLocalPath(hotspot.sourceFilename);
                if (!string.IsNullOrEmpty(localPath))   // we store only relative paths
                    XMLUtils.appendAttribute(xmlDoc, hotspotNode, "src", localPath);
            }

            XMLUtils.appendVector3Element(xmlDoc, hotspotNode, "pivotRotation", hotspot.pivotRotation);
            XMLUtils.appendVector3Element(xmlDoc, hotspotNode, "pivotPosition", hotspot.pivotPosition);
            XMLUtils.appendVector3Element(xmlDoc, hotspotNode, "objectRotation", hotspot.objectRotation);
            XMLUtils.appendVector3Element(xmlDoc, hotspotNode, "objectPosition", hotspot.objectPosition);
            XMLUtils.appendVector3Element(xmlDoc, hotspotNode, "objectScale", hotspot.objectScale);

            sceneNode.AppendChild(hotspotNode);
        }

        // save popups
        foreach (KeyValuePair<int, List<PopupDefinition>> entry in this.popups)
        {
            foreach (PopupDefinition popup in entry.Value)
            {
                XmlNode popupNode = xmlDoc.CreateElement("popup"); // create new XML node
                XMLUtils.appendAttribute(xmlDoc, popupNode, "id", popup.id);
                XMLUtils.appendAttribute(xmlDoc, popupNode, "type", (int)popup.type);
                XMLUtils.appendAttribute(xmlDoc, popupNode, "size", popup.size);
                XMLUtils.appendAttribute(xmlDoc, popupNode, "scale", popup.objectScale);
                XMLUtils.appendAttribute(xmlDoc, popupNode, "orientation", (popup.orientation == PopupDefinition.OrientationType.Horizontal) ? "horizontal" : "vertical");

                if (!string.IsNullOrEmpty(popup.imageName))
                {
                    XmlNode imageChildNode = xmlDoc.CreateElement("image"); // create new XML node
                    XMLUtils.appendAttribute(xmlDoc, imageChildNode, "src", GetLocalPath(popup.imageName));

                    // A width or height of zero or less counts as unknown, e.g. the -1 set when
                    // the file had none.
                    if (popup.imageWidth <= 0 || popup.imageHeight <= 0)
                    {
                        // Only a texture already held by ResourcesLoader supplies the size.
                        // Otherwise width and height are omitted and load back as -1.
                        Texture texture = ResourcesLoader.instance.getLoadedTexture(popup.imageName);
                        if (texture != null)
                        {
                            XMLUtils.appendAttribute(xmlDoc, imageChildNode, "width", texture.width);
                            XMLUtils.appendAttribute(xmlDoc, imageChildNode, "height", texture.height);
                        }
                    }
                    else
                    {
                        XMLUtils.appendAttribute(xmlDoc, imageChildNode, "width", popup.imageWidth);
                        XMLUtils.appendAttribute(xmlDoc, imageChildNode, "height", popup.imageHeight);
                    }
                    popupNode.AppendChild(imageChildNode);
                }

                if (!string.IsNullOrEmpty(popup.modelName))
                {
                    XmlNode modelChildNode = xmlDoc.CreateElement("model"); // create new XML node
                    XMLUtils.appendAttribute(xmlDoc, modelChildNode, "src", GetLocalPath(popup.modelName));
                    popupNode.AppendChild(modelChildNode);
                }

                // Text and title are written only when set, each with its size attribute, matching
                // what loadFromXML reads.
                if (popup.text != null)
                {
                    XmlNode textChildNode = xmlDoc.CreateElement("text"); // create new XML node
                    popup.text.SaveToXml(xmlDoc, textChildNode, forcedLanguages);
                    XMLUtils.appendAttribute(xmlDoc, textChildNode, "size", popup.textSize);
                    popupNode.AppendChild(textChildNode);
                }

                if (popup.title != null)
                {
                    XmlNode titleChildNode = xmlDoc.CreateElement("title"); // create new XML node
                    popup.title.SaveToXml(xmlDoc, titleChildNode, forcedLanguages);
                    XMLUtils.appendAttribute(xmlDoc, titleChildNode, "size", popup.titleSize);
                    popupNode.AppendChild(titleChildNode);
                }

                XMLUtils.appendVector3Element(xmlDoc, popupNode, "pivotRotation", popup.pivotRotation);
                XMLUtils.appendVector3Element(xmlDoc, popupNode, "pivotPosition", popup.pivotPosition);
                XMLUtils.appendVector3Element(xmlDoc, popupNode, "objectRotation", popup.objectRotation);
                XMLUtils.appendVector3Element(xmlDoc, popupNode, "objectPosition", popup.objectPosition);

                sceneNode.AppendChild(popupNode);
            }
        }

        xmlDoc.AppendChild(sceneNode);

        // The target is relative, e.g. "scene1.xml" becomes "Exports/scene1.xml" under the working
        // directory.
        filename = exportsFolder + "/" + filename;

        xmlDoc.Save(filename);
        saved = true;
        Debug.Log(string.Format("File {0} saved.", Path.GetFullPath(filename)));

        return (saved);
    }

    /// <summary>
    /// Removes as many leading characters as the base folder has. With base "Tours/" and
    /// "Tours/a.jpg" the result is "a.jpg". It expects the file name to start with the base folder.
    /// </summary>
    private string GetLocalPath(string filename)
    {
        return (filename.Substring(this.resourcesBaseFolder.Length));
    }

    /// <summary>
    /// Falls back from the scene name to the left image path, and then to an empty string.
    /// </summary>
    public override string ToString()
    {
        if (!string.IsNullOrEmpty(this.name)) return (this.name);
        if (!string.IsNullOrEmpty(this.leftImageFile)) return (this.leftImageFile);

        return (string.Empty);
    }

    /// <summary>
    /// An empty or null eye sets both files and clears stereoscopic. An eye starting with R in any
    /// case, e.g. "r" or "Right", sets the right file, and any other value sets the left file.
    /// Either case marks the scene stereoscopic. With preload set, the chosen file is handed to
    /// ResourcesLoader at once.
    /// </summary>
    public void setImageFileName(TourManager.SourceType fromSource, string filename, string eye = null, bool preload = false)
    {
        if (string.IsNullOrEmpty(eye))
        {
            // This is a monocular image
            this.leftImageFile = filename;
            this.rightImageFile = filename;
            this.stereoscopic = false;
            if (preload)
                ResourcesLoader.instance.LoadTexture(filename, fromSource);
        }
        else
        {
            // this is a stereoscopic image
            if (eye.ToUpper().StartsWith("R"))
            {
                this.rightImageFile = filename;
                if (preload)
                    ResourcesLoader.instance.LoadTexture(filename, fromSource);
            }
            else
            {
                this.leftImageFile = filename;    // default to left (Mono image goes to left)
                if (preload)
                    ResourcesLoader.instance.LoadTexture(filename, fromSource);
            }

            this.stereoscopic = true;
        }
    }

    /// <summary>
    /// Requests the texture and model of every popup that names one. Textures use TourManager's
    /// current loadFrom, not the fromSource stored on each popup.
    /// </summary>
    public void loadPopupResources()
    {
        foreach (KeyValuePair<int, List<PopupDefinition>> entry in this.popups)
        {
            foreach (PopupDefinition popup in entry.Value)
            {
                if (!string.IsNullOrEmpty(popup.imageName))
                    ResourcesLoader.instance.LoadTexture(popup.imageName, TourManager.instance.loadFrom);

                if (!string.IsNullOrEmpty(popup.modelName))
                    ResourcesLoader.instance.LoadModel(popup.modelName);
            }
        }
    }

    internal void addHotspot(HotSpotDefinition newHotspot)
    {
        hotspots.Add(newHotspot);
    }

    /// <summary>
    /// Removes the first matching entry; a hotspot not in the list leaves the list unchanged.
    /// </summary>
    internal void removeHotspot(HotSpotDefinition hotspot)
    {
        if (hotspots.Contains(hotspot))
        {
            hotspots.Remove(hotspot);
        }
    }

    /// <summary>
    /// Creates the id's list on first use, so a second popup with an existing id joins that list.
    /// </summary>
    internal void addPopup(PopupDefinition newPopup)
    {
        if (!popups.ContainsKey(newPopup.id))
        {
            popups.Add(newPopup.id, new List<PopupDefinition>());
        }
        popups[newPopup.id].Add(newPopup);
    }

    /// <summary>
    /// Returns the stored list itself, so changes made by the caller change this scene. It returns
    /// null for an unknown id.
    /// </summary>
    internal List<PopupDefinition> getPopupDefinition(int popupId)
    {
        if (!popups.ContainsKey(popupId))
            return (null);

        return (popups[popupId]);
    }

}
