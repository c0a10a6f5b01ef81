/*
 * Calls Close on the UI module's window controller when the button is clicked.
 */
using Features.Modules;
using Features.UI;
using ZenviRen.Features.UI;

namespace ZenviRen.Features.UI
{
    public class CloseButton : ProvidedButton<UiModule>
    {
        protected override void OnClick()
        {
            module.WindowController.Close();
        }
    }
}
