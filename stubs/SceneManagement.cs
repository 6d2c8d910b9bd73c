// Stand-in for Unity's scene loading (UnityEngine.SceneManagement): a load takes effect at the start
// of the next frame, destroying the old scene's objects that are not kept across loads.
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        internal static Scene active = new Scene { name = "" };
        static string pending;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static void LoadScene(string sceneName) => pending = sceneName;

        internal static void Load()
        {
            if (pending == null) return;
            foreach (var g in Engine.roots.Where(g => g.sceneName != Engine.Kept).ToList()) Engine.DestroyNow(g);
            active = new Scene { name = pending };
            pending = null;
            sceneLoaded?.Invoke(active, LoadSceneMode.Single);
        }
    }
}
