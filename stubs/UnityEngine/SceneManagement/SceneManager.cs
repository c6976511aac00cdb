// Stand-in for the Unity engine's SceneManager, Scene and LoadSceneMode (UnityEngine.SceneManagement): no scene
// files; LoadScene is carried out by the Engine loop at the end of the frame (it runs Engine.SceneBuilders[name]),
// then sceneLoaded is raised.
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1
    }

    public static class SceneManager
    {
        static Scene s_Active = new Scene { name = "" };

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() => s_Active;

        public static void LoadScene(string sceneName) => Engine.RequestScene(sceneName);

        internal static void SetActive(string name) => s_Active = new Scene { name = name };

        internal static void RaiseLoaded() => sceneLoaded?.Invoke(s_Active, LoadSceneMode.Single);

        internal static void Reset() => s_Active = new Scene { name = "" };
    }
}
