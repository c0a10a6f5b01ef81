// Stand-in for Addressables and its operation handles (engine substitute for running the scripts outside Unity).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.U2D;

namespace UnityEngine.AddressableAssets
{
    // Loads by address from the project's Assets folder copied beside the binaries; GameObject
    // addresses are the prefabs the host registered.
    public static class Addressables
    {
        private static readonly Dictionary<string, GameObject> prefabs = new();
        private static int generation;

        public static string AssetsRoot { get; set; } = Path.Combine(AppContext.BaseDirectory, "Assets");

        public static void RegisterPrefab(string key, GameObject prefab) => prefabs[key] = prefab;

        // Completes on a later frame, on the main loop; an unknown key or wrong type fails the task.
        public static AsyncOperationHandle<TObject> LoadAssetAsync<TObject>(object key)
        {
            var source = new TaskCompletionSource<TObject>();
            int started = generation;
            Engine.Post(() =>
            {
                if (started != generation) return;
                try
                {
                    source.SetResult(LoadAssetNow<TObject>(key));
                }
                catch (Exception e)
                {
                    source.SetException(e);
                }
            });
            return new AsyncOperationHandle<TObject>(source.Task);
        }

        // For the host: the same lookup done at once, as the editor assigns assets in the inspector.
        public static TObject LoadAssetNow<TObject>(object key)
        {
            string address = key?.ToString() ?? "";
            Type type = typeof(TObject);
            if (type == typeof(GameObject))
            {
                if (prefabs.TryGetValue(address, out var prefab) && prefab)
                    return (TObject)(object)prefab;
                throw InvalidKey(address, type);
            }
            string path = Find(address, type) ?? throw InvalidKey(address, type);
            // Every call reads the file again and returns a new object, while Addressables hands
            // back the same loaded asset for a key until it is released.
            return (TObject)(object)Read(path, type);
        }

        // Engine reset hook: loads still in flight are dropped; registered prefabs stay.
        internal static void Clear() => generation++;

        // "Assets/X/Y" -> <root>/X/Y.
        internal static string PathOf(string projectPath)
        {
            string relative = projectPath.Replace('\\', '/').TrimEnd('/');
            if (relative == "Assets") return AssetsRoot;
            if (relative.StartsWith("Assets/")) relative = relative.Substring("Assets/".Length);
            return Path.Combine(AssetsRoot, relative.Replace('/', Path.DirectorySeparatorChar));
        }

        private static Exception InvalidKey(string key, Type type) =>
            new InvalidOperationException($"InvalidKeyException: no asset found for Key={key} of Type={type.FullName}");

        private static string Find(string key, Type type)
        {
            if (key.Length == 0 || !Directory.Exists(AssetsRoot)) return null;
            if (key.Contains('/'))
            {
                string path = PathOf(key);
                if (File.Exists(path)) return Fits(path, type) ? path : null;
                string folder = Path.GetDirectoryName(path);
                return Directory.Exists(folder) ? Match(Directory.EnumerateFiles(folder), Path.GetFileName(path), type) : null;
            }
            return Match(Directory.EnumerateFiles(AssetsRoot, "*", SearchOption.AllDirectories), key, type);
        }

        private static string Match(IEnumerable<string> files, string nameWithoutExtension, Type type) =>
            files.Where(f => Path.GetFileNameWithoutExtension(f) == nameWithoutExtension && Fits(f, type))
                .OrderBy(f => f, StringComparer.Ordinal).FirstOrDefault();

        private static bool Fits(string path, Type type)
        {
            switch (Path.GetExtension(path).ToLowerInvariant())
            {
                case ".json": case ".csv": case ".txt": return type.IsAssignableFrom(typeof(TextAsset));
                case ".png": return type == typeof(Sprite) || type.IsAssignableFrom(typeof(Texture2D));
                case ".spriteatlasv2": case ".spriteatlas": return type.IsAssignableFrom(typeof(SpriteAtlas));
                case ".wav": return type.IsAssignableFrom(typeof(AudioClip));
                default: return false;
            }
        }

        private static Object Read(string path, Type type)
        {
            string name = Path.GetFileNameWithoutExtension(path);
            switch (Path.GetExtension(path).ToLowerInvariant())
            {
                case ".png":
                    var texture = Texture2D.FromFile(path);
                    return type == typeof(Sprite) ? new Sprite(texture, name) : texture;
                case ".wav":
                    return AudioClip.FromFile(path);
                case ".spriteatlasv2": case ".spriteatlas":
                    return SpriteAtlas.FromFile(path);
                default:
                    return new TextAsset(File.ReadAllText(path)) { name = name };
            }
        }
    }
}

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public struct AsyncOperationHandle<TObject>
    {
        private readonly Operation operation;

        internal AsyncOperationHandle(System.Threading.Tasks.Task<TObject> task)
        {
            operation = new Operation { Task = task };
        }

        public System.Threading.Tasks.Task<TObject> Task => operation?.Task;

        public TObject Result => operation != null && operation.Task.IsCompletedSuccessfully ? operation.Task.Result : default;

        // Assets are plain managed objects, so releasing only ends the handle's validity.
        public void Release()
        {
            if (operation == null || operation.Released)
                throw new InvalidOperationException("Attempting to release an invalid operation handle");
            operation.Released = true;
        }

        private sealed class Operation
        {
            public System.Threading.Tasks.Task<TObject> Task;
            public bool Released;
        }
    }
}
