// Stand-in for Unity's SceneManager, Scene, LoadSceneMode (UnityEngine.SceneManagement) and AsyncOperation (UnityEngine), written for this game's calls.
using System;

namespace UnityEngine
{
    // Done when the scene load it stands for has happened (at the end of the frame it was asked in).
    public class AsyncOperation : YieldInstruction
    {
        Action<AsyncOperation> done;

        public bool isDone { get; private set; }

        // A handler added after the operation is done runs at once.
        public event Action<AsyncOperation> completed
        {
            add
            {
                if (isDone) value(this);
                else done += value;
            }
            remove => done -= value;
        }

        internal void Done()
        {
            isDone = true;
            done?.Invoke(this);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    public struct Scene
    {
        public string name { get; internal set; }
        public bool isLoaded => UnityHost.loadedScenes.Contains(name);
    }

    // Scenes are the ones registered with UnityHost.RegisterScene.
    public static class SceneManager
    {
        public static void LoadScene(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);

        public static void LoadScene(string sceneName, LoadSceneMode mode) => LoadSceneAsync(sceneName, mode);

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            if (!UnityHost.IsScene(sceneName))
            {
                Debug.LogError($"Scene '{sceneName}' couldn't be loaded because it has not been added to the build settings");
                return null;
            }
            var op = new AsyncOperation();
            UnityHost.loads.Add((sceneName, mode, op));
            return op;
        }

        public static Scene GetSceneByName(string name) => new Scene { name = name };
    }
}
