// Stand-in for UnityEngine.SceneManagement and AsyncOperation (engine substitute for running the scripts outside Unity).
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        public bool allowSceneActivation { get; set; } = true;
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        internal int handle;
        public int buildIndex { get; internal set; }
        public string name { get; internal set; }
    }

    /// <summary>
    /// The host registers each build index with a name and a builder. A load destroys every root
    /// object not kept by DontDestroyOnLoad, builds the new scene, makes it active and raises sceneLoaded.
    /// </summary>
    public static class SceneManager
    {
        internal const int DontDestroyHandle = -1;
        private static readonly Dictionary<int, (string name, Action build)> registry = new();
        private static readonly List<(AsyncOperation operation, int index)> loads = new();
        private static Scene active;
        private static int nextHandle;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        internal static int ActiveHandle => active.handle;

        public static void Register(int buildIndex, string name, Action build) => registry[buildIndex] = (name, build);

        public static Scene GetActiveScene() => active;

        /// <summary>
        /// Loads at once, before returning; Unity's LoadScene finishes only in the next frame.
        /// </summary>
        public static void LoadScene(int buildIndex) => Activate(buildIndex);

        /// <summary>Progress rises to 0.9 over a few frames, then waits for allowSceneActivation.</summary>
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            foreach (var entry in registry)
                if (entry.Value.name == sceneName)
                {
                    var operation = new AsyncOperation();
                    loads.Add((operation, entry.Key));
                    return operation;
                }
            Debug.LogError($"Scene '{sceneName}' couldn't be loaded because it has not been added to the build settings");
            return null;
        }

        internal static void Update()
        {
            if (loads.Count == 0) return;
            var (operation, index) = loads[0];
            // Only the first queued load moves, by 0.3 per Update, so it reaches 0.9 on the third
            // call and switches scenes on a later one; Unity's progress follows the real load.
            if (operation.progress < 0.9f)
                operation.progress = Math.Min(0.9f, operation.progress + 0.3f);
            else if (operation.allowSceneActivation)
            {
                loads.RemoveAt(0);
                Activate(index);
                operation.progress = 1f;
                operation.isDone = true;
            }
        }

        private static void Activate(int buildIndex)
        {
            foreach (var root in Engine.roots.ToArray())
                if (root.sceneHandle != DontDestroyHandle) Engine.DestroyNow(root);
            var (name, build) = registry[buildIndex];
            active = new Scene { handle = ++nextHandle, buildIndex = buildIndex, name = name };
            var before = new HashSet<GameObject>(Engine.roots);
            using (Engine.Deferred()) build();
            foreach (var root in Engine.roots.ToArray())
                if (!before.Contains(root)) Engine.Activate(root);
            sceneLoaded?.Invoke(active, LoadSceneMode.Single);
        }

        internal static void Clear()
        {
            sceneLoaded = null;
            loads.Clear();
            active = new Scene { handle = ++nextHandle, buildIndex = -1, name = "" };
        }
    }
}
