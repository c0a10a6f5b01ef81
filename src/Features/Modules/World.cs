/*
 * Registry of modules keyed by the short name of their type, so namespaces play no part in the
 * key. Add creates and initializes a module and registers it only when Initialize finishes. Until
 * then Has and Get report it absent, and a repeated Add is ignored. Adding an already registered
 * type calls its Reset instead. Remove and RemoveAll dispose each module before dropping it.
 */
using System;
using System.Collections.Generic;

namespace Features.Modules
{ 
    public class World
    {
        protected Dictionary<string, AbstractModule> modules = new Dictionary<string, AbstractModule>();
        private readonly HashSet<string> initializing = new HashSet<string>();
        public IReadOnlyDictionary<string, AbstractModule> Modules => modules;

        public Core Behaviour { get; private set; }
        public World(Core behaviour)
        {
            Behaviour = behaviour;
        }
        public bool Has <T>()
        {
            return modules.ContainsKey(typeof(T).Name);
        }
        public async void Add<T>() where T : AbstractModule, new()
        {
            if(Has<T>()){
                modules[typeof(T).Name].Reset();
                return;
            }
            // A second Add of the same type while the first initializes is ignored.
            if(!initializing.Add(typeof(T).Name)) return;
            T module = new T();

            // If Initialize throws, the flag is still cleared and the module is not registered, so
            // a later Add tries again.
            try { await module.Initialize(this); }
            finally { initializing.Remove(typeof(T).Name); }
            modules.Add(typeof(T).Name, module);
        }
        public void Remove<T>()where T : AbstractModule
        {
            string name = typeof(T).Name;
            if(modules.ContainsKey(name)){
                modules[name].Dispose();
                modules.Remove(name);
            }
        }
        public void RemoveAll()
        {
            // Disposes every module and unregisters it.
            foreach (var module in modules)
            {
                module.Value.Dispose();
            }
            modules.Clear();
        }
        public T Get<T>() where T : AbstractModule
        {
            string name = typeof(T).Name;

            // Returns null when the type is not registered.
            return modules.ContainsKey(name) ? (T)modules[name] : default;
        }
        public void Dispose()
        {
            RemoveAll();
        }
    }
}
