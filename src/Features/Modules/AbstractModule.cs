/*
 * Base for modules held by World. Initialize stores the world, builds state synchronously with
 * CreateModule, then awaits the optional asynchronous Load; Reset and Dispose are the hooks World
 * calls on a repeated add and on removal.
 */
using UnityEngine;

namespace Features.Modules {
    public abstract class AbstractModule {
        protected World world;
        protected abstract void CreateModule();
        public virtual async Awaitable Initialize(World world){
            this.world = world;
            CreateModule();
            await Load();
        }
        public virtual void Reset(){}

        protected virtual async Awaitable Load(){}

        public virtual void Dispose(){
            System.GC.SuppressFinalize(this);
        }

    }
}
