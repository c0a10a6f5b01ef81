/*
 * A button that, when clicked, saves the configured integer under the configured PlayerPrefs key.
 */
using Cards;
using UnityEngine;
using UnityEngine.UI;

namespace Features.UI
{
    public class PrefsBtn: AbstractButton
    {
        [SerializeField] string key;
        [SerializeField] int val;
        protected override void OnClick()
        {
            PlayerPrefs.SetInt(key, val);
        }
    }
}
