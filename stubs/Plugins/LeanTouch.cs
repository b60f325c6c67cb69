// Stand-in for the Lean Touch plug-in (Lean.Touch): a tap of mouse button 0 or a new touch raises OnFingerTap.
using System;
using UnityEngine;

namespace Lean.Touch
{
    public class LeanFinger { }

    public class LeanTouch : MonoBehaviour
    {
        public static event Action<LeanFinger> OnFingerTap;

        internal static void ClearHandlers() => OnFingerTap = null;

        void Update()
        {
            if (OnFingerTap == null) return;
            if (Input.GetMouseButtonDown(0))
                OnFingerTap(new LeanFinger());
            foreach (UnityEngine.Touch touch in Input.touches)
                if (touch.phase == TouchPhase.Began)
                    OnFingerTap(new LeanFinger());
        }
    }
}
