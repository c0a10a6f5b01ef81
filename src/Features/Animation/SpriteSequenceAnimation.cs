/*
 * Plays a frame-by-frame animation on a UI Image. It builds a DOTween sequence of callbacks that
 * swap the sprite, with an interval of one frame's length between them. The frame length comes
 * from frameRate, or per frame from customFrameDurations when the fixed rate is off, falling back
 * to frameRate past the array's end. Looping repeats the whole sequence, and ResetState restores
 * the sprite the Image had at Init.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Features.Animation
{
    public class SpriteSequenceAnimation : AbstractAnimation
    {
        [SerializeField] private Image targetImage;
        
        [Header("Frame Settings")]
        [SerializeField] private float frameRate = 12f; // Сколько кадров в секунду
        [SerializeField] private bool useFixedFrameRate = true; // Использовать одинаковый frameRate для всех кадров
        [SerializeField] private bool loop = false;
        [SerializeField] private LoopType loopType = LoopType.Restart;
        [SerializeField] private int loopCount = -1; // -1 для бесконечности
        
        [SerializeField] private List<Sprite> sprites = new List<Sprite>();

        [SerializeField]
        private float[] customFrameDurations;

        private Sprite originalSprite;
        
        private float frameDuration;

        private Sequence frameSequence;
        
         public override void Init()
        {
            if (targetImage == null)
            {
                targetImage = GetComponent<Image>();
            }
            
            if (targetImage != null && targetImage.sprite != null)
            {
                // Left unset when the Image has no sprite at Init, so ResetState then sets the
                // sprite to null.
                originalSprite = targetImage.sprite;
            }

            base.Init();
        }

        protected override void CreateAnimationSequence()
        {
            // Создаем основную последовательность
            AnimationSequence = DOTween.Sequence();
            
            // Вычисляем длительность одного кадра
            frameDuration = 1f / frameRate;
            
            // Создаем последовательность для каждого кадра
            for (int i = 0; i < sprites.Count; i++)
            {
                // C# shares one loop variable across iterations, so each callback needs this copy
                // to show its own frame rather than the last index.
                int frameIndex = i;
                // Example: at frameRate 12 each frame lasts 1/12, about 0.083 s; with custom
                // durations {0.1, 0.5} and three sprites the frames last 0.1, 0.5 and 0.083 s.
                float currentFrameDuration = useFixedFrameRate ? 
                    frameDuration : 
                    (customFrameDurations != null && i < customFrameDurations.Length) ? 
                        customFrameDurations[i] : frameDuration;

                // Добавляем колбэк для установки спрайта
                TweenCallback setSpriteCallback = () =>
                {
                    // Checked when the frame fires, so a null sprite entry leaves the previous
                    // frame on screen.
                    if (targetImage != null && sprites[frameIndex] != null)
                    {
                        targetImage.sprite = sprites[frameIndex];
                    }
                };

                // Добавляем установку спрайта в основную последовательность
                AnimationSequence.AppendCallback(setSpriteCallback);
                
                // Добавляем паузу между кадрами (кроме последнего кадра, если не зациклено)
                if (i < sprites.Count - 1 || loop)
                {
                    // Without looping, the last frame gets no interval and the sequence completes
                    // as soon as it is shown; four sprites at 12 fps take 3/12 = 0.25 s. When
                    // looping, the interval keeps the last frame visible before the restart.
                    AnimationSequence.AppendInterval(currentFrameDuration);
                }
            }
            
            // Зацикливание
            if (loop)
            {
                // A loopCount of 0 or 1 adds no loops, so the sequence plays once even with loop
                // on; -1 repeats until Stop, and Completed is never raised.
                if (loopCount == -1)
                {
                    AnimationSequence.SetLoops(-1, loopType);
                }
                else if (loopCount > 1)
                {
                    AnimationSequence.SetLoops(loopCount, loopType);
                }
            }
        }

        protected override void ResetState()
        {
            // Возвращаем оригинальный спрайт
            targetImage.sprite = originalSprite;
        }

        public void SetSprites(List<Sprite> newSprites)
        {
            // Keeps the given list itself, so later changes to that list show up in the next run
            // that is built.
            sprites = newSprites;
        }
        
        public void SetFrameRate(float framesPerSecond)
        {
            frameRate = framesPerSecond;
            // frameDuration is recomputed at every build anyway, so the new rate takes effect at
            // the next Play.
            frameDuration = 1f / frameRate;
        }

        
        public void SetCustomFrameDurations(float[] durations)
        {
            customFrameDurations = durations;
            // Turns the fixed rate off so that the durations are used; frames beyond the array
            // still use frameRate.
            useFixedFrameRate = false;
        }
    }
}
