/*
 * Fills the attached Image's fillAmount from 0 to 1 over a gaze dwell time, then runs a callback.
 * StartTimer restarts the fill coroutine, and StopTimer cancels it and empties the image. Both
 * rely on Awake having cached the Image first.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class UICursorTimer : MonoBehaviour
{
    private Image myImage;
    private float rate = 1f / 60f;

    private void Awake()
    {
        myImage = GetComponent<Image>();
    }

    void Start()
    {
        StopTimer();
    }
    void Update()
    {
        
    }

    public void StartTimer(Action elapsedCallback)
    {
        // Cancels any running fill first, so restarting begins again from zero.
        StopAllCoroutines();
        StartCoroutine(doProgressTimer(elapsedCallback));
    }

    private float gazeTimer
    {
        get
        {
            // Checks VRInputManager first, then VR3DInputManager, and falls back to one second.
            if (VRInputManager.instance) return VRInputManager.instance.gazeTimer;
            if (VR3DInputManager.instance) return VR3DInputManager.instance.gazeTimer;

            return 1f;
        }
    }

    IEnumerator doProgressTimer(Action elapsedCallback)
    {
        var now = Time.timeSinceLevelLoad;
        var target = now + gazeTimer;
        while (now < target)
        {
            now = Time.timeSinceLevelLoad;
            yield return new WaitForSeconds(rate);
            
            // The duration is read again on each step. With gazeTimer 2 and 0.5 s elapsed,
            // progress is 1 - 1.5/2 = 0.25.
            SetTimer(1f -((target - now) / gazeTimer) );
        }
        SetTimer(1f);
        yield return new WaitForSeconds(rate);
        
        // The callback runs after the full fill has shown for one step, and the image is then
        // reset.
        elapsedCallback();
        SetTimer(0);
    }

    public void StopTimer()
    {
        StopAllCoroutines();
        SetTimer(0);
    }
    
    void SetTimer(float value)
    {
        myImage.fillAmount = value;
    }
}
