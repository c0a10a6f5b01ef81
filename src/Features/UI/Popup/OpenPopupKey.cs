/*
 * Opens or toggles the popup view on the same object when the key is pressed, and drops repeat
 * presses for 0.1 seconds.
 */
using Features.Input;
using ZenviRen.Features.Input;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

namespace Features.UI.Popup
{
    [RequireComponent(typeof(IPopupView))]
    public class OpenPopupKey : AbstractKeyPress
    {
        private IPopupView popupView;
        private bool busy;

        protected override void Awake()
        {
            base.Awake();
            popupView = GetComponent<IPopupView>();
        }

        protected override void Act(InputAction.CallbackContext ctx)
        {
            if (busy == false)
            {
                busy = true;
                DelayedClick();
            }
        }

        /// <summary>
        /// Because this is async void, Act returns at once; busy is cleared only after the wait, so
        /// presses within 0.1 s are ignored.
        /// </summary>
        private async void DelayedClick()
        {
            popupView.Open();
            await Awaitable.WaitForSecondsAsync(0.1f);
            busy = false;
        }
    }
}
