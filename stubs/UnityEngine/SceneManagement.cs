// Stand-in for the Unity engine (not Unity's code): scene loading. Scenes are not shipped: the host
// program registers a loader that builds a scene's objects from its name.
using System;
using UnityEngine.Events;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        public bool allowSceneActivation = true;
        public bool isDone { get; internal set; }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public enum LoadSceneMode { Single }

    public static class SceneManager
    {
        static string pendingScene;
        static AsyncOperation pendingOperation;
        static Scene activeScene;

        /// <summary>Builds the objects of the named scene; set by the host program.</summary>
        public static Action<string> sceneLoader;
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() => activeScene;

        public static void LoadScene(string sceneName)
        {
            pendingScene = sceneName;
        }
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            LoadScene(sceneName);
            return pendingOperation = new AsyncOperation();
        }

        internal static void Reset()
        {
            pendingScene = null;
            pendingOperation = null;
            sceneLoaded = null;
        }

        /// <summary>Runs at the end of the frame in which a load was asked for: every object that
        /// DontDestroyOnLoad did not keep is destroyed, the loader builds the scene and sceneLoaded
        /// is raised.</summary>
        internal static void RunPendingLoad()
        {
            if (pendingScene == null) return;
            string sceneName = pendingScene;
            AsyncOperation operation = pendingOperation;
            pendingScene = null;
            pendingOperation = null;
            foreach (GameObject go in GameObject.all.ToArray())
                if (Object.Alive(go) && go.transform.parent == null && !go.keptOnLoad) go.DestroyNow();
            activeScene = new Scene { name = sceneName };
            Time.LevelLoaded();
            sceneLoader?.Invoke(sceneName);
            if (operation != null) operation.isDone = true;
            sceneLoaded?.Invoke(activeScene, LoadSceneMode.Single);
        }
    }
}
