/*
 * Fades a CanvasGroup's alpha from startAlpha to targetAlpha with DOTween and sets raycast
 * blocking by whether the final alpha is visible. FadeIn and FadeOut overwrite the serialized
 * alphas before playing, so they also change what later plain Play calls do.
 */
using DG.Tweening;
using UnityEngine;

namespace Features.Animation
{
    [RequireComponent(typeof(CanvasGroup))]
    public class CanvasGroupFadeAnimation : AbstractAnimation
    {
        [Header("Fade Settings")]
        [SerializeField] private float startAlpha;
        [SerializeField] private float targetAlpha = 1f;
        
        
        private CanvasGroup _canvasGroup;
        private float _originalAlpha;

        public override void Init()
        {
            _canvasGroup = gameObject.GetComponent<CanvasGroup>();
            // Captured once at Init; ResetState uses it only to choose raycast blocking, while
            // alpha always resets to startAlpha.
            _originalAlpha = _canvasGroup.alpha;
            base.Init();
        }

        protected override void CreateAnimationSequence()
        {
            this.AnimationSequence = DOTween.Sequence();
            
            _canvasGroup.alpha = startAlpha;
            // Input is blocked for the whole fade; a fade to zero lets clicks through once it ends.
            _canvasGroup.blocksRaycasts = true;

            // SetUpdate(true) runs the fade on unscaled time, so it still plays while
            // Time.timeScale is 0.
            this.AnimationSequence.Append(
                _canvasGroup.DOFade(targetAlpha, duration)
                    .SetEase(easeType)
                    .SetUpdate(true));
            this.AnimationSequence.AppendCallback(() => _canvasGroup.blocksRaycasts = targetAlpha > 0.01f);
        }

        protected override void ResetState()
        {
            _canvasGroup.alpha = startAlpha;
            _canvasGroup.blocksRaycasts = _originalAlpha > 0.01f;
        }

        public void FadeIn()
        {
            // Play returns early while a run is in progress, so these values take effect only for
            // the next run that actually starts.
            startAlpha = 0f;
            targetAlpha = 1f;
            Play();
        }

        public void FadeOut()
        {
            startAlpha = 1f;
            targetAlpha = 0f;
            Play();
        }
    }
}
