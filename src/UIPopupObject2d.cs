/*
 * A flat variant of the popup that sets title and text, then shows either the image root or the
 * text root, depending on whether the definition names an image. The image container is fitted to
 * the definition's declared image size, with no full layout pass or collider sizing. The fade
 * animates only the panel's alpha. Update assigns the texture once it has loaded, and the close
 * button asks TourManager to close popups.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System;

public class UIPopupObject2d : UIPopupBase {

    public TextMeshProUGUI titleText;
    public RawImage popupImage;
    public TextMeshProUGUI popupText;
    string imageName;

    public BoxCollider popupCollider;

    public RectTransform imageRootTransform;
    public GameObject textRootObject;
    public GameObject imageRootObject;

    RectTransform _titleTransform;
    RectTransform titleTransform{
        get{
            if(_titleTransform == null && titleText!=null){
                _titleTransform = titleText.GetComponent<RectTransform>();
            }
            return _titleTransform;
        }
    }

    RectTransform _imageTransform;
    RectTransform imageTransform{
        get{
            if(_imageTransform == null && popupImage!=null){
                _imageTransform = popupImage.GetComponent<RectTransform>();
            }
            return _imageTransform;
        }
    }

    RectTransform _textTransform;
    RectTransform textTransform{
        get{
            if(_textTransform == null && popupText!=null){
                _textTransform = popupText.GetComponent<RectTransform>();
            }
            return _textTransform;
        }
    }

    public HotSpotDefinition myHotspot{
        get{return myOpener as HotSpotDefinition;}
        set{myOpener = value;}
    }

    PopupDefinition currentPopupDefinition{
        get{return currentDefinition as PopupDefinition;}
    }

    protected override int currentDefinitionIndex{
        get{return _currentDefinitionIndex;}
        set{
            if(myDefinition == null) return;
            // Same clamping and write-back to the hotspot as in UIPopupObject.
            _currentDefinitionIndex =  Mathf.Clamp(value,0,myDefinition.Count - 1);
            if (myHotspot!=null)
                myHotspot.lastPopupIndex = _currentDefinitionIndex;
        }
    }

    public override void applyDefinitionList(List<object> definition, object opener){
        myOpener = opener;
        myDefinition = definition;
        // The opener must be a HotSpotDefinition, as its stored index is read here.
        applyDefinition(myHotspot.lastPopupIndex);
    }  

    protected override void applyDefinition(int index){
        base.applyDefinition(index);

        // Each UI part is optional, and an unassigned one is skipped.
        if(titleText){
            titleText.text = currentPopupDefinition.GetLocalizedTitle();
        }

        if(popupText){
            popupText.text = currentPopupDefinition.GetLocalizedText();
        }

        imageName = currentPopupDefinition.imageName;
        loadedImage = null;
        if(popupImage){
            popupImage.enabled = !string.IsNullOrEmpty(imageName);
            // The two roots are exclusive: a named image hides the text root.
            imageRootObject.SetActive(popupImage.enabled);
            textRootObject.SetActive(!popupImage.enabled);
            if(popupImage.enabled){
                ResourcesLoader.instance.LoadTexture(imageName, TourManager.instance.loadFrom);
                if(ResourcesLoader.instance.isTextureLoaded(imageName)){
                    loadedImage = ResourcesLoader.instance.getLoadedTexture(imageName);
                    popupImage.texture = loadedImage;
                }
                // Fitted from the definition's declared size, so this runs even while the texture
                // is still loading.
                ResizeImageContainer();
            }
        }
    }

    /// <summary>
    /// Compares the image's width/height ratio with the root width over the image rect height. A
    /// ratio at or below it sets the root width, e.g. ratio 1.5 with height 100 gives 150;
    /// otherwise it sets the root height to the image width over the ratio.
    /// </summary>
    void ResizeImageContainer(){
        float containerWidthHeight = imageRootTransform.rect.width / imageTransform.rect.height;
        float imageWidthHeight = currentPopupDefinition.imageWidth / currentPopupDefinition.imageHeight;
        
        if(imageWidthHeight <= containerWidthHeight){
            //Size is heigth
            imageRootTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal,imageWidthHeight * imageTransform.rect.height);
        }else{
            //Size is width
            imageRootTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical,imageTransform.rect.width / imageWidthHeight);
        }

        Debug.Log(imageRootTransform.rect);
    }

    public override IEnumerator fadeIn(bool reverse = false, bool scale = true, float fadeDuration = fadeDuration){
        // Scale is forced off, so only alpha is animated, whatever the caller passes.
        scale = false;
        fading = true;
        timeStart = Time.time;
        //fade
        while(Time.time < timeStart + fadeDuration){
            // t goes from 0 to 1 over the duration and is flipped for reverse, e.g. halfway
            // through gives 0.5 either way.
            t = (Time.time - timeStart)/fadeDuration;
            if(reverse)
                t = 1-t;
            wholePanel.alpha = Mathf.Lerp(alphaStart,alphaEnd,fadeCurve.Evaluate(t));
            if(scale)
                objectTransform.localScale = Vector3.Lerp(scaleStart,scaleEnd,fadeCurve.Evaluate(t));
            yield return 0;
        }
        
        // The end state is set exactly, as the loop can stop short of t = 1.
        t = reverse ? 0 : 1;
        wholePanel.alpha = Mathf.Lerp(alphaStart,alphaEnd,t);
        if(scale)
            objectTransform.localScale = Vector3.Lerp(scaleStart,scaleEnd,t);

        fading = false;
    }

    float getTextureHeight(PopupDefinition def){
        return def.imageHeight > 0 ? def.imageHeight : popupImage.texture.height;
    }

    float getTextureWidth(PopupDefinition def){
        return def.imageWidth > 0 ? def.imageWidth : popupImage.texture.width;
    }

    Texture loadedImage;

    void Update(){
        // Unlike UIPopupObject, this does no resize, since the container was fitted from the
        // definition.
        if(!string.IsNullOrEmpty(imageName) && loadedImage == null){
            if(ResourcesLoader.instance.isTextureLoaded(imageName)){
                loadedImage = ResourcesLoader.instance.getLoadedTexture(imageName);
                popupImage.texture = loadedImage;
            }
        }   
    }

    public void CloseButtonPressed(){
        TourManager.instance.closePopups();
    }
}
