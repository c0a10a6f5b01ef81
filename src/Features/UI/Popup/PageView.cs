/*
 * A single popup page that plays animator states. Init hides the page and collects its animations,
 * so Init must run before Open or Close. Open activates the page, plays "Start", waits animTime
 * and then switches to "Idle"; Close plays "End", waits, and deactivates it.
 */
using Features.Animation;
using UnityEngine;
using UnityEngine.UI;

namespace Features.UI.Popup
{
    [RequireComponent(typeof(BaseAnimator))]
    public class PageView : MonoBehaviour
    {
        [SerializeField] private BaseAnimator animator ;

        [SerializeField] float animTime = 0.2f;

        private IPopupView popupView;

        public bool Opened { get; private set; }

        public void Init(IPopupView popup)
        {
            popupView = popup;
            animator = GetComponent<BaseAnimator>();

            gameObject.SetActive(false);
            animator.CollectAnimations();
        }

        public async Awaitable Open()
        {
            gameObject.SetActive(true);
            animator.Play("Start");
            await Awaitable.WaitForSecondsAsync(animTime);
            animator.Play("Idle");

            Opened = true;
        }

        public async Awaitable Close()
        {
            // Does nothing on a page that has not finished opening, since Opened is set only after
            // the open wait.
            if (Opened)
            {
                animator.Play("End");
                await Awaitable.WaitForSecondsAsync(animTime);
                Opened = false;
                gameObject.SetActive(false);
            }
        }

    } 
}
