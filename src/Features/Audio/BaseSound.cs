/*
 * Plays its serialized sound as a one-shot through the audio module's model; subclasses choose
 * when Play is called.
 */
using Features.Modules;
using UnityEngine;

namespace Features.Audio {

    public class BaseSound : ModuleProvider<AudioModule> {
        [SerializeField] protected Sounds sound;

        public void Play(){
            module.Model.PlaySound(sound);
        }
        
    }
}
