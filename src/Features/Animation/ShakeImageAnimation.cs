/*
 * Shakes a RectTransform's position, rotation, scale or a mix of them with DOTween, choosing the
 * tweens by shakeDirection each time a run is built. Init records the anchored position, rotation
 * and scale, and ResetState puts them back. So every Stop, and the Stop inside each new Play,
 * returns the element to that saved pose. Without a RectTransform, Init logs an error, and
 * afterwards CreateAnimationSequence builds no sequence and ResetState changes nothing.
 */
using DG.Tweening;
using UnityEngine;

namespace Features.Animation
{
    public class ShakeImageAnimation : AbstractAnimation
    {
        [Header("Shake Settings")]
        [SerializeField] private float strength = 10f;

        [SerializeField] private int vibrato = 10;

        [SerializeField] private float randomness = 90f;

        [SerializeField] private bool snapPosition = false;

        /// <summary>
        /// Read when the sequence is built, so a change applies to the next Play, not to a shake
        /// already running.
        /// </summary>
        public ShakeDirection shakeDirection;
        
        /// <summary>
        /// Null when the object has no RectTransform; each method here checks it before use.
        /// </summary>
        private RectTransform rectTransform;
        private Vector3 originalPosition;
        private Vector3 originalRotation;
        private Vector3 originalScale;

        public override void Init()
        {
            // base.Init runs ResetState before rectTransform is set, so that first reset returns
            // early; the state saved at the end is what later resets return to.
            base.Init();

            // Проверяем, есть ли RectTransform
            rectTransform = GetComponent<RectTransform>();
            if (rectTransform == null)
            {
                Debug.LogError($"ShakeImageAnimation requires RectTransform component on {gameObject.name}");
                return;
            }
            SaveOriginalState();
        }

        protected override void CreateAnimationSequence()
        {
            if (rectTransform == null) return;

            AnimationSequence = DOTween.Sequence();

            // Single-kind cases Append one tween, while the combined cases Join theirs so that all
            // the shakes run at once over the same duration.
            switch (shakeDirection)
            {
                case ShakeDirection.Position:
                    AnimationSequence.Append(
                        rectTransform.DOShakePosition(duration, strength, vibrato, randomness, snapPosition)
                    );
                    break;

                case ShakeDirection.Rotation:
                    AnimationSequence.Append(
                        rectTransform.DOShakeRotation(duration, strength, vibrato, randomness)
                    );
                    break;

                case ShakeDirection.Scale:
                    AnimationSequence.Append(
                        rectTransform.DOShakeScale(duration, strength, vibrato, randomness)
                    );
                    break;

                case ShakeDirection.PositionAndRotation:
                    AnimationSequence.Join(
                        rectTransform.DOShakePosition(duration, strength, vibrato, randomness, snapPosition)
                    );
                    AnimationSequence.Join(
                        rectTransform.DOShakeRotation(duration, strength, vibrato, randomness)
                    );
                    break;

                case ShakeDirection.All:
                    AnimationSequence.Join(
                        rectTransform.DOShakePosition(duration, strength, vibrato, randomness, snapPosition)
                    );
                    AnimationSequence.Join(
                        rectTransform.DOShakeRotation(duration, strength, vibrato, randomness)
                    );
                    AnimationSequence.Join(
                        rectTransform.DOShakeScale(duration, strength, vibrato, randomness)
                    );
                    break;
            }

            // The ease applies to the whole sequence on top of the shake tweens; no
            // SetUpdate(true) is applied here, unlike the fade and scale animations, so timing
            // follows DOTween's default update settings.
            AnimationSequence.SetEase(easeType);
        }

        /// <summary>
        /// Returns to the state saved at Init or by the last SaveOriginalState.
        /// </summary>
        protected override void ResetState()
        {
            if (rectTransform == null) return;

            rectTransform.anchoredPosition = originalPosition;
            // Rotation is kept as Euler angles and turned back into a rotation with
            // Quaternion.Euler.
            rectTransform.localRotation = Quaternion.Euler(originalRotation);
            rectTransform.localScale = originalScale;
        }

        // Метод для сохранения оригинального состояния
        public void SaveOriginalState()
        {
            // Does nothing without a RectTransform; called during a shake, it stores the shaken
            // pose as the new rest pose.
            if (rectTransform != null)
            {
                originalPosition = rectTransform.anchoredPosition;
                originalRotation = rectTransform.localEulerAngles;
                originalScale = rectTransform.localScale;
            }
        }

        // Метод для установки параметров тряски во время выполнения
        public void SetShakeParameters(float newStrength, int newVibrato, float newRandomness)
        {
            // Only runs built after this call use the new values; a shake already running keeps
            // the values it was created with.
            strength = newStrength;
            vibrato = newVibrato;
            randomness = newRandomness;
        }
        /// <summary>
        /// Chooses which shake tweens CreateAnimationSequence builds; PositionAndRotation and All
        /// run theirs together.
        /// </summary>
        public enum ShakeDirection
        {
            Position,
            Rotation,
            Scale,
            PositionAndRotation,
            All
        }
    }
}
