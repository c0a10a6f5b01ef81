/*
 * Steps a popup list one page per input event: a negative horizontal value moves back, and zero or
 * positive moves forward.
 */
using Features.UI.Popup;
using ZenviRen.Features.Input;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

namespace Features.Input
{
    public class ScrollIterate : AbstractKeyPress
    {
        [SerializeField] private PopupListView popup;

        protected override void Act(InputAction.CallbackContext ctx)
        {
            popup.SetIndex(ctx.ReadValue<Vector2>().x < 0 ? -1 : 1);
        }
    }
}
