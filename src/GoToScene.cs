/*
 * Shows a loading overlay and then loads a scene by build index or by name, or loads one fixed 3D
 * scene for links that start with a set prefix.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class GoToScene : MonoBehaviour
{
	public GameObject loadingOverlay;

    async public void LoadScene(int index)
    {
        this.EnableOverlay ();
        // The load is requested only after the current frame has ended, with the overlay already
        // active.
        await new WaitForEndOfFrame ();
        SceneManager.LoadScene (index);
    }

    async public void LoadSceneByName(string name)
    {
        this.EnableOverlay ();
        await new WaitForEndOfFrame ();
        SceneManager.LoadScene (name);
    }

    public void LoadSceneByLink(string link)
    {
        string link3DPrefix = "smartmarcamedia://3d/";
        if (link.StartsWith(link3DPrefix)) {
            EnableOverlay ();
            SceneManager.LoadScene ("vrscene3d");
        } 
    }

    void EnableOverlay()
    {
        this.loadingOverlay.SetActive (true);
    }
}
