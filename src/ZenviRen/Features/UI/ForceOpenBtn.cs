/*
 * On click, passes the configured window name and closePrevious flag to ForceOpen on the UI
 * module's window controller.
 */
using Features.Modules;
using Features.UI;
using UnityEngine;

namespace ZenviRen.Features.UI
{
    public class ForceOpenBtn : ProvidedButton<UiModule>
    {
        [SerializeField] private bool closePrevious = true;
        [SerializeField] private string window;

        protected override void OnClick()
        {
            module.WindowController.ForceOpen(window, closePrevious);
        }
    }
}
