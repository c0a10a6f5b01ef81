/*
 * Once the module is ready, opens the popup and puts the player into talk and tutor mode if the
 * key's presence matches hasKey, then saves the key. With hasKey false, this fires only until the
 * key is first saved.
 */
using System;
using Features.Level;
using Features.Modules;
using Player;
using UnityEngine;
using UnityEngine.UI;

namespace Features.UI
{
    public class PopupPrefs : ModuleProvider<LevelModule>
    {
        [SerializeField] private string key = "Index";
        [SerializeField] bool hasKey;
        [SerializeField] Features.UI.Popup.PopupView popupView;

        protected override void OnModuleInited()
        {
            base.OnModuleInited();

            if (PlayerPrefs.HasKey(key) == hasKey)
            {
                module.Player.BallState = BallState.Talk;
                module.Player.SetTutor(true);
                popupView.Open();
                PlayerPrefs.SetString(key, "");
            }
        }
    }
}
