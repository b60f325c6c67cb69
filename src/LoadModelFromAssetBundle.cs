using UnityEngine;
using UnityEngine.Networking;
using System.Collections;

public class LoadModelFromAssetBundle : MonoBehaviour
{
    // The path to the asset bundle from where to download the 3d model
    public string AssetBundlePath;
    // The prefab name inside the asset bundle to download
    public string PrefabName;
    // The parent node where the prefab will be instantiated as child
    public Transform PrefabParent;
    public uint version;
    // The CRC must be created when the AssetBundle is built e.g. BuildPipeline.BuildAssetBundle (crc: 0). More information.
    public uint crc;

    // Use this for initialization
    void Start()
    {
        if(!PrefabParent)
        {
            PrefabParent = gameObject.transform;
        }
        StartCoroutine(Download3DModel());
    }

    // Load the 3d model form a remove asset bundle
    IEnumerator Download3DModel()
    {
        string uri = AssetBundlePath;

#if UNITY_5_4 || UNITY_5_5 || UNITY_5_6 || UNITY_5_7_OR_NEWER

        // Download the AssetBundle
        using (UnityWebRequest request = UnityWebRequestAssetBundle.GetAssetBundle(uri, version, crc))
        {
            // Wait for download to complete
            yield return request.SendWebRequest();


            // Load and retrieve the AssetBundle
            AssetBundle bundle = DownloadHandlerAssetBundle.GetContent(request);
            // Load the main asset
            GameObject prefab = bundle.LoadAsset<GameObject>(PrefabName);
            Instantiate(prefab, PrefabParent, false);
        }
#endif
    }
}
