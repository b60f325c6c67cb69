// Stand-in for UnityEngine.XR (Unity engine): records and prints the XR device asked for; no headset.
namespace UnityEngine.XR
{
    public static class XRSettings
    {
        static bool on;

        public static string loadedDeviceName { get; private set; } = "";

        public static bool enabled
        {
            get => on;
            set
            {
                on = value && loadedDeviceName.Length > 0;   // no device, no XR
                Debug.Log("XRSettings.enabled = " + value + (on == value ? "" : " (no device loaded)"));
            }
        }

        internal static void Reset()
        {
            on = false;
            loadedDeviceName = "";
        }

        public static void LoadDeviceByName(string deviceName)
        {
            // The name takes effect at once here, whereas Unity loads the device on the following
            // frame.
            loadedDeviceName = deviceName ?? "";
            if (loadedDeviceName.Length == 0) on = false;
            Debug.Log("XRSettings.LoadDeviceByName(\"" + loadedDeviceName + "\")");
        }
    }

    public static class InputTracking
    {
        public static void Recenter() => Debug.Log("Recenter");
    }
}
