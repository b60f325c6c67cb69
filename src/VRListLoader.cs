/*
 * A ListLoader variant that keeps the base entry prefab for elements whose path ends in ".xml" and
 * uses VR3DListEntryPrefab for every other element.
 */
using UnityEngine;

public class VRListLoader : ListLoader
{
    public GameObject VR3DListEntryPrefab;

    protected override GameObject GetEntryPrefab(JsonListElement element)
    {
        // The comparison is case-sensitive, so a path ending in ".XML" gets the VR prefab.
        if (element.path.EndsWith(".xml"))
        {
            return base.GetEntryPrefab(element);
        }
        else
        {
            return VR3DListEntryPrefab;
        }
    }
}
