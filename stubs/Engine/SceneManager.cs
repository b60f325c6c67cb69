// Stand-in for UnityEngine.SceneManagement (Unity engine): scenes registered by the host, swapped at the end of the frame.
namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene
    {
        internal Scene(string name, int buildIndex) { this.name = name; this.buildIndex = buildIndex; }
        public string name { get; }
        public int buildIndex { get; }
        public bool isLoaded => buildIndex >= 0;
        public bool IsValid() => buildIndex >= 0;
        public override string ToString() => name;
    }

    public static class SceneManager
    {
        public static int sceneCountInBuildSettings => Engine.SceneCount;
        public static Scene GetActiveScene() => Engine.ActiveScene;
        public static void LoadScene(string sceneName) => Engine.RequestScene(Engine.SceneIndex(sceneName), sceneName);
        public static void LoadScene(string sceneName, LoadSceneMode mode) => LoadScene(sceneName);
        public static void LoadScene(int sceneBuildIndex) => Engine.RequestScene(sceneBuildIndex, null);
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) => LoadScene(sceneBuildIndex);
    }
}
