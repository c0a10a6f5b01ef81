/*
 * Persistent bootstrap object that owns the single World. It registers the UI, audio and
 * localization modules at startup, and the level module whenever the scene with build index 1
 * loads. Static Has and Get let any component query the world. Duplicates destroy themselves, and
 * only the first instance disposes the world.
 */
using Features.Audio;
using Features.Level;
using Features.Localization;
using Features.UI;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Features.Modules
{
    public sealed class Core : MonoBehaviour
    {
        private static Core instance;
        public static World World{ get; private set; }

        private void Awake(){
            if(instance == null){
                instance = this;
                World =  new World(this);

                Setup();

                DontDestroyOnLoad(gameObject);
                
                SceneManager.sceneLoaded += OnLoad;
            }else{
                Destroy(gameObject);
            }
        }
        private void Setup(){
            World.Add<UiModule>();
            World.Add<AudioModule>();
            World.Add<LocModule>();
        }
        public static bool Has<T>() where T : AbstractModule{
            return World.Has<T>();
        }
        public static T Get<T>() where T:AbstractModule{
            return World.Get<T>();
        }
        private void OnLoad(Scene scene, LoadSceneMode mode){
            if(scene.buildIndex == 1){
                // On later loads World finds the module already registered and resets it instead
                // of creating another.
                World.Add<LevelModule>();
            }
        }
        private void OnDestroy(){
            if(instance == this){
                SceneManager.sceneLoaded -= OnLoad;
                World.Dispose();
            }
        }
    }
}
