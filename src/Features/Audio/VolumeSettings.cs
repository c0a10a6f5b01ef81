/*
 * Binds three sliders to the master, music and effects volumes in the audio module's model. Once
 * the module is initialised the sliders take the model's values, and each slider change writes
 * straight back to the model. Listeners are added in UpdateView and removed when the component is
 * disabled.
 */
using Features.Modules;
using UnityEngine;
using UnityEngine.UI;

namespace Features.Audio
{
    public sealed class VolumeSettings: ModuleProvider<AudioModule>
    {
        [SerializeField] private Slider masterSlider;
        [SerializeField] private Slider musicSlider;
        [SerializeField] private Slider sfxSlider;
        protected override void OnModuleInited()
        {
            base.OnModuleInited();
            this.masterSlider.value = this.module.Model.MasterVolume;
            this.musicSlider.value = this.module.Model.BgmVolume;
            this.sfxSlider.value = this.module.Model.SfxVolume;
        }

        protected override void UpdateView()
        {
            base.UpdateView();
            this.masterSlider.onValueChanged.AddListener(SetMasterVolume);
            this.musicSlider.onValueChanged.AddListener(SetMusicVolume);
            this.sfxSlider.onValueChanged.AddListener(SetSFXVolume);
        }
        
        
        public void SetMasterVolume(float volume)
        {
            // No clamping here; the model receives whatever value the slider's configured range
            // allows.
            this.module.Model.MasterVolume = volume;
        }
        
        public void SetMusicVolume(float volume)
        {
            this.module.Model.BgmVolume = volume;
        }
        
        public void SetSFXVolume(float volume)
        {
            this.module.Model.SfxVolume = volume;
        }
        
        
        private void OnDisable()
        {
            // Method-group delegates with the same target and method compare equal, so these calls
            // match the listeners added in UpdateView.
            this.masterSlider.onValueChanged.RemoveListener(SetMasterVolume);
            this.musicSlider.onValueChanged.RemoveListener(SetMusicVolume);
            this.sfxSlider.onValueChanged.RemoveListener(SetSFXVolume);
        }
        
    }
}
