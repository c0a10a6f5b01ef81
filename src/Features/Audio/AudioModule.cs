/*
 * Module that owns the SoundModel. Load polls every 0.1 s until the AudioManager singleton exists
 * and then binds the model to it. Dispose also disposes the model, which saves the volume
 * settings.
 */
using Features.Modules;
using UnityEngine;

namespace Features.Audio {
    public sealed class AudioModule : AbstractModule
    {
        public SoundModel Model{get; private set;}
        
        private AudioManager audioManager;

        protected override void CreateModule(){
            Model = new SoundModel();
        }

        protected override async Awaitable Load(){
            while(AudioManager.Instance == null)
                await Awaitable.WaitForSecondsAsync(0.1f);

            audioManager = AudioManager.Instance;

            Model.Init(audioManager);
        }

        public override void Dispose(){
            base.Dispose();
            Model.Dispose();
        }
    }
}
