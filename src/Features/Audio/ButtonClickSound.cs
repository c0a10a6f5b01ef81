/*
 * Plays the base sound when the attached Button is clicked, adding the click listener when the
 * view updates and removing it on disable.
 */
using UnityEngine;
using UnityEngine.UI;
using Button = UnityEngine.UI.Button;

namespace Features.Audio
{
    [RequireComponent(typeof(Button))]
    public sealed class ButtonClickSound : BaseSound
    {
        private Button button;

        private void Awake()
        {
            // RequireComponent ensures the Button exists.
            button = GetComponent<Button>();
        }

        protected override void UpdateView()
        {
            base.UpdateView();
            button.onClick.AddListener(OnClick);
        }

        private void OnClick()
        {
            Play();
        }

        private void OnDisable()
        {
            // Undoes the listener added in UpdateView.
            button.onClick.RemoveListener(OnClick);
        }
    }
}
