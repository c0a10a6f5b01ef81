/*
 * Opens the popup delay seconds after the player wins. It subscribes to OnWin on each view update
 * and also handles a win that has already happened.
 */
using Features.Level;
using Features.Modules;
using Features.UI.Popup;
using UnityEngine;

namespace Features.UI
{
    public class WinPopup : ModuleProvider<LevelModule>
    {
        [SerializeField] private PopupView popup;
        [SerializeField] private float delay = 2f;

        protected override void UpdateView()
        {
            base.UpdateView();
            module.Player.OnWin += Win;

            if (module.Player.IsWin)
                Win();
        }

        /// <summary>
        /// Because this is async void, the delay runs without holding up whoever raised OnWin.
        /// </summary>
        private async void Win()
        {
            await Awaitable.WaitForSecondsAsync(delay);

            popup.Open();
        }

        private void OnDisable()
        {
            module.Player.OnWin -= Win;
        }
    }
}
