/*
 * Base for DOTween-driven component animations that share one play and stop life cycle. Play
 * initialises on first use and stops any previous run. It then waits startDelay seconds if set,
 * has the subclass build a Sequence, attaches the completion hook and starts it. Stop kills the
 * sequence, bumps the stop counter and calls the subclass ResetState, so each new run begins from
 * the reset pose. IsPlaying, IsCompleted and the Started and Completed events report progress, and
 * Loaded keeps subclass state from being used before Init has captured it.
 */
using System;
using DG.Tweening;
using UnityEngine;

namespace Features.Animation
{
    
    public abstract class AbstractAnimation : MonoBehaviour, Features.Dialogue.IAnimation
    {
        
        [SerializeField]
        protected bool playOnAwake;

        [SerializeField]
        protected string animName;

        [SerializeField] 
        protected float duration = 0.2f;

        [SerializeField] 
        protected Ease easeType = Ease.OutQuad;

        [SerializeField]
        [Min(0)]
        protected float startDelay = 0;
        
        /// <summary>
        /// Built anew by each CreateAnimationSequence call and cleared to null by KillAnimation;
        /// subclasses assign it, and the base attaches the completion hook and starts it.
        /// </summary>
        protected Sequence AnimationSequence;
        
        public string Name => animName;
        
        public event Action Started;
        public event Action Completed;

        public bool IsPlaying { get; protected set; }
        public bool IsCompleted { get; protected set; }
        public bool Loaded { get; protected set; }

        // Counts Stops, so a run whose start delay outlives a Stop knows it was cancelled.
        private int stops;

        protected virtual void Start()
        {
            if (playOnAwake)
                Play();
        }

        public virtual void Init()
        {
            ResetState();
            Loaded = true;
        }

        protected virtual void OnDestroy()
        {
            KillAnimation();
        }

        /// <summary>
        /// Async void: a Stop or destroy during the start delay cancels the sequence built after it,
        /// even when a new Play follows that Stop.
        /// </summary>
        public virtual async void Play()
        {
            // IsPlaying is set before the delay is awaited, so a second Play during the start
            // delay is ignored as well.
            if (IsPlaying)
                return;

            if (!Loaded)
            {
                Init();
            }

            // Stopping first means a fresh run starts from ResetState's values, even right after a
            // completed run.
            Stop();
            int run = stops;

            IsPlaying = true;
            IsCompleted = false;

            if (startDelay > 0)
            {
                await Awaitable.WaitForSecondsAsync(startDelay);
                // !this is Unity's destroyed-object check, so a component destroyed during the
                // wait builds no sequence.
                if (run != stops || !this)
                    return;
            }
                
            CreateAnimationSequence();

            // The flags change before Completed is raised, so handlers already see IsPlaying false
            // and IsCompleted true.
            AnimationSequence.OnComplete(() =>
            {
                IsPlaying = false;
                IsCompleted = true;
                Completed?.Invoke();
            });

            AnimationSequence.Play();

            // Raised only after the delay has passed and the sequence has started; a run cancelled
            // during its delay never raises it.
            Started?.Invoke();
        }

        public virtual void Stop()
        {
            // One that never played is initialised first, so ResetState has what it resets.
            if (!Loaded)
                Init();
            stops++;
            KillAnimation();
            IsPlaying = false;
            IsCompleted = false;
            ResetState();
        }

        public virtual void Complete()
        {
            // Complete(true) jumps to the end and fires callbacks, so the OnComplete hook runs and
            // Completed is raised; with no active sequence, as during the start delay, nothing
            // happens.
            if (AnimationSequence is { active: true })
            {
                AnimationSequence.Complete(true);
            }
        }

        private void KillAnimation()
        {
            if (AnimationSequence is { active: true })
            {
                AnimationSequence.Kill();
            }
            // Cleared even when the sequence had already finished, so Complete and later kills
            // never touch a stale sequence.
            this.AnimationSequence = null;
        }
        
        protected abstract void CreateAnimationSequence();
        protected abstract void ResetState();
    }
}
