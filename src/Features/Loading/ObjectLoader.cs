/*
 * Loads Addressable prefabs by key, instantiates each one under an optional parent and caches that
 * instance's T component, so repeat requests return the same object. Overlapping requests for a
 * key share one load task. Each finished load pushes its key on a stack and queues its handle.
 * Past the capacity, half the capacity's worth of the newest keys leave the cache, and Clear
 * releases every queued handle.
 */
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace Features.Loading
{
    public class ObjectLoader<T> where T : Component
    {
        protected int maxCapacity;
        protected Transform parent;

        protected Dictionary<string, T> loaded = new();
        protected Dictionary<string, Task<T>> loading = new();
        protected Stack<string> last = new();
        protected Queue<AsyncOperationHandle<GameObject>> handles = new();

        public ObjectLoader(int capacity = 50, Transform parent = null)
        {
            this.parent = parent;
            maxCapacity = capacity;
        }

        public bool Contains(string key)
        {
            return loaded.ContainsKey(key);
        }

        /// <summary>
        /// Overlapping calls for the same uncached key share one load and one instance.
        /// </summary>
        public virtual async Task<T> GetAsset(string assetKey)
        {
            if (!loaded.ContainsKey(assetKey))
            {
                if (!loading.TryGetValue(assetKey, out var task))
                    loading.Add(assetKey, task = Load(assetKey));
                // The finally clears the in-flight entry whether the load succeeds or fails, so a
                // failed key can be requested again.
                try { loaded[assetKey] = await task; }
                finally { loading.Remove(assetKey); }
            }

            return loaded[assetKey];
        }

        protected virtual async Task<T> Load(string assetKey)
        {
            if (last.Count > maxCapacity)
            {
                // Example: with capacity 50 and 51 stacked keys, 25 are popped and 26 stay
                // tracked.
                for (int i = maxCapacity / 2, j = 0; j < i; j++)
                    loaded.Remove(last.Pop());
            }

            var handle = Addressables.LoadAssetAsync<GameObject>(assetKey);
            // The instance lives in the scene. Removing its key from the cache or calling Clear
            // does not destroy it, and GetComponent returns null if the prefab has no T.
            var go = Object.Instantiate(await handle.Task, this.parent);
            handles.Enqueue(handle);
            last.Push(assetKey);
            return go.GetComponent<T>();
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
