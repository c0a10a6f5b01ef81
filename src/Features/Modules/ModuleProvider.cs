/*
 * Base for components that wait for modules in Core and then refresh their view. Start runs Load,
 * which polls every 0.1 s until the module type is registered. World registers a module only after
 * its initialization finishes, so the returned module is ready. UpdateView runs after loading if
 * the object is active, and again on each later OnEnable.
 */
using UnityEngine;

namespace Features.Modules {
    public abstract class ModuleProvider<T> : MonoBehaviour where T:AbstractModule
    {
        protected  T module;

        protected virtual void OnEnable()
        {
            if(module != null){
                UpdateView();
            }
        }
        protected  virtual void UpdateView(){}   
        protected virtual void Start()
        {
            Load();
        }
        protected virtual async void Load(){

            module = await LoadModule<T>();
            OnModuleInited();
            
            // Disabled or destroyed meanwhile: the next OnEnable updates the view instead.
            if(isActiveAndEnabled) UpdateView();
        }
        protected virtual async Awaitable<T1> LoadModule<T1>() where T1 : AbstractModule{
            while(!Core.Has<T1>())
                await Awaitable.WaitForSecondsAsync(0.1f);

            return Core.Get<T1>();
        }

        protected virtual void OnModuleInited(){}
        protected virtual void OnModuleDispose(){}

        protected virtual void OnDestroy(){
            module = null;
            OnModuleDispose();
        }

    }

    public abstract class ModuleProvider<T1,T2> : ModuleProvider<T1> where T1 : AbstractModule where T2 : AbstractModule{
        protected T2 secondModule;

        /// <summary>
        /// The second module loads before the base Load, so UpdateView waits until both are set.
        /// The three-module version puts its third module in front of this chain.
        /// </summary>
        protected override async void Load(){
            secondModule = await LoadModule<T2>();
            base.Load();
        }
    }
    
// если понадобится больше модулей - надо будет добавить еще
// но сомневаюсь что их будет больше трех
    public abstract class ModuleProvider<T1,T2,T3>: ModuleProvider<T1,T2> where T1 : AbstractModule where T2 : AbstractModule where T3 : AbstractModule{
        protected T3 thirdModule;

        protected override async void Load(){
            thirdModule = await LoadModule<T3>();
            base.Load();
        }
    }
}
