/*
 * Plays game audio from one persistent object: background music on a single source with
 * curve-shaped fades and cross-fades, looping faded sounds on a pool of extra sources, and
 * one-shot effects. All fades are coroutines driven by FadeEffect on unscaled time. Each
 * CoroutineWrap pairs a source with the coroutine currently changing it, so a new fade stops the
 * old one before starting. Looping sounds stay in a dictionary keyed by Sounds until their
 * fade-out ends, which returns the source to a free queue for reuse.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

namespace Features.Audio {
    /// <summary>
    /// Ties an AudioSource to the coroutine now changing its volume. InExit is set while a looping
    /// sound waits for or runs its fade-out, and is cleared at the end of that fade-out or when a
    /// replay cancels it.
    /// </summary>
    public class CoroutineWrap {
        public Coroutine Coroutine;
        public AudioSource Source;
        public bool InExit;
        public CoroutineWrap(AudioSource audioSource){
            Source = audioSource;
        }
    }

    [RequireComponent(typeof(AudioSource))]
    public sealed class AudioManager : MonoBehaviour
    {
        [SerializeField] private AnimationCurve animationCurve;
        [SerializeField][Range(0.1f,3.0f)] private float crossTime = 1.0f;
        /// <summary>
        /// The 0.5 s realtime wait before each looping-sound fade-out; each fade-out waits on its own
        /// copy.
        /// </summary>
        private WaitForSecondsRealtime delay = new WaitForSecondsRealtime(0.5f);
        [SerializeField] private AudioSource bgmSource;
        private Dictionary<Sounds, CoroutineWrap> playing = new Dictionary<Sounds, CoroutineWrap>();
        private List<CoroutineWrap> fadePool = new List<CoroutineWrap>();

        [SerializeField] private AudioSource sfxSource;
        [SerializeField] private AudioSource fadedSfxSource;
        [SerializeField] private AudioMixer mixer;
        public AudioMixer Mixer => mixer;
        [SerializeField] private AudioMixerGroup sfxMixerGroup;
        /// <summary>
        /// Free wraps for looping sounds. It starts with the wrap for fadedSfxSource, and wraps
        /// made by GetFreeSource join it after their first fade-out.
        /// </summary>
        private Queue<CoroutineWrap> fadeQueue;
        private GameObject fadedSourceGm;
        private CoroutineWrap bgm;
        private AudioClip targetBgm;
        private bool bgmStop;

        private float sfxCrossTime = 0.5f;
        public static AudioManager Instance { get; private set; }
        /// <summary>
        /// A second manager destroys its own object, so Instance keeps pointing at the first one.
        /// Sources start at volume 0 because every fade begins from the current volume, so the
        /// first fade-in rises from silence.
        /// </summary>
        private void Awake()
        {
            if(Instance != null){
                Destroy(gameObject);
                return;
            }

            Instance = this;
            DontDestroyOnLoad(this);

            bgmSource.volume = 0;
            fadedSfxSource.volume = 0;
            fadedSourceGm = fadedSfxSource.gameObject;

            fadePool.Add(new CoroutineWrap(fadedSfxSource));
            
            fadeQueue = new Queue<CoroutineWrap>(fadePool);

            bgm = new CoroutineWrap(bgmSource);
        }

        #region Bgm

        public void StopMusic(){
            bgmStop = true;
            if(bgm.Coroutine != null) StopCoroutine(bgm.Coroutine);

            bgm.Coroutine = StartCoroutine(FadeOut(bgm, crossTime));
        }

        public void PlayMusic(){
            bgmStop = false;
            if(bgm.Coroutine != null) StopCoroutine(bgm.Coroutine);

            bgmSource.clip = targetBgm;
            bgm.Coroutine = StartCoroutine(FadeIn(bgm, crossTime));
        }
        public void PlayMusic(AudioClip clip){
            targetBgm = clip;
            // While music is stopped, the new clip is only remembered, and PlayMusic() later plays
            // it.
            if(bgmStop) return;
            if(bgm.Coroutine != null) StopCoroutine(bgm.Coroutine);

            bgm.Coroutine = StartCoroutine(CrossVolume(clip, bgm, crossTime));
        }
        
        private IEnumerator FadeOut(CoroutineWrap cor, float duration, WaitForSecondsRealtime delay = null){
            if(delay != null) yield return delay;

            yield return FadeEffect(cor.Source.volume,0.0f, cor.Source, duration);

            cor.Source.Stop();
            cor.Source.clip = null;
            cor.Coroutine = null;
        }
        private IEnumerator FadeIn(CoroutineWrap cor, float duration){
            if(!cor.Source.isPlaying) cor.Source.Play();

            yield return FadeEffect(cor.Source.volume,1.0f, cor.Source, duration);
            cor.Coroutine = null;
        }
        /// <summary>
        /// Fades out first only if something is playing, then swaps the clip and fades in. A change
        /// can therefore take twice the duration, 2 s at the default crossTime of 1.
        /// </summary>
        private IEnumerator CrossVolume(AudioClip clip, CoroutineWrap cor, float duration){
            if(cor.Source.isPlaying){
                yield return FadeEffect(cor.Source.volume,0.0f, cor.Source, duration);
            }
            cor.Source.clip = clip;
            cor.Source.Play();
            yield return FadeEffect(cor.Source.volume,1.0f, cor.Source, duration);
            cor.Coroutine = null;
        }
        /// <summary>
        /// Lerps between the two volumes through the curve each frame. For crossTime 1 and a start
        /// of 0, half a second in gives Lerp(0, 1, curve(0.5)). Unscaled time keeps fades running
        /// while Time.timeScale is 0. Callers pass the live volume as startVol, so an interrupted
        /// fade continues from where it stopped.
        /// </summary>
        private IEnumerator FadeEffect(float startVol, float endVol, AudioSource targetSource, float crossTime){
            var elapsed = 0.0f;
            while (elapsed < crossTime)
            {
                targetSource.volume = Mathf.Lerp(startVol, endVol, animationCurve.Evaluate(elapsed/crossTime));
                yield return null;
                elapsed += Time.unscaledDeltaTime;
            }
        }
        #endregion


        #region Sfx
        public void StopFadedSound(){
            // Marks each sound as exiting, so a replay during its fade-out fades it back in.
            foreach (var sound in playing)
            {
                sound.Value.InExit = true;
                StopPlay(sound.Value, sound.Key);
            }
        }
        /// <summary>
        /// Waits, fades to silence, then releases the source by removing the sound from playing and
        /// queueing the wrap again. The removal happens only after the first yield, so callers that
        /// loop over playing while starting this coroutine do not change the dictionary
        /// mid-enumeration.
        /// </summary>
        private IEnumerator SfxFadeOut(CoroutineWrap cor, Sounds sounds){
            yield return new WaitForSecondsRealtime(delay.waitTime);

            yield return FadeEffect(cor.Source.volume,0.0f, cor.Source, sfxCrossTime);
            
            cor.Source.Stop();
            cor.InExit = false;
            playing.Remove(sounds);
            cor.Source.clip = null;

            fadeQueue.Enqueue(cor);
            cor.Coroutine = null;
        }
        public void StopFadedSound(Sounds sounds){
            // Unknown sounds and sounds already exiting are ignored, so repeated stops do not
            // restart the delay.
            if(playing.ContainsKey(sounds) && !playing[sounds].InExit){
                playing[sounds].InExit = true;
                StopPlay(playing[sounds], sounds);
            }
        }
        private void StopPlay(CoroutineWrap coroutine, Sounds sounds){
            if(coroutine.Coroutine != null) StopCoroutine(coroutine.Coroutine);
            coroutine.Coroutine = StartCoroutine(SfxFadeOut(coroutine, sounds));
        }
        /// <summary>
        /// Reuses a queued wrap if one is free. Otherwise it adds another silent, looping
        /// AudioSource on the effects mixer group to the same GameObject, so the pool grows to the
        /// largest number of sounds heard at once.
        /// </summary>
        private CoroutineWrap GetFreeSource(){
            if(fadeQueue.Count == 0){
                
                var newSource = fadedSourceGm.AddComponent<AudioSource>();
                newSource.loop = true;
                newSource.volume = 0;
                newSource.outputAudioMixerGroup = sfxMixerGroup;

                return new CoroutineWrap(newSource);
            }
            else
                return fadeQueue.Dequeue();
        }
        /// <summary>
        /// Keeps at most one looping sound that is not exiting. Starting a new sound, or bringing
        /// back one that is fading out, sends every other live sound into its fade-out. A sound
        /// already playing and not exiting is left unchanged.
        /// </summary>
        public void PlayFadedSound(AudioClip clip, Sounds sounds){
            if(!playing.ContainsKey(sounds)){
                var freeSource = GetFreeSource();
                freeSource.Source.clip = clip;
                freeSource.Coroutine = StartCoroutine(FadeIn(freeSource, sfxCrossTime));

                foreach (var item in playing)
                {
                    if(!item.Value.InExit)
                        StopFadedSound(item.Key);
                }

                playing.Add(sounds, freeSource);
            }else{
                if(playing[sounds].InExit){
                    var source = playing[sounds];
                    
                    foreach (var item in playing)
                    {
                        if(!item.Value.InExit && item.Key != sounds)
                        StopFadedSound(item.Key); 
                    }

                    // Cancels the pending fade-out so the same source fades back in from its
                    // current volume.
                    if(source.Coroutine != null){
                        StopCoroutine(source.Coroutine);
                        source.InExit = false;
                    }
                    source.Coroutine = StartCoroutine(FadeIn(source, sfxCrossTime));
                }
            }
        }
        #endregion

        #region Sounds
        public void PlaySound(AudioClip clip){
            sfxSource.PlayOneShot(clip);
        }
        #endregion
    }
}
