/*
 * On click, calls Open on the UI module's window controller with the window name set in the
 * inspector and closePrevious, which is true by default.
 */
using Features.Modules;
using Features.UI;
using ZenviRen.Features.UI;
using UnityEngine;

namespace ZenviRen.Features.UI
{
    public class OpenButton : ProvidedButton<UiModule>
    {
        [SerializeField] private bool closePrevious = true;
        [SerializeField] private string window;

        protected override void OnClick()
        {
            module.WindowController.Open(window, closePrevious);
        }
    }
}
