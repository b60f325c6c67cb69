/*
 * A hotspot placed from a HotSpotDefinition: applyDefinition sets the pivot and object transforms
 * and picks the icon by type, and saveTransforms writes edited transforms back. Clicks act only in
 * tour mode. Walk goes to a scene, examine and photo open a detail popup, model opens a model
 * popup, and listen toggles audio. Hands-free mode runs the click through the gaze timer instead.
 * Playing audio sets the mixer's AmbientVolume to -80 dB, and stopping restores the level read at
 * Start. Clips come from ResourcesLoader on demand, and the wholePanel fades through its Fade
 * component.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Audio;

public class UIHotSpotObject : MonoBehaviour
{
    public RectTransform pivotTransform;
    public RectTransform objectTransform;

    public CanvasGroup wholePanel;
    Fade _fadeComponent;
    /// <summary>
    /// Looked up once on wholePanel's object, not on this one, then cached.
    /// </summary>
    Fade fadeComponent
    {
        get
        {
            if (_fadeComponent == null) _fadeComponent = wholePanel.GetComponent<Fade>();
            return _fadeComponent;
        }
    }
    
    public Image objectIcon;
    public Sprite walkSprite;
    public Sprite examineSprite;
    public Sprite photoSprite;
    public Sprite listenSpriteOff;
    public Sprite listenSpriteOn;
    public Sprite modelSprite;
    public Color originalColor;
    public Color highlightColor = Color.white;
    HotSpotDefinition myDefinition;
    /// <summary>
    /// False until applyDefinition stores a definition; OnEnable skips the fade in until then.
    /// </summary>
    bool defined { get { return myDefinition != null; } }

	public AudioSource audioPlayer;
	
	AudioMixer audioMixer;
	/// <summary>
	/// The AmbientVolume level read once at Start, which StopAudio restores.
	/// </summary>
	float ambientVolume;

    private Vector3 scaleStart = Vector3.zero;
    private Vector3 scaleEnd = Vector3.one;

    private void Awake()
    {

    }

    // Use this for initialization
    void Start()
    {
		// audioPlayer must route to a mixer group; if AmbientVolume is not exposed, GetFloat
		// returns false and ambientVolume stays 0.
		audioMixer = audioPlayer.outputAudioMixerGroup.audioMixer;
		audioMixer.GetFloat("AmbientVolume", out ambientVolume);
    }

    public HotSpotDefinition getDefinition()
    {
        return myDefinition;
    }

    public void applyDefinition(HotSpotDefinition definition = null)
    {
        // Passing null reapplies the stored definition, so one must have been given before.
        if (definition == null) definition = myDefinition;

        myDefinition = definition;
        pivotTransform.localEulerAngles = definition.pivotRotation;
        pivotTransform.localPosition = definition.pivotPosition;

        objectTransform.localEulerAngles = definition.objectRotation;
        objectTransform.localPosition = definition.objectPosition;

        objectTransform.localScale = scaleEnd = definition.objectScale;

        switch (definition.type)
        {
            case HotSpotDefinition.HotSpotType.walk:
                {
                    objectIcon.sprite = walkSprite;
                    break;
                }
            case HotSpotDefinition.HotSpotType.examine:
                {
                    objectIcon.sprite = examineSprite;
                    break;
                }
            case HotSpotDefinition.HotSpotType.listen:
                {
                    // Listen hotspots start with the "off" sprite, and Update swaps it while
                    // playing.
                    objectIcon.sprite = listenSpriteOff;
                    break;
                }
            case HotSpotDefinition.HotSpotType.model:
                {
                    objectIcon.sprite = modelSprite;
                    break;
                }
            case HotSpotDefinition.HotSpotType.photo:
                {
                    objectIcon.sprite = photoSprite;
                    break;
                }
        }
    }

    private void loadAudioClip(HotSpotDefinition definition, System.Action<AudioClip> OnLoaded)
    {
        // The cache is checked by myDefinition's filename but the load uses the parameter's;
        // PlayAudio passes myDefinition, so the two match.
        if (ResourcesLoader.instance.isAudioClipLoaded(myDefinition.sourceFilename))
        {
            OnLoaded?.Invoke(ResourcesLoader.instance.getLoadedAudioClip(myDefinition.sourceFilename));
        }
        else
        {
            ResourcesLoader.instance.LoadAudioClip(definition.sourceFilename, TourManager.instance.loadFrom, OnLoaded);
        }
    }

    public void saveTransforms()
    {
        myDefinition.objectPosition = objectTransform.localPosition;
        // Rotations are saved as Euler angles taken from the quaternion, so the numbers may differ
        // from those applied while meaning the same orientation.
        myDefinition.objectRotation = objectTransform.localRotation.eulerAngles;
        myDefinition.objectScale = objectTransform.localScale;

        myDefinition.pivotPosition = pivotTransform.localPosition;
        myDefinition.pivotRotation = pivotTransform.localRotation.eulerAngles;
    }

	public void Event_Click()
	{
		// In hands-free mode a direct click does nothing; the action runs when the gaze timer
		// started in Event_MouseEnter completes.
		if (VRInputManager.instance.handsFreeMode)
		{
		}
		else
		{
			Event_Click_Action();
		}
	}    
	void Event_Click_Action()
	{
		if (myDefinition != null)
        {
            // Hotspots respond only in tour mode.
            if (TourManager.instance.userMode == TourManager.UserMode.tour)
            {
                switch (myDefinition.type)
                {
                    case HotSpotDefinition.HotSpotType.walk:
                        {
                            TourManager.instance.goToScene(myDefinition.target);
                            break;
                        }
                    case HotSpotDefinition.HotSpotType.examine:
                    case HotSpotDefinition.HotSpotType.photo:
                        {

                            TourManager.instance.openPopup(myDefinition.target, myDefinition, TourManager.PopupType.detail);
                            // Only the alpha drops while the popup is open; the object stays
                            // active.
                            wholePanel.alpha = 0;
                            break;
                        }
                    case HotSpotDefinition.HotSpotType.model:
                        {

                            TourManager.instance.openPopup(myDefinition.target, myDefinition, TourManager.PopupType.model);
                            wholePanel.alpha = 0;
                            break;
                        }
                    case HotSpotDefinition.HotSpotType.listen:
                        {
                            ToggleAudio();
                            break;
                        }
                }
            }
        }
    }
	public void PlayAudio()
    {
        // Without a clip this starts a load, and OnPlayAudioClipLoaded stores the clip and calls
        // PlayAudio again to play it.
        if (audioPlayer.clip == null && !string.IsNullOrEmpty(myDefinition.sourceFilename))
        {
            loadAudioClip(myDefinition, OnPlayAudioClipLoaded);
        }
        if (audioPlayer.clip != null)
        {
			// Other audio is stopped first, then ambient sound drops to -80 dB, the mixer's floor,
			// while this clip plays.
			TourManager.instance.stopAllAudio();
			audioMixer.SetFloat("AmbientVolume", -80);
			audioPlayer.Play();
		}
	}

    private void OnPlayAudioClipLoaded(AudioClip clip)
    {
        audioPlayer.clip = clip;
        PlayAudio();
    }

    internal void setEditing(bool canEdit)
    {
        GetComponent<RepositionWithController>().enabled = canEdit;
    }

    public void StopAudio()
	{
		if(audioPlayer.clip != null)
		{

			// Restores the ambient level saved at Start and resets the icon.
			audioMixer.SetFloat("AmbientVolume", ambientVolume);
			audioPlayer.Stop(); 
			objectIcon.sprite = listenSpriteOff;
		}
	}

	public void ToggleAudio()
	{
		if (audioPlayer.isPlaying)
		{
			StopAudio();
		}
		else
		{
			PlayAudio();
		}
	}

	void Update()
	{
		// Mirrors the playback state on the icon in every frame.
		if (audioPlayer.clip != null)
        {
            if (audioPlayer.isPlaying)
            {
                objectIcon.sprite = listenSpriteOn;
            }
            else
            {
                // A clip that played to its end is stopped as a toggle would, so the ambient volume
                // comes back.
                if (objectIcon.sprite == listenSpriteOn)
                {
                    StopAudio();
                }
                objectIcon.sprite = listenSpriteOff;
            }
        }
        else if ( myDefinition.type == HotSpotDefinition.HotSpotType.listen && ResourcesLoader.instance.isAudioClipLoaded(myDefinition.sourceFilename) )
        {
            audioPlayer.clip = ResourcesLoader.instance.getLoadedAudioClip(myDefinition.sourceFilename);
        }
    }

    public int id
    {
        get
        {
            // -1 stands for a hotspot with no definition yet.
            if (myDefinition != null)
                return myDefinition.id;
            else return -1;
        }
    }

    public void Event_MouseEnter ()
	{
		objectIcon.color = highlightColor;

		if(VRInputManager.instance.handsFreeMode)
		{
			// The gaze timer calls Event_Click_Action when it completes, and Event_MouseExit stops
			// it.
			VRInputManager.instance.cursorTimer.StartTimer(Event_Click_Action);
		}
	}

	public void Event_MouseExit()
	{
		objectIcon.color = originalColor;

		if (VRInputManager.instance.handsFreeMode&& VRInputManager.instance.cursorTimer)
		{
			VRInputManager.instance.cursorTimer.StopTimer();
		}

    }
    private void OnEnable()
    {

        // Fade continues from its current t, so re-enabling during a fade out reverses it
        // smoothly.
        if(defined)
        StartCoroutine(fadeComponent.fadeIn());
    }

    public void Hide(bool immediate)
    {
        if (immediate)
        {
            gameObject.SetActive(false);
        }
        else
        {
            // A pending hide or fade is stopped first, so only this fade out drives the alpha.
            StopAllCoroutines();
            fadeComponent.StopAllCoroutines();
            StartCoroutine(doHide());
        }
    }

    IEnumerator doHide()
    {
        // The reverse fade runs nested inside this object's coroutine, so this object's
        // StopAllCoroutines halts it as well.
        yield return fadeComponent.fadeIn(true);
        this.gameObject.SetActive(false);
    }

    internal void StopHiding()
    {

        StopAllCoroutines();
        fadeComponent.StopAllCoroutines();
        // Cancels any pending hide and snaps the panel fully visible; the object stays active.
        wholePanel.alpha = 1;
    }
	public void OnDestroy()
	{
	   
		if(audioPlayer.clip != null)
		{
			// Clips are unloaded only when they came from Resources; the reference is cleared
			// either way.
			if(TourManager.instance.loadFrom == TourManager.SourceType.resources)
			Resources.UnloadAsset( audioPlayer.clip);

			audioPlayer.clip = null;
		}
	}
}
