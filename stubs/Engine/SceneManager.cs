// Stand-in for UnityEngine.SceneManagement (Unity engine): scenes registered by the host, swapped at the end of the frame.
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        internal Scene(string name) { this.name = name; }
        public string name { get; }
        public override string ToString() => name;
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() => Engine.ActiveScene;
        public static void LoadScene(string sceneName) => Engine.RequestScene(Engine.SceneIndex(sceneName), sceneName);
        public static void LoadScene(int sceneBuildIndex) => Engine.RequestScene(sceneBuildIndex, null);
    }
}
