/*
 * When the bound input action fires, calls Close on the UI module's window controller, ignoring
 * the callback context.
 */
using Features.Modules;
using Features.UI;
using UnityEngine.InputSystem;

namespace ZenviRen.Features.UI
{
    public class CloseKey : ProvidedKey<UiModule>
    {
        protected override void Act(InputAction.CallbackContext ctx)
        {
            module.WindowController.Close();
        }
    }
}
