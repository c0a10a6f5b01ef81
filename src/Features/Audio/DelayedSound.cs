/*
 * Plays its sound each time the view updates, after an optional delay in realtime seconds.
 */
using System.Collections;
using UnityEngine;

namespace Features.Audio {
    public class DelayedSound : BaseSound {
        [SerializeField][Min(0)]private float delayTime;
        private WaitForSecondsRealtime delay;
        /// <summary>
        /// The wait is built once from delayTime and reused by every delayed play.
        /// </summary>
        private void Awake(){
            delay = new WaitForSecondsRealtime(delayTime);
        }

        protected override void UpdateView(){
            // A zero delay plays at once, without starting a coroutine.
            if(delayTime == 0f){
                Play();
                return;
            }
            StartCoroutine(DelayedPlay());
        }
        private IEnumerator DelayedPlay(){
            yield return delay;
            Play();
        }
    }
}
