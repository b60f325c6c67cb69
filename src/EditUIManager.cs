/*
 * Shows the target of the hotspot being edited in a text label, rebuilt every frame from
 * currentHotspot; for walk hotspots the target is also used as a scene index, so the label reads
 * like "3 - " plus that scene's name, while other types show only the number.
 */
using UnityEngine;
using UnityEngine.UI;

public class EditUIManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so the last instance to wake is the one other scripts reach.
    /// </summary>
    public static EditUIManager instance;

    public HotSpotDefinition currentHotspot;

    public Text hotspostTargetText;

    private void Awake()
    {
        instance = this;
    }

    void Update()
    {
        if (currentHotspot != null)
        {
            hotspostTargetText.text = currentHotspot.target.ToString();

            switch (currentHotspot.type)
            {
                case HotSpotDefinition.HotSpotType.walk:
                    hotspostTargetText.text += " - "+TourManager.instance.tour.getSceneAtIndex(currentHotspot.target).name;
                break;
                case HotSpotDefinition.HotSpotType.examine:
                break;
                case HotSpotDefinition.HotSpotType.photo:
                break;

                case HotSpotDefinition.HotSpotType.listen:
                break;

                default:

                break;
            }
        }
    }

}
