/*
 * Contract for a popup view that can be opened and advanced with ShowNext.
 */
using UnityEngine;

namespace Features.UI.Popup
{
    public interface IPopupView
    {
        void ShowNext();
        void Open();
    }
}
