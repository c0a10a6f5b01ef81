/*
 * Input-action counterpart of OpenButton: when the action fires, it calls Open on the UI module's
 * window controller with the configured window name and closePrevious flag.
 */
using Features.Modules;
using Features.UI;
using ZenviRen.Features.UI;
using UnityEngine;
using UnityEngine.InputSystem;

namespace ZenviRen.Features.UI
{
    public class OpenKey : ProvidedKey<UiModule>
    {
        [SerializeField] private bool closePrevious = true;
        [SerializeField] private string window;

        protected override void Act(InputAction.CallbackContext ctx)
        {
            module.WindowController.Open(window, closePrevious); }
    }
}
