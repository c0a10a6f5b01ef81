/*
 * Puts a sprite on the inherited image and can play one of its animations by index. The list holds
 * inspector entries followed by every IAnimation on this object or its children, found in Awake.
 * Disabling the object zeroes the CanvasGroup alpha.
 */
using UnityEngine;
using Features.Loading;
using UnityEngine.UI;
using System.Collections.Generic;

namespace Features.Dialogue
{
    public class AnimatedImageView : UI.AbstractImageView
    {
        [SerializeField]
        private List<IAnimation> animations = new List<IAnimation>();

        private CanvasGroup canvasGroup;

        protected override void Awake()
        {
            base.Awake();
            canvasGroup = GetComponent<CanvasGroup>();
            animations.AddRange(GetComponentsInChildren<IAnimation>());
        }

        public void SetSprite(Sprite sprite, int id)
        {
            image.sprite = sprite;
            // A negative id only swaps the sprite; TagReader passes -1 when a tag gives no index.
            if(id >= 0)
                TriggerAnimation(id);
        }

        public void TriggerAnimation(int id)
        {
            animations[id].Play();
        }
    
        private void OnDisable()
        {
            canvasGroup.alpha = 0f;
        }
    }
}
