using UnityEngine;
using TMPro;

public class ListEntry : MonoBehaviour
{
    private JsonListElement myElement;
    public string targetScene;
    public string deepLinkPrefix;
    public TextMeshProUGUI titleText;
    public bool targetsAR;

    #if UNITY_ANDROID && !UNITY_EDITOR
    const string CAMERA_PERMISSION = "android.permission.CAMERA";
    #endif

    public void SetupElement(JsonListElement element)
    {
        this.myElement = element;
        this.titleText.text = element.title;
    }

    public void Selected()
    {
        if (this.targetsAR && !this.CheckPermissions ()) {
            return;
        }
        CrossLevelVariables.instance.CrossLevelUrl = this.deepLinkPrefix + this.myElement.path;
        FindObjectOfType<GoToScene>().LoadSceneByName(this.targetScene);
    }

    private bool CheckPermissions()
    {
        #if UNITY_ANDROID && !UNITY_EDITOR
        // note: in the editor we should just let it run
        switch (AndroidRuntimePermissions.CheckPermission(CAMERA_PERMISSION)) {
            case AndroidRuntimePermissions.Permission.Denied:
                MenuNavigation.instance.permissionErrorPopup.ShowPopup();
                return false;

            case AndroidRuntimePermissions.Permission.Granted:
                return true;

            case AndroidRuntimePermissions.Permission.ShouldAsk:
                AndroidRuntimePermissions.Permission requestResult = AndroidRuntimePermissions.RequestPermission(CAMERA_PERMISSION);
                if (requestResult == AndroidRuntimePermissions.Permission.Granted) {
                    return true;
                } 
                return false;
        }
        return true;
        #else
        return true;
        #endif
    }
}
