/*
 * Saves a screenshot when P is pressed, named by local date and time.
 */
using UnityEngine;

public class TakeScreenshot : MonoBehaviour
{
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.P))
        {
            ScreenCapture.CaptureScreenshot(System.DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".png");
        }
    }
}
