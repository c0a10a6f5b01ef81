/*
 * Tweens the transform's local scale from startScale to targetScale on unscaled time, optionally
 * ping-ponging without end. ResetState returns it to the scale captured at Init.
 */
using DG.Tweening;
using UnityEngine;

namespace Features.Animation
{
    public class ScaleAnimation : AbstractAnimation
    {
        [Header("Scale Settings")]
        [SerializeField] private Vector3 startScale = Vector3.zero;
        [SerializeField] private Vector3 targetScale = Vector3.one;
        [SerializeField] private bool loop = false;
        
        private Vector3 _originalScale;

        public override void Init()
        {
            _originalScale = transform.localScale;
            base.Init();
        }

        protected override void CreateAnimationSequence()
        {
            this.AnimationSequence = DOTween.Sequence();
            
            // Snaps to startScale before tweening, so every run starts from the same size whatever
            // the current scale is.
            transform.localScale = startScale;
            
            this.AnimationSequence.Append(
                transform.DOScale(targetScale, duration)
                    .SetEase(easeType)
                    .SetUpdate(true));
            
            if (loop)
            {
                // With infinite yoyo loops the sequence never completes, so Completed is never
                // raised and IsPlaying stays true until Stop.
                AnimationSequence.SetLoops(-1, LoopType.Yoyo);
            }
        }

        protected override void ResetState()
        {
            transform.localScale = _originalScale;
        }
    }
}
