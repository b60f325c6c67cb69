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

            foreach (XmlNode node in tourNode.SelectNodes("scene"))
            {
                int id = XMLUtils.ReadIntAttribute(node, "id", -1);
                if (id == -1)
                {
                    id = this.scenes.Count;
                }
                string sourceFile = resourcesBaseFolder + XMLUtils.ReadStringAttribute(node, "file", string.Empty);
                string name = XMLUtils.ReadStringAttribute(node, "name", string.Empty);

                SceneDefinition scene = new SceneDefinition(id, name);
                if (scene.loadFromResources(resourcesBaseFolder, sourceFile, preloadImages))
                {
                    this.scenes.Add(scene);
                }
            }

            foreach (XmlNode node in tourNode.SelectNodes("map"))
            {
                string mapFilename = XMLUtils.ReadStringAttribute(node, "file", string.Empty);
                int mapId = XMLUtils.ReadIntAttribute(node, "id", 0);
                string pinFilename = XMLUtils.ReadStringAttribute(node, "pin", string.Empty);
                int pinId = XMLUtils.ReadIntAttribute(node, "pinId", 0);
                string title = XMLUtils.ReadStringAttribute(node, "title", string.Empty);

                MapDefinition map = new MapDefinition(mapId, title);

                // maps placement on scenes
                var xmlMapPoints = node.SelectNodes("p");
                foreach (XmlNode currentMapPoint in xmlMapPoints)
                {
                    int mId = XMLUtils.ReadIntAttribute(currentMapPoint, "id", -1); // using -1 as an unexpected id for a Map

                    Vector3 mapPosition = XMLUtils.ReadVector3Element(currentMapPoint, "pos", Vector3.zero);
                    Vector3 mapRotation = XMLUtils.ReadVector3Element(currentMapPoint, "rot", Vector3.zero);

                    map.addMapPoint(mId, mapPosition, mapRotation);
                }

                map.loadFromXML(manager, resourcesBaseFolder, mapFilename, pinFilename, fromSource, preloadImages);
                map.load();
                this.maps.Add(map);
            }
        }
        catch (Exception e)
        {
        }
        return (loaded);
    }

    internal SceneDefinition getSceneAtIndex(int index)
    {
        if ((scenes != null) && (scenes.Count > index))
            return (scenes[index]);

        return (null);
    }
}
