/*
 * Holds the data for a popup attached to a hotspot: a localized title and text, image, model and
 * audio names, transform values and layout settings. The two accessors return the text in the
 * current language, or an empty string when none is set.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupDefinition
{
   public enum PopupType
   {
        closeUp
    }
    public enum OrientationType
    {
        Horizontal,
        Vertical
    }


    public int id;
   public int hotSpot;
   public PopupType type;
   public LocalizedString title;
   public float titleSize;
	public string imageName;
	public string modelName;
   public LocalizedString text;
   public	 float textSize;
   public string audioclipName;
   public Vector3 pivotRotation;
   public Vector3 pivotPosition;
   public Vector3 objectPosition;
   public Vector3 objectRotation;
   public float objectScale;
   public float size;
   public TourManager.SourceType fromSource;

	public  OrientationType orientation= OrientationType.Horizontal;

	/// <summary>
	/// Both sizes start at -1 until set.
	/// </summary>
	public float imageWidth = -1, imageHeight=-1; 

   public PopupDefinition(int id, PopupType popupType)
   {
       this.id = id;
       this.type = popupType;
   }

    /// <summary>
    /// A missing text gives an empty string, so callers can show the result without checking for
    /// null.
    /// </summary>
    internal string GetLocalizedText() {
      if (text == null)
         return string.Empty;

		return  text.GetValue() ;

    }

    internal string GetLocalizedTitle()
    {
        if (title == null)
            return string.Empty;

        return title.GetValue();
    }
}
