// Stand-in for the Google VR SDK's GvrPointerGraphicRaycaster: an enable switch only (the example does the gaze raycasts).
public class GvrPointerGraphicRaycaster : UnityEngine.MonoBehaviour { }
