// Stand-in for UnityEngine.Application (Unity engine): an Android player whose URL opening and quitting are printed and recorded.
namespace UnityEngine
{
    public enum RuntimePlatform
    {
        IPhonePlayer = 8, Android = 11
    }

    public enum SystemLanguage
    {
        English = 10, Italian = 21
    }

    public static class Application
    {
        /// <summary>
        /// Always Android here, whatever machine runs it; Unity reports the real platform.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static bool isEditor => false;
        public static string persistentDataPath => Engine.DataPath;
        public static SystemLanguage systemLanguage => Engine.SystemLanguage;
        public static int targetFrameRate { get; set; } = -1;

        public static void OpenURL(string url)
        {
            lock (Engine.OpenedUrls) Engine.OpenedUrls.Add(url);
            Engine.WriteLine("OpenURL: " + url, null);
        }

        public static void Quit()
        {
            Engine.QuitCalled = true;
            Engine.WriteLine("Quit", null);
        }
    }
}
