/*
 * Shows one PopupDefinition from a list as a panel: it places the pivot and the panel, sets title
 * and text, and starts loading the optional image, then sizes title, image, text, panel and box
 * collider to fit. A new definition marks the panel for a resize, which LateUpdate carries out.
 * Update keeps polling the loader until the image arrives and resizes once it has it. The Next and
 * Prev handlers step through the list, by click or, in hands-free mode, by a hover timer.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System;

public class UIPopupObject : UIPopupBase {

    public TextMeshProUGUI titleText;
    public RawImage popupImage;
    public TextMeshProUGUI popupText;
    /// <summary>
    /// Name of the current definition's image; Update polls the loader with it while loadedImage is
    /// null.
    /// </summary>
    string imageName;

    public BoxCollider popupCollider;

    /// <summary>
    /// Cached on first read and stays null while titleText is unassigned; the two caches below work
    /// the same way.
    /// </summary>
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

    /// <summary>
    /// The opener cast to HotSpotDefinition; null when the opener is anything else.
    /// </summary>
    public HotSpotDefinition myHotspot{
        get{return myOpener as HotSpotDefinition;}
        set{myOpener = value;}
    }

    PopupDefinition currentPopupDefinition{
        get{return currentDefinition as PopupDefinition;}
    }

    protected override int currentDefinitionIndex{
        get{return _currentDefinitionIndex;}
        // Ignored until a list is assigned. Clamps into 0..Count-1, e.g. 5 with three definitions
        // becomes 2, and stores the result on the hotspot so the popup can resume there.
        set{
            if(myDefinition == null) return;
            _currentDefinitionIndex =  Mathf.Clamp(value,0,myDefinition.Count - 1);
            if (myHotspot!=null)
                myHotspot.lastPopupIndex = _currentDefinitionIndex;
        }
    }

    public override void applyDefinitionList(List<object> definition, object opener){
        myOpener = opener;
        myDefinition = definition;
        // Resumes at the hotspot's stored index, so the opener must be a HotSpotDefinition here.
        applyDefinition(myHotspot.lastPopupIndex);
    }  

    protected override void applyDefinition(int index){
        base.applyDefinition(index);
        
        if(myHotspot!=null)
            pivotTransform.localEulerAngles = myHotspot.pivotRotation + currentPopupDefinition.pivotRotation;
        else
            pivotTransform.localEulerAngles = currentPopupDefinition.pivotRotation;

        pivotTransform.localPosition = currentPopupDefinition.pivotPosition;
        
        objectTransform.localEulerAngles = currentPopupDefinition.objectRotation;
        objectTransform.localPosition = currentPopupDefinition.objectPosition;
        // Start, current and end scale all get one uniform value, e.g. objectScale 0.5 gives
        // (0.5,0.5,0.5).
        scaleStart = objectTransform.localScale = scaleEnd = new Vector3(currentPopupDefinition.objectScale,currentPopupDefinition.objectScale,currentPopupDefinition.objectScale);

        titleText.text = currentPopupDefinition.GetLocalizedTitle();

        popupText.text = currentPopupDefinition.GetLocalizedText();

        imageName = currentPopupDefinition.imageName;
        // Cleared so Update polls for the new image and the previous definition's texture is
        // dropped.
        loadedImage = null;
        // A null or empty name hides the image, and ResizePopup then gives it no size.
        popupImage.enabled = !string.IsNullOrEmpty(imageName);
        if(popupImage.enabled){
            ResourcesLoader.instance.LoadTexture(imageName, TourManager.instance.loadFrom);
            // The texture may still be loading. In that case the image shows nothing until Update
            // assigns it and resizes once it arrives.
            if(ResourcesLoader.instance.isTextureLoaded(imageName)){
                loadedImage = ResourcesLoader.instance.getLoadedTexture(imageName);
            }
            popupImage.texture = loadedImage;
        }

        // The layout is computed in LateUpdate rather than here.
        toResize = true;
    }

    Texture loadedImage;
    /// <summary>
    /// Set by applyDefinition and cleared by ResizePopup, so LateUpdate resizes once per change.
    /// </summary>
    bool toResize = false;

    /// <summary>
    /// Sizes are stored in hundredths, so size 150 gives 1.5 units. sections counts the margins in
    /// the layout: it starts at 1 and each part that is present adds one.
    /// </summary>
    void ResizePopup(){
        PopupDefinition def = currentPopupDefinition;
        float sections = 1;

        float titleWidth = 0;
        float titleHeight = 0;
        float contentWidth = 0;
        float popupHeight = 0;
        float colls = 0;
        float textHeight = 0;

        switch(def.orientation){
        case PopupDefinition.OrientationType.Horizontal:
            // Horizontal: size fixes the height of the content row, image and text sit side by
            // side in it, and the title spans their combined width above.
            popupHeight = def.size/100f;
            
            //IMAGE
            contentWidth = popupHeight - margin * 2;
            float imageWidth = 0;
            if(popupImage.enabled && popupImage.texture != null){
                sections ++;
                // The image keeps its aspect ratio: content height 1 with a 200x100 texture gives
                // width 2.
                imageWidth = contentWidth * (getTextureWidth(def) / getTextureHeight(def));
            }
            imageTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical,contentWidth);
            imageTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal,imageWidth);

            //TEXT
            textTransform.anchoredPosition = new Vector2(-margin, margin);
            popupText.fontSize = def.textSize/100f;
            textTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical,contentWidth);
            float textWidth = 0;
            // The text box widens one whole unit at a time until its wrapped text is no taller
            // than the content height, or until it holds the text on one line, as no width makes
            // that lower.
            if(!string.IsNullOrEmpty(popupText.text)){
                sections ++;
                textWidth = 1;
                textTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal,textWidth);
                textHeight = LayoutUtility.GetPreferredHeight(textTransform);
                while(textHeight>contentWidth && textWidth<LayoutUtility.GetPreferredWidth(textTransform)){
                    textWidth ++;
                    textTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal,textWidth);
                    textHeight = LayoutUtility.GetPreferredHeight(textTransform);
                }
            }
            // Set again so that empty text ends at width 0, while otherwise the loop's last width
            // is kept.
            textTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal,textWidth);

            // e.g. image 2, text 3 and margin 0.1 with three sections gives a width of 5.3.
            colls = imageWidth + textWidth +margin*sections;

            //TITLE
            titleTransform.anchoredPosition = new Vector2(0, -margin);
            titleWidth = colls - margin*2;
            titleTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal,titleWidth);
            titleText.fontSize = def.titleSize/100f;
            if(!string.IsNullOrEmpty(titleText.text)){
                titleHeight = LayoutUtility.GetPreferredHeight(titleTransform);
            }
            titleTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical,titleHeight);
            // A title adds a margin below itself; an empty title takes no height.
            if(!string.IsNullOrEmpty(titleText.text))
                titleHeight += margin;

            imageTransform.anchoredPosition = new Vector2(margin, -margin-titleHeight);
            // Panel height is the given row size plus the title block.
            popupHeight += titleHeight;

            //TOTAL
            objectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical,popupHeight);
            objectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal,colls);
            break;
        case PopupDefinition.OrientationType.Vertical:
            // Vertical: size fixes the panel width, and title, image and text stack downward.
            colls = def.size/100f;
            objectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal,colls);

            //TITLE
            titleTransform.anchoredPosition = new Vector2(0, -margin);
            titleWidth = colls - margin*2;
            titleTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal,titleWidth);
            titleText.fontSize = def.titleSize/100f;
            if(!string.IsNullOrEmpty(titleText.text)){
                sections ++;
                titleHeight = LayoutUtility.GetPreferredHeight(titleTransform);
            }
            titleTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical,titleHeight);

            //IMAGE
            imageTransform.anchoredPosition = new Vector2(margin, -margin*sections-titleHeight);
            contentWidth = colls - margin*2;
            imageTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal,contentWidth);
            float imageHeight = 0;
            if(popupImage.enabled && popupImage.texture != null){
                sections ++;
                // Keeps the aspect ratio: width 2 with a 200x100 texture gives height 1.
                imageHeight = contentWidth / (getTextureWidth(def) / getTextureHeight(def));
            }
            imageTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical,imageHeight);

            //TEXT
            textTransform.anchoredPosition = new Vector2(-margin, margin);
            popupText.fontSize = def.textSize/100f;
            textTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal,contentWidth);
            textHeight = 0;
            if(!string.IsNullOrEmpty(popupText.text)){
                sections ++;
                textHeight = LayoutUtility.GetPreferredHeight(textTransform);
            }
            textTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical,textHeight);

            //TOTAL
            popupHeight = titleHeight + imageHeight + textHeight +margin*sections;
            objectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical,popupHeight);
        break;
        // Any other orientation leaves width and height at 0, so the collider gets zero size.
        default:
            break;
        }

        // Collider matches the panel's width and height, with a near-zero depth.
        popupCollider.size = new Vector3(colls,popupHeight,.001f);

        toResize = false;
    }

    float getTextureHeight(PopupDefinition def){
        // A positive size in the definition overrides the texture's own. Otherwise
        // popupImage.texture must already be assigned, as ResizePopup checks.
        return def.imageHeight > 0 ? def.imageHeight : popupImage.texture.height;
    }

    float getTextureWidth(PopupDefinition def){
        // Same rule as getTextureHeight, for the width.
        return def.imageWidth > 0 ? def.imageWidth : popupImage.texture.width;
    }

    /// <summary>
    /// Once the image arrives it is assigned and the panel is resized at once, as the last layout
    /// had no texture.
    /// </summary>
    void Update(){
        if(!string.IsNullOrEmpty(imageName) && loadedImage == null){
            if(ResourcesLoader.instance.isTextureLoaded(imageName)){
                loadedImage = ResourcesLoader.instance.getLoadedTexture(imageName);
                popupImage.texture = loadedImage;
                ResizePopup();
            }
        }   
    }

    /// <summary>
    /// Runs after every Update in the frame, so a definition applied during Update is laid out in
    /// the same frame.
    /// </summary>
    void LateUpdate(){
        if(toResize)
            ResizePopup();
    }

    //Buttons events
    public void Next_Event_MouseEnter(){
        if(VRInputManager.instance.handsFreeMode){
            VRInputManager.instance.cursorTimer.StartTimer(Next_Event_Click);
        }
    }

    public void Next_Event_MouseExit(){
        if(VRInputManager.instance.handsFreeMode && VRInputManager.instance.cursorTimer){
            VRInputManager.instance.cursorTimer.StopTimer();
        }
    }

    public void Next_Event_Click(){
        // Stops any hover timer before stepping to the next definition.
        Next_Event_MouseExit();
        nextDefinition();
    }

    /// <summary>
    /// Mirrors the Next handlers but steps back with previousDefinition.
    /// </summary>
    public void Prev_Event_MouseEnter(){
        if(VRInputManager.instance.handsFreeMode){
            VRInputManager.instance.cursorTimer.StartTimer(Prev_Event_Click);
        }
    }

    public void Prev_Event_MouseExit(){
        if(VRInputManager.instance.handsFreeMode && VRInputManager.instance.cursorTimer){
            VRInputManager.instance.cursorTimer.StopTimer();
        }
    }

    public void Prev_Event_Click(){
        Prev_Event_MouseExit();
        previousDefinition();
    }


}
