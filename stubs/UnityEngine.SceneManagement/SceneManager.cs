// Stand-in for UnityEngine.SceneManagement: scenes are loaded by name through the builders that assets/ registers.
// A Single load destroys what is not kept by DontDestroyOnLoad; Additive adds. Loads happen at the end of the frame.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        static readonly Dictionary<string, Action> Builders = new Dictionary<string, Action>();
        static readonly List<(string Name, LoadSceneMode Mode, AsyncOperation Operation)> Pending = new List<(string, LoadSceneMode, AsyncOperation)>();
        static Scene ActiveScene;

        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        /** Stand-in only: assets/ registers the builder of each scene by the scene's name. */
        public static void RegisterScene(string sceneName, Action build)
        {
            Builders[sceneName] = build;
        }

        public static bool IsRegistered(string sceneName)
        {
            return sceneName != null && Builders.ContainsKey(sceneName);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            return LoadSceneAsync(sceneName, LoadSceneMode.Single);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            return Queue(sceneName, mode);
        }

        static AsyncOperation Queue(string sceneName, LoadSceneMode mode)
        {
            if (!IsRegistered(sceneName))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings");
                return null;
            }
            AsyncOperation operation = new AsyncOperation();
            Pending.Add((sceneName, mode, operation));
            return operation;
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            foreach (GameObject go in Engine.SceneObjects.Where(g => g.SceneName == sceneName && !g.DontDestroy && g.transform.parent == null).ToArray())
            {
                Object.Destroy(go);
            }
            AsyncOperation operation = new AsyncOperation();
            operation.Complete();
            return operation;
        }

        /** Loads a scene at once (player/ and the tests start the first scene this way). */
        public static void LoadSceneNow(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            if (mode == LoadSceneMode.Single)
            {
                Engine.UnloadScene();
            }
            int first = Engine.SceneObjects.Count;
            using (Engine.LoadingScope())
            {
                Builders[sceneName]();
            }
            foreach (GameObject go in Engine.SceneObjects.Skip(first))
            {
                go.SceneName ??= sceneName;
            }
            Scene scene = new Scene { name = sceneName };
            if (mode == LoadSceneMode.Single)
            {
                ActiveScene = scene;
            }
            sceneLoaded?.Invoke(scene, mode);
        }

        internal static void ProcessLoads()
        {
            while (Pending.Count > 0)
            {
                var next = Pending[0];
                Pending.RemoveAt(0);
                LoadSceneNow(next.Name, next.Mode);
                next.Operation.Complete();
            }
        }

        internal static void Reset()
        {
            Pending.Clear();
            ActiveScene = default;
        }
    }
}
