using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace Features.Loading
{
    /// <summary>
    /// Caches Addressable prefabs as instantiated components keyed by asset key. Keys are
    /// remembered in load order so that the most recent ones can be dropped once the count passes
    /// the capacity.
    /// </summary>
    public class ObjectLoader<T> where T : Component
    {
        protected int maxCapacity;
        protected Transform parent;

        protected Dictionary<string, T> loaded = new();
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
        /// Two overlapping calls for the same uncached key both load, and the second Add throws on
        /// the duplicate key.
        /// </summary>
        public virtual async Task<T> GetAsset(string assetKey)
        {
            if (!loaded.ContainsKey(assetKey))
            {
                loaded.Add(assetKey, await Load(assetKey));
            }

            return loaded[assetKey];
        }

        protected virtual async Task<T> Load(string assetKey)
        {
            // Eviction starts only once more than maxCapacity keys are recorded. It then pops the
            // newest maxCapacity / 2 keys, so with 50 it drops 25 once 51 are held.
            if (last.Count > maxCapacity)
            {
                for (int i = maxCapacity / 2, j = 0; j < i; j++)
                    loaded.Remove(last.Pop());
            }

            var handle = Addressables.LoadAssetAsync<GameObject>(assetKey);
            // Each call creates a new instance under parent. An evicted key is loaded and
            // instantiated again on its next request.
            var go = Object.Instantiate(await handle.Task, this.parent);
            handles.Enqueue(handle);
            last.Push(assetKey);
            return go.GetComponent<T>();
        }

        /// <summary>
        /// Handles are released, but instances already created stay in the scene.
        /// </summary>
        public void Clear()
        {
            loaded.Clear();
            while (handles.Count > 0)
                handles.Dequeue().Release();
        }
    }
}
