/*
 * Passes visibility and raycast-mode changes to every UIHotspot3dObject under this object. The
 * child lookup runs once, on whichever method is called first, and the array is then kept.
 */
using UnityEngine;

public class TeleportDestination : MonoBehaviour
{
    private UIHotspot3dObject[] hotspots;

    public void SetHotspotVisibility(bool visible, bool immediate)
    {
        // Hotspots added later are not included, since the cached array is reused.
        if (hotspots == null)
        {
            hotspots = GetComponentsInChildren<UIHotspot3dObject>();
        }

        foreach (var hotspot in hotspots)
        {
            if (visible)
            {
                hotspot.Show(immediate);
            }
            else
            {
                hotspot.Hide(immediate);
            }
        }
    }

    public void SetRaycastMode(bool cardboard)
    {
        if (hotspots == null)
        {
            hotspots = GetComponentsInChildren<UIHotspot3dObject>();
        }

        foreach (var hotspot in hotspots)
        {
            hotspot.SetRaycastMode(cardboard);
        }
    }
}
