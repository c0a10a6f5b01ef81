/*
 * Starts the current level's end dialogue in the configured window delayTime seconds after a win.
 * The win can come through OnWin or already be set when the view updates.
 */
using Features.Level;
using Features.Localization;
using Features.Modules;
using UnityEngine;
using ZenviRen.Features.UI;

namespace Features.UI
{
    public class WindowOnWin: ModuleProvider<LevelModule, LocModule>
    {
        [SerializeField, Min(0.01f)] protected float delayTime = 1;
        [SerializeField] protected string windowInfo = "Dialogue";

        [SerializeField] protected string id;
        [SerializeField] protected bool closePrevious;

        protected override void UpdateView()
        {
            base.UpdateView();
            module.Player.OnWin += OnWin;

            if (module.Player.IsWin)
                OnWin();
        }

        private async void OnWin()
        {
            await Awaitable.WaitForSecondsAsync(delayTime);

            // GetCurrentLevel is read when the delay ends, so a LevelId change during the wait
            // picks that level's dialogue.
            secondModule.StartDialogue(module.GetCurrentLevel().EndDialogue, windowInfo, closePrevious);
        }

        private void OnDisable()
        {
            module.Player.OnWin -= OnWin;
        }
    }
}
