/*
 * A property attribute that maps array indices to display names. The names come either from a
 * string array, keyed by position, or from an enum, keyed by each value.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

public class NamedArrayAttribute : PropertyAttribute
{
    public readonly Dictionary<int, string> namesDict = new Dictionary<int, string>();

    public NamedArrayAttribute(string[] names)
    {
        for (var i = 0; i < names.Length; ++i)
        {
            namesDict[i] = names[i];
        }
    }

    public NamedArrayAttribute(Type enumType)
    {
        foreach (var itemValue in Enum.GetValues(enumType))
        {
            // Keys are the enum's integer values rather than positions, so an enum with values 0
            // and 5 gives the keys 0 and 5.
            namesDict[(int) itemValue] = Enum.GetName(enumType, itemValue);
        }
    }
}
