/*
 * Force-opens the configured window delayTime seconds after the player loses. This happens either
 * through OnLose or when Hp is already 0 or below at view update.
 */
using Features.Level;
using Features.Modules;
using UnityEngine;

namespace Features.UI
{
    public class WindowOnLose : ModuleProvider<LevelModule, UiModule>
    {
        /// <summary>
        /// Min keeps the delay at no less than 0.01 s in the inspector.
        /// </summary>
        [SerializeField, Min(0.01f)] protected float delayTime = 1;
        [SerializeField] protected string  windowInfo = "Gameover";

        [SerializeField] protected bool closePrevious;

        protected override void UpdateView()
        {
            base.UpdateView();
            module.Player.OnLose += OnLose;

            if (module.Player.Hp <= 0)
                OnLose();
        }

        private async void OnLose()
        {
            await Awaitable.WaitForSecondsAsync(delayTime);

            secondModule.WindowController.ForceOpen(windowInfo, closePrevious);
        }

        private void OnDisable()
        {
            module.Player.OnLose -= OnLose;
        }
    } 
}
