/*
 * A button that quits the application when clicked.
 */
using Cards;
using UnityEngine;
using UnityEngine.UI;

namespace Features.UI
{
    public class ExitButton : AbstractButton
    {
        protected override void OnClick()
        {
            Application.Quit();
        }
    }
}
