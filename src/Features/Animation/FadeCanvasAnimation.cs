/*
 * Fades a CanvasGroup with a coroutine instead of DOTween, for subclasses that choose the start
 * and target alpha. Play starts the Fade coroutine, replacing a running one and continuing from
 * the current alpha. Fade waits the start delay in real time, steps alpha each frame on unscaled
 * time, and clears coroutine when done. Stop only halts the coroutine and leaves alpha wherever it
 * was.
 */
using UnityEngine;

namespace Features.Animation
{
    [RequireComponent(typeof(CanvasGroup))]
    public abstract class FadeCanvasAnimation : MonoBehaviour
    {
        [SerializeField]
        [Range(0,1)]
        protected float duration = 0.2f;
        
        [SerializeField]
        [Range(0,5)]
        protected float startDelayTime = 0f;

        protected float elapsedTime;
        protected CanvasGroup canvasGroup;

        protected Coroutine coroutine;

        /// <summary>
        /// Yield objects are cached and reused across runs; startDelay is built in Awake, so
        /// changing startDelayTime afterwards does not change the wait.
        /// </summary>
        protected WaitForEndOfFrame delay = new WaitForEndOfFrame();
        
        protected WaitForSecondsRealtime startDelay;

        protected virtual void Awake()
        {
            startDelay = new WaitForSecondsRealtime(startDelayTime);
            canvasGroup = GetComponent<CanvasGroup>();
        }

        public virtual void Stop()
        {
            if (coroutine != null)
            {
                StopCoroutine(coroutine);
                coroutine = null;
            }
        }
        
        protected virtual void Play(float startValue = 0f, float targetValue = 1f)
        {
            // An inactive object cannot start coroutines; the equality check skips a fade to the
            // value already shown while no fade is running.
            if (!gameObject.activeSelf || targetValue == canvasGroup.alpha && coroutine == null) return;
            if (coroutine != null)
            {

                StopCoroutine(coroutine);
                coroutine = null;
                // An interrupted fade continues from the alpha already reached instead of jumping
                // back to startValue.
                startValue = canvasGroup.alpha;
            }

            coroutine = StartCoroutine(Fade(startValue, targetValue));
        }

        protected System.Collections.IEnumerator Fade(float startValue = 0f, float targetValue = 1f)
        {
            canvasGroup.alpha = startValue;
            elapsedTime = 0;
            yield return startDelay;
            
            // With a duration of 0 the loop is skipped, and alpha jumps to targetValue right after
            // the delay.
            while (elapsedTime < duration)
            {
                elapsedTime += Time.unscaledDeltaTime;
                // The last step can push the ratio past 1, which Lerp clamps; for example, 0.25 s
                // elapsed against a 0.2 s duration gives 1.25, clamped to the target.
                canvasGroup.alpha = Mathf.Lerp(startValue, targetValue, elapsedTime / duration);
                yield return delay;
            }

            canvasGroup.alpha = targetValue;
            coroutine = null;
        }
    }
}
