/*
 * Game-side audio layer over AudioManager that loads clips by Sounds name, caches them, and
 * forwards play and stop requests once each clip is ready. It keeps master, music and effects
 * volumes as linear values and applies them to mixer parameters in decibels. The volumes are read
 * from PlayerPrefs in Init and written back in Dispose. Init must run first: it binds the manager
 * and mixer, and subscribes to scene loads, which stop faded sounds and pick menu or game music.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Features.Loading;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;

namespace Features.Audio {
    public sealed class SoundModel {
        private readonly AssetLoader<AudioClip> loader = new AssetLoader<AudioClip>(50);
        /// <summary>
        /// Clip cache, where a null value marks a load still in progress.
        /// </summary>
        private readonly Dictionary<Sounds, AudioClip> sounds = new Dictionary<Sounds, AudioClip>();
        private float masterVolume;
        private float bgmVolume;
        private float sfxVolume;
        private Sounds currentMusic;
        public float MasterVolume {
            get => masterVolume;
            set{
                masterVolume = value;
                
                audioMixer.SetFloat("masterVolume", ConvertToDecibels(value));
            }
        }
        public float BgmVolume {
            get => bgmVolume;
            set{
                bgmVolume = value;
            
                audioMixer.SetFloat("bgmVolume", ConvertToDecibels(value));
                
            }
        }
        public float SfxVolume {
            get => sfxVolume;
            set{
                sfxVolume = value;
            
                audioMixer.SetFloat("sfxVolume", ConvertToDecibels(value));
                
            }
        } 
        public Sounds CurrentMusic => currentMusic;

        private AudioManager audioManager;
        private AudioMixer audioMixer;
        public void Init(AudioManager audioManager){
            this.audioManager = audioManager;
            audioMixer = audioManager.Mixer;

            currentMusic = Sounds.None;

            LoadSettings();
        }
        private void LoadSettings(){
            MasterVolume = PlayerPrefs.GetFloat("masterVolume", 0.5f);
            BgmVolume = PlayerPrefs.GetFloat("bgmVolume", 0.5f);
            SfxVolume = PlayerPrefs.GetFloat("sfxVolume", 0.5f);

            SceneManager.sceneLoaded += OnLoad;

            // Build index 0 plays menu music and any other index game music; the sceneLoaded
            // handler does the same on later loads.
            PlayMusic((SceneManager.GetActiveScene().buildIndex == 0) ? Sounds.Menu: Sounds.Game);
        }

        /// <summary>
        /// Converts a 0..1 value to decibels as 20·log10(x): 1 gives 0 dB, 0.5 about −6 dB and 0.1
        /// gives −20 dB. Zero or less gives −80 instead of negative infinity.
        /// </summary>
        public float ConvertToDecibels(float linearValue){
            return linearValue > 0 ? Mathf.Log10(linearValue) * 20 : -80;
        }
        private void OnLoad(Scene scene, LoadSceneMode mode){

            StopFadedSound();
            PlayMusic((scene.buildIndex == 0) ? Sounds.Menu: Sounds.Game);
        }

        public void StopMusic(){
            audioManager.StopMusic();
        }
        public void StopFadedSound(){
            audioManager.StopFadedSound();
        }
        public void StopFadedSound(Sounds filename){
            audioManager.StopFadedSound(filename);
        }
        public async void PlayFadedSound(Sounds filename){
            audioManager.PlayFadedSound(await GetAudio(filename), filename);
        }
        public void PlayMusic(){
            audioManager.PlayMusic();
        }
        /// <summary>
        /// A request for the track that is already current is ignored. currentMusic changes only
        /// after the clip has loaded and been handed to the manager.
        /// </summary>
        public async void PlayMusic(Sounds filename){
            if(currentMusic == filename) return;

            audioManager.PlayMusic(await GetAudio(filename));

            currentMusic = filename;
        }
        public async void PlaySound(Sounds id){
            audioManager.PlaySound(await GetAudio(id));
        }

        /// <summary>
        /// The first request for a name stores null and then loads the clip. Requests arriving
        /// meanwhile see null and poll every 100 ms until the clip is stored, so each name is
        /// loaded once.
        /// </summary>
        private async Task<AudioClip> GetAudio(Sounds filename) {
            if(!sounds.ContainsKey(filename)){
                sounds.Add(filename, null);
                
                sounds[filename] = await loader.GetAsset(filename.ToString());
            }
            else if(sounds[filename] == null)
                do
                    await Task.Delay(100);
                while (sounds[filename] == null);

            return sounds[filename];
        }

        private void SaveSettings(){
            PlayerPrefs.SetFloat("masterVolume", masterVolume);
            PlayerPrefs.SetFloat("bgmVolume", bgmVolume);
            PlayerPrefs.SetFloat("sfxVolume", sfxVolume);
        }
        /// <summary>
        /// Unsubscribing here stops later scene loads from reaching a disposed model.
        /// </summary>
        public void Dispose(){
            loader.Clear();

            SceneManager.sceneLoaded -= OnLoad;

            SaveSettings();
        }
    }
}
