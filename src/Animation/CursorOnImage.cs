/*
 * While the pointer is over this UI element, the hardware cursor shows the module's SelectCursor
 * at hotSpot; on exit, a null texture restores the system default cursor.
 */
using Features.Modules;
using Features.UI;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Animation
{
    public sealed class CursorOnImage : ModuleProvider<UiModule>, IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField] CursorMode cursorMode;
        [SerializeField] Vector2 hotSpot = Vector2.zero;
        
        public void OnPointerEnter(PointerEventData eventData)
        {
            Cursor.SetCursor(module.SelectCursor, hotSpot, cursorMode);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            Cursor.SetCursor(null, Vector2.zero, cursorMode);
        }
    }
}
