/*
 * Caches Addressable assets of one type by key and joins concurrent requests for a key onto one
 * load task. Each finished load pushes its key on a stack and queues its handle. When a load
 * starts with more keys stacked than the capacity, half the capacity's worth of the newest keys
 * leave the cache. Clear empties the cache and releases every queued handle.
 */
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace Features.Loading
{
    public class AssetLoader<T> where T : Object
    {
        protected int maxCapacity;

        protected Dictionary<string, T> loaded = new();
        protected Dictionary<string, Task<T>> loading = new();
        /// <summary>
        /// Newest key on top, so eviction removes the most recently loaded entries first.
        /// </summary>
        protected Stack<string> last = new();
        protected Queue<UnityEngine.ResourceManagement.AsyncOperations.AsyncOperationHandle<T>> handles = new();

        public AssetLoader(int capacity = 50) { maxCapacity = capacity; }

        public bool Contains(string key)
        {
            return loaded.ContainsKey(key);
        }

        /// <summary>
        /// Concurrent requests for the same missing key share one load.
        /// </summary>
        public virtual async Task<T> GetAsset(string assetKey)
        {
            if (!loaded.ContainsKey(assetKey))
            {
                if (!loading.TryGetValue(assetKey, out var task))
                    loading.Add(assetKey, task = Load(assetKey));
                // The finally drops the in-flight entry even when the load throws, so a later call
                // starts a new load instead of reusing the faulted task.
                try { loaded[assetKey] = await task; }
                finally { loading.Remove(assetKey); }
            }

            return loaded[assetKey];
        }

        protected virtual async Task<T> Load(string assetKey)
        {
            if (last.Count > maxCapacity)
            {
                // Example: with capacity 50 and 51 stacked keys, 25 are popped and 26 remain.
                // Their handles stay queued until Clear.
                for (int i = maxCapacity / 2, j = 0; j < i; j++)
                    loaded.Remove(last.Pop());
            }

            var handle = Addressables.LoadAssetAsync<T>(assetKey);
            var asset = await handle.Task;
            handles.Enqueue(handle);
            last.Push(assetKey);
            return asset;
        }

        public void Clear()
        {
            loaded.Clear();
            last.Clear();
            while (handles.Count > 0)
                handles.Dequeue().Release();
        }
    }
}
