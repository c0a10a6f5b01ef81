/*
 * Loading screen for a LoadingController, with a fill bar and a window animation. On start it
 * resets the bar, shows and animates the window and begins easing the fill towards a target.
 * Progress reports set the target a little above the reported value. Completion sets the target to
 * 1 and hides the window once its end animation finishes.
 */
using System.Collections;
using UnityEngine;
using Features.Animation;
using UnityEngine.UI;

namespace Features.Loading
{
    public class LoadingView : AbstractLoadView
    {
        [SerializeField]
        protected Image imageView;

        [SerializeField]
        protected WindowAnimationController controller;
        protected const float addValue = 0.1f;
        protected float target;
        protected WaitForEndOfFrame waitForEndOfFrame = new();

        public override void OnLoadStart()
        {
            target = 0;
            imageView.fillAmount = 0;
            controller.gameObject.SetActive(true);
            controller.StartAnimation();
            StartCoroutine(UpdateView());
        }

        protected IEnumerator UpdateView()
        {
            // Runs once per frame on unscaled time, since the controller sets timeScale to 0, and
            // stops when the fill reaches 0.9.
            while(isActiveAndEnabled && imageView.fillAmount < 0.9f)
            {
                imageView.fillAmount = Mathf.Lerp(imageView.fillAmount, target, Time.unscaledDeltaTime);
                yield return waitForEndOfFrame;
            }
        }

        public override void OnUpdateProgressValue(float inputValue)
        {
            // Example: progress 0.9 gives a target of 1.0, which lets the fill pass the loop's 0.9
            // limit.
            target = inputValue + addValue;
        }

        public override void OnComplete()
        {
            target = 1;
            controller.EndAnimation(() => controller.gameObject.SetActive(false));
        }
    }
}
