using System;
using System.Collections.Generic;

namespace Features.Modules
{ 
    public class World
    {
        /// <summary>
        /// Keyed by the type's short name, so two module types with the same name in different
        /// namespaces collide.
        /// </summary>
        protected Dictionary<string, AbstractModule> modules = new Dictionary<string, AbstractModule>();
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
        /// <summary>
        /// async void: the caller cannot await it, and the module becomes visible to Has and Get
        /// only after Initialize completes.
        /// </summary>
        public async void Add<T>() where T : AbstractModule, new()
        {
            // A repeated Add does not create a second instance; it resets the existing one.
            if(Has<T>()){
                modules[typeof(T).Name].Reset();
                return;
            }
            T module = new T();

            await module.Initialize(this);
            
            // Added after initialization, so a second Add of the same type during that await also
            // creates one, and this Add would then throw on the duplicate key.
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
            // Disposes every module but leaves them in the dictionary.
            foreach (var module in modules)
            {
                module.Value.Dispose();
            }
        }
        public T Get<T>() where T : AbstractModule
        {
            string name = typeof(T).Name;

            // Returns null when the module is absent or still initializing.
            return modules.ContainsKey(name) ? (T)modules[typeof(T).Name] : default;
        }
        public void Dispose()
        {
            RemoveAll();
        }
    }
}
