// Stand-in for Unity's SceneManager and Scene (UnityEngine.SceneManagement): loads take effect at the end of the frame
// (scene objects destroyed, active scene renamed, the host's builder for that name run; see Host.RegisterScene).
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() { return new Scene { name = Host.activeScene }; }
        public static void LoadScene(string sceneName) { Host.RequestScene(sceneName, null); }
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            var op = new AsyncOperation();
            Host.RequestScene(sceneName, op);
            return op;
        }
    }
}
