/*
 * A map pin button tied to a PinDefinition. Setting current recolours the button's normal and
 * highlighted states to mark the current pin, and goToScene sends TourManager to the pin's target
 * scene.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIPin : MonoBehaviour
{
    public PinDefinition myDefinition;
    public RectTransform myTransform;

    public Color normalPinColor;
    public Color normalPinColorHighlighted;
    public Color currentPinColor;
    public Color currentPinColorHighlighted;
    public Button myButton;
    

    /// <summary>
    /// Write-only: the pin keeps no flag and only changes its colours.
    /// </summary>
    public bool current
    {
        set
        {
            // ColorBlock is a struct, so the copy is edited and assigned back; editing it alone
            // would leave the button unchanged.
            ColorBlock cb = myButton.colors;
            if (value)
            {

                cb.normalColor = currentPinColor;
                cb.highlightedColor = currentPinColorHighlighted;
            }
            else
            {
                cb.normalColor = normalPinColor;
                cb.highlightedColor = normalPinColorHighlighted;
            }
            myButton.colors = cb;
        }
    }

    public void goToScene()
    {
        TourManager.instance.goToScene(myDefinition.targetScene);
    }
}
