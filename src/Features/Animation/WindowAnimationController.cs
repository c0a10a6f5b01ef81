/*
 * Shows and hides a window by running its child start and end animations, found once in Awake, and
 * delays a callback until a fixed real-time wait has passed. The callback overloads share one
 * coroutine slot. Starting one direction first stops the other direction's animations and
 * coroutine, so showing and hiding can interrupt each other. The window is non-interactable while
 * a wait runs; after showing it becomes interactable again, and after hiding the object is
 * deactivated.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Features.Animation
{
    
    [RequireComponent(typeof(CanvasGroup))]
    public class WindowAnimationController : MonoBehaviour
    {
        [SerializeField]
        [Min(0)]
        protected float startTime = 0.2f;
        
        [SerializeField]
        [Min(0)]
        protected float endTime = 0.2f;

        /// <summary>
        /// Built in Awake from startTime and endTime, so later changes to those fields do not
        /// change the waits.
        /// </summary>
        protected WaitForSecondsRealtime endDelay;
        protected Coroutine coroutine;

        protected WaitForSecondsRealtime startDelay;
        protected CanvasGroup canvasGroup;

        protected List<StartAnimation> startAnimations = new List<StartAnimation>();
        protected List<EndAnimation> endAnimations  = new List<EndAnimation>();

        protected virtual void Awake()
        {
            startDelay = new WaitForSecondsRealtime(startTime);
            endDelay = new WaitForSecondsRealtime(endTime);
            // GetComponentsInChildren is called without includeInactive, so only children active
            // at Awake are collected.
            startAnimations.AddRange(GetComponentsInChildren<StartAnimation>());
            endAnimations.AddRange(GetComponentsInChildren<EndAnimation>());
            canvasGroup = GetComponent<CanvasGroup>();
        }

        public virtual void StartAnimation()
        {
            startAnimations.ForEach(anim => anim.Play());
        }

        public virtual void StartAnimation(System.Action callback)
        {
            if (coroutine != null)
            {
                endAnimations.ForEach(anim => anim.Stop());
                StopCoroutine(coroutine);
                coroutine = null;
            }
            // Activated before anything starts, since StartCoroutine needs an active object and an
            // earlier hide deactivated it.
            gameObject.SetActive(true);
            startAnimations.ForEach(anim => anim.Play());
            coroutine = StartCoroutine(StartDelay(callback));
        }

        protected System.Collections.IEnumerator StartDelay(System.Action callback)
        {
            canvasGroup.interactable = false;
            startAnimations.ForEach(anim => anim.Play());
            yield return startDelay;
            // The callback runs while interaction is still off, and interaction is restored only
            // after it returns.
            callback?.Invoke();
            canvasGroup.interactable = true;
            coroutine = null;
        }

        public virtual void EndAnimation()
        {
            endAnimations.ForEach(anim => anim.PlayEnd());
        }

        /// <summary>
        /// A call with no arguments binds to the overload above, which neither waits nor hides the
        /// object.
        /// </summary>
        public virtual void EndAnimation(System.Action callback = null)
        {
            if (coroutine != null)
            {
                startAnimations.ForEach(anim => anim.Stop());
                StopCoroutine(coroutine);
                coroutine = null;
            }
            endAnimations.ForEach(anim => anim.PlayEnd());
            coroutine = StartCoroutine(Delay(callback));
        }

        protected System.Collections.IEnumerator Delay(System.Action callback = null)
        { 
            canvasGroup.interactable = false;
            yield return endDelay;
            callback?.Invoke();
            // The callback runs before deactivation, so it still sees the window active.
            gameObject.SetActive(false);
            coroutine = null;
        }
    }
}
