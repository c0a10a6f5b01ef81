/*
 * Switches music to its serialized track whenever the view updates, and requests the track it
 * replaced again when the component is disabled.
 */
using Features.Modules;
using UnityEngine;

namespace Features.Audio {
    
    public sealed class BgmChanger : ModuleProvider<AudioModule>{
        [SerializeField] private Sounds music;
        private Sounds last;
        protected override void UpdateView(){
            base.UpdateView();
            
            // Read before switching, because PlayMusic updates CurrentMusic once the new clip has
            // loaded.
            last = module.Model.CurrentMusic;
            module.Model.PlayMusic(music);
        }

        private void OnDisable(){
            module.Model.PlayMusic(last);
        }
    }
}
