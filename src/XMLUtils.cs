/*
 * Shared names and helpers for reading and writing the tour XML. Constants give the element and
 * attribute names, the Read methods pull typed values from attributes with a fallback, and the
 * append methods write values back. Floats are read and written with the invariant culture; ints
 * use the current culture. A Vector3 is stored as a child element that carries x, y and z
 * attributes.
 */
using UnityEngine;
using System.Xml;
using System.Globalization;

public static class XMLUtils
{


    //XML templates
    public const string nodeName_root = "tour";
    public const string nodeName_scene = "scene";
    public const string nodeName_map = "map";
    public const string nodeName_pin = "pin";

    public const string nodeName_image = "image";
    public const string nodeName_model = "model";
    public const string nodeName_hotspot = "hotspot";
    public const string nodeName_popup = "popup";
    public const string nodename_text = "text";

    public const string nodename_localization = "localization";
    public const string nodename_title = "title";
    public const string nodename_pivotRotation = "pivotRotation";
    public const string nodename_pivotPosition = "pivotPosition";

    public const string nodename_objectRotation = "objectRotation";
    public const string nodename_objectPosition = "objectPosition";
    public const string nodename_objectScale = "objectScale";

    public const string attributeName_rotation = "rot";
    public const string attributeName_id = "id";
    public const string attributeName_type = "type";
    public const string attributeName_name = "name";

    public const string attributeName_eye = "eye";
    public const string attributeName_source = "src";
    public const string attributeName_x = "x";
    public const string attributeName_y = "y";
    public const string attributeName_z = "z";
    public const string attributeName_width = "width";
    public const string attributeName_height = "height";
    public const string attributeName_target = "target";

    public const string attributeName_navigationMode = "mode";
    public const string attributeName_size = "size";
    public const string attributeName_pinSize = "pinsize";
    public const string attributeName_scale = "scale";

    public const string attributeName_orientation = "orientation";

    public const string attributeName_map = "map";
    public const string attributeName_pin = "pin";

    public const string attributeName_language = "language";

    public const string attributeName_tilt_x = "xtilt";
    public const string attributeName_tilt_y = "ytilt";
    public const string attributeName_tilt_z = "ztilt";


    //methods for reading XML Nodes, Elements etc.
    public static string ReadStringAttribute(XmlNode node, string name, string defaultValue = "")
    {
        var tempValue = defaultValue;

        // A missing attribute yields defaultValue, while an attribute that is present but empty
        // yields its empty value, not the default.
        if (node.Attributes[name] != null)
            tempValue = node.Attributes[name].Value;

        return tempValue;
    }

    public static float ReadFloatAttribute(XmlNode node, string name, float defaultValue = 0)
    {
        float tempValue;
        // A missing attribute reaches TryParse as an empty value, which fails, so defaultValue is
        // used. For example, "1.5" gives 1.5, while "1,5" fails under the invariant culture and
        // also gives the default.
        if (!float.TryParse(ReadStringAttribute(node, name), NumberStyles.Float, CultureInfo.InvariantCulture, out tempValue))
        {
            tempValue = defaultValue;
        }

        return tempValue;
    }

    public static int ReadIntAttribute(XmlNode node, string name, int defaultValue = 0)
    {
        int tempValue;
        // Parses with the current culture, unlike the float reader; a non-integer such as "2.0"
        // falls back to defaultValue.
        if (!int.TryParse(ReadStringAttribute(node, name), out tempValue))
        {
            tempValue = defaultValue;
        }
        return tempValue;
    }

    public static bool ReadBoolAttribute(XmlNode node, string name, bool defaultValue = false)
    {
        bool tempValue;
        int tempInt;
        // Booleans are stored as integers: 0 is false and any other integer, such as 2 or -1, is
        // true. Text like "true" fails to parse and gives defaultValue.
        if (!int.TryParse(ReadStringAttribute(node, name), out tempInt))
        {
            tempValue = defaultValue;
        }
        else
        {
            tempValue = (tempInt == 0) ? false : true;
        }
        return tempValue;
    }

    public static Vector3 ReadVector3Element(XmlNode node, string name, Vector3 defaultValue)
    {
        // defaultValue is returned whole only when no child element of that name exists.
        var tempValue = defaultValue;

        // The name is used as an XPath relative to node, so a plain name matches a direct child
        // element.
        var element = node.SelectSingleNode(name);
        if (element != null)
        {
            // Once the element exists, each missing component becomes 0 rather than the matching
            // component of defaultValue, so an element with only x="2" gives (2, 0, 0).
            tempValue.x = ReadFloatAttribute(element, attributeName_x, 0);
            tempValue.y = ReadFloatAttribute(element, attributeName_y, 0);
            tempValue.z = ReadFloatAttribute(element, attributeName_z, 0);
        }

        return tempValue;
    }

    internal static void appendAttribute(XmlDocument document, XmlNode node, string name, string value)
    {
        var attr = document.CreateAttribute(name);
        attr.Value = value;
        node.Attributes.Append(attr);
    }

    internal static void appendAttribute(XmlDocument document, XmlNode node, string name, float value)
    {
        var attr = document.CreateAttribute(name);
        // The invariant culture keeps a dot as the decimal separator, so ReadFloatAttribute can
        // parse the value back on any device locale.
        attr.Value = value.ToString(CultureInfo.InvariantCulture);
        node.Attributes.Append(attr);
    }

    internal static void appendAttribute(XmlDocument document, XmlNode node, string name, int value)
    {
        var attr = document.CreateAttribute(name);
        // Uses the current culture, matching how ReadIntAttribute parses.
        attr.Value = value.ToString();
        node.Attributes.Append(attr);
    }

    /// <summary>
    /// Writes the layout that ReadVector3Element expects: a child element called name with x, y and
    /// z float attributes.
    /// </summary>
    internal static void appendVector3Element(XmlDocument document, XmlNode node, string name, Vector3 value)
    {
        var element = document.CreateElement(name);
        appendAttribute(document, element, attributeName_x, value.x);
        appendAttribute(document, element, attributeName_y, value.y);
        appendAttribute(document, element, attributeName_z, value.z);
        node.AppendChild(element);
    }


}
