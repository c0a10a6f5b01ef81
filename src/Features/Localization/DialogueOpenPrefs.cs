/*
 * Starts a dialogue once per player. When the view updates and the PlayerPrefs key is missing, it
 * polls every 0.1 s until the UI module is no longer busy. It then opens the dialogue window and
 * stores the key, so later updates skip it.
 */
using UnityEngine;
using Features.Modules;
using Features.UI;
using UnityEngine.UI;

namespace Features.Localization
{
    public class DialogueOpenPrefs : ModuleProvider<LocModule, UiModule>
    {
        [SerializeField]
        protected string prefsKey;

        [SerializeField]
        protected string id;

        [SerializeField]
        protected string windowInfo = "Dialogue";

        [SerializeField]
        protected bool closePrevious;

        protected override void UpdateView()
        {
            base.UpdateView();
            if (!PlayerPrefs.HasKey(prefsKey))
            {
                Wait();
            }
        }

        private async void Wait()
        {
            while (secondModule.Busy)
            {
                await Awaitable.WaitForSecondsAsync(0.1f);
            }
            module.StartDialogue(id, windowInfo, closePrevious);
            PlayerPrefs.SetString(prefsKey, prefsKey);
        }
    }
}
