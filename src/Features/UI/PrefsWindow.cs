/*
 * Once the modules are ready, force-opens the named window through the UI module and puts the
 * level player into talk and tutor mode when the key's presence equals hasKey, then saves the key.
 * With hasKey false, this happens only until the key exists.
 */
using Features.Level;
using Features.Localization;
using Features.Modules;
using Player;
using UnityEngine;

namespace Features.UI
{
    public class PrefsWindow : ModuleProvider<UiModule, LevelModule>
    {
        [SerializeField] private string key="_tutor";
        [SerializeField] string window = "GameTutor";
        [SerializeField] bool hasKey;

        protected override void OnModuleInited()
        {
            base.OnModuleInited();

            if (PlayerPrefs.HasKey(key) == hasKey)
            {
                secondModule.Player.BallState = BallState.Talk;
                secondModule.Player.SetTutor(true);
                module.WindowController.ForceOpen(window, true); 
                PlayerPrefs.SetString(key, "");
            }
        }
    }
}
