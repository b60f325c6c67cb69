/*
 * Loads a tour from XML: a root "tour" element with a navigation mode attribute and a list of
 * scene and map entries, each naming its own file. Every entry is loaded from the same source type
 * as the tour and added only if it loads. The navigation setter pushes the mode to VRInputManager.
 * The loader writes only the backing field, so init must run afterwards to apply the mode. scenes
 * and maps are never created here and must exist before loading.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Xml;
using System;
using UnityEngine;

[System.Serializable]
public class TourDefinition 
{
    public string name;
    public List<SceneDefinition> scenes;
    public List<MapDefinition> maps;

    public enum NavigationMode
    {
        simple = 0, hotspots
    }

    /// <summary>
    /// Written directly by loadFromXML, so VRInputManager is not updated until init runs or the
    /// property is set.
    /// </summary>
    private NavigationMode _navigation = NavigationMode.simple;
    public NavigationMode navigation
    {
        get { return (this._navigation); }
        set 
        { 
            this._navigation = value;
            switch(value)
            {
                case NavigationMode.hotspots:
                    VRInputManager.instance.simplifiedMode = false;
                    break;
                case NavigationMode.simple:
                    VRInputManager.instance.simplifiedMode = true;
                    break;
            }
        }
    }

    /// <summary>
    /// Applies the navigation mode read from the tour file.
    /// </summary>
    public void init()
    {
        // Assigning the field back through the property runs the setter's switch.
        navigation = _navigation;
    }

    /// <summary>
    /// Scenes and then maps are loaded one at a time, each awaited in file order. Any exception,
    /// including network errors from the web loaders, is logged and returns false. Items already
    /// added stay in the lists.
    /// </summary>
    public async Task<bool> loadFromXML(TourManager manager, string xml, string resourcesBaseFolder, bool preloadImages, TourManager.SourceType fromSource)
    {
        // reset status
        bool loaded = false;

        try
        {
            XmlDocument xmlDocument = new XmlDocument();
            xmlDocument.LoadXml(xml);

            XmlNode tourNode = xmlDocument.SelectSingleNode("tour");
            if (tourNode == null)
                return (false);   // not a valid tour file
            // The integer is cast to the enum as read.
            _navigation = (NavigationMode)XMLUtils.ReadIntAttribute(tourNode, XMLUtils.attributeName_navigationMode, (int)NavigationMode.simple);

            foreach (XmlNode node in tourNode.SelectNodes("scene"))
            {
                // A scene without an id takes the current count of loaded scenes. For example, the
                // third entry gets 2 if both earlier ones loaded. Ids are not checked for
                // duplicates.
                int id = XMLUtils.ReadIntAttribute(node, "id", -1);
                if (id == -1)
                {
                    id = this.scenes.Count;
                }
                string sourceFile = XMLUtils.ReadStringAttribute(node, "file", string.Empty);
                string name = XMLUtils.ReadStringAttribute(node, "name", string.Empty);

                SceneDefinition scene = new SceneDefinition(id, name);
                bool sceneLoaded = false;
                // A source type not listed here leaves sceneLoaded false, so the scene is skipped.
                switch (fromSource)
                {
                    case TourManager.SourceType.resources:
                        sceneLoaded = scene.loadFromResources(resourcesBaseFolder, sourceFile, preloadImages);
                        break;
                    case TourManager.SourceType.file:
                        sceneLoaded = scene.loadFromFile(resourcesBaseFolder, sourceFile, preloadImages);
                        break;
                    case TourManager.SourceType.web:
                        sceneLoaded = await scene.loadFromWebAsync(resourcesBaseFolder, sourceFile, preloadImages);
                        break;
                }
                // Failed scenes are dropped silently, so list positions can differ from both the
                // order of entries and the ids.
                if (sceneLoaded)
                {
                    this.scenes.Add(scene);
                }
            }

            foreach (XmlNode node in tourNode.SelectNodes("map"))
            {
                string mapFilename = XMLUtils.ReadStringAttribute(node, "file", string.Empty);

                // the map reads its id, name and pins from its own file
                MapDefinition map = new MapDefinition();
                bool mapLoaded = false;
                switch (fromSource)
                {
                    case TourManager.SourceType.resources:
                        mapLoaded = map.loadFromResources(resourcesBaseFolder, mapFilename, preloadImages);
                        break;
                    case TourManager.SourceType.file:
                        mapLoaded = map.loadFromFile(resourcesBaseFolder, mapFilename, preloadImages);
                        break;
                    case TourManager.SourceType.web:
                        mapLoaded = await map.loadFromWeb(resourcesBaseFolder, mapFilename, preloadImages);
                        break;
                }
                if (mapLoaded)
                {
                    this.maps.Add(map);
                }
            }
            // True even when some or all scenes and maps failed to load; only a missing root or an
            // exception gives false.
            loaded = true;
        }
        catch (Exception e)
        {
            Debug.LogError(string.Format("loadFromXML(): {0}", e.Message));
        }
        return (loaded);
    }

    /// <summary>
    /// Looks a scene up by its list position, not by id. Returns null when scenes is null or the
    /// index is past the end.
    /// </summary>
    internal SceneDefinition getSceneAtIndex(int index)
    {
        if ((scenes != null) && (scenes.Count > index))
            return (scenes[index]);

        return (null);
    }
}
