// Stand-in for UnityEngine.AndroidJavaClass/AndroidJavaObject (Unity engine): answers only the activity calls the scripts make.
namespace UnityEngine
{
    public class AndroidJavaObject
    {
        readonly string className;
        public AndroidJavaObject(string className, params object[] args) { this.className = className; }

        public T GetStatic<T>(string fieldName)
        {
            if (fieldName == "currentActivity" && typeof(T) == typeof(AndroidJavaObject))
                return (T)(object)new AndroidJavaObject("com.unity3d.player.UnityPlayerActivity");
            Debug.LogWarning("AndroidJavaObject: " + className + "." + fieldName + " is not available in the stand-in");
            return default;
        }

        public T Call<T>(string methodName, params object[] args)
        {
            if (methodName == "moveTaskToBack")
            {
                Debug.Log("Android: moveTaskToBack, the app goes to the background");
                Engine.SetPaused(true);
                return typeof(T) == typeof(bool) ? (T)(object)true : default;
            }
            // Any other method only logs a warning and returns default here; Unity calls the named
            // Java method over JNI.
            Debug.LogWarning("AndroidJavaObject: " + className + "." + methodName + " is not available in the stand-in");
            return default;
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
