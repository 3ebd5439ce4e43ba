// Stand-in for UnityEngine.SceneManagement: scene loads run the scene builders player/ registered with the Engine,
// at the start of the next frame, like Unity.
namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(string sceneName) => Engine.RequestScene(sceneName);
        public static AsyncOperation LoadSceneAsync(string sceneName) => Engine.RequestScene(sceneName);
    }
}
