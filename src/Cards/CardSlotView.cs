/*
 * Adds dragging to a card. On drag start it enters Dragging and records the offset between
 * targetRect and the pointer. Each drag event places targetRect at the pointer plus that offset.
 * On drag end it returns to Normal and resets target to its local origin. Screen points are
 * converted using the main camera, cached in Awake.
 */
using Data;
using Features.Level;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;

namespace Cards
{
    [RequireComponent(typeof(CanvasGroup))]
    [RequireComponent(typeof(Canvas))]
    public class CardSlotView : CardDropView, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        [SerializeField] protected RectTransform targetRect;
        [SerializeField] protected Transform target;
        protected Camera uiCamera;
        protected Vector3 offset;

        protected override void Awake()
        {
            base.Awake();
            uiCamera = Camera.main;
        }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            Debug.Log("drag begin " + Data.ResultSymbol);
            ChangeState(CardState.Dragging);
            RectTransformUtility.ScreenPointToLocalPointInRectangle(targetRect, eventData.position, uiCamera,
                out var localPointerPosition);
            // The stored offset keeps the grab point under the pointer during OnDrag, instead of
            // snapping the rect's pivot to it.
            offset = targetRect.localPosition - (Vector3)localPointerPosition;
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            RectTransformUtility.ScreenPointToLocalPointInRectangle((RectTransform)targetRect.parent,
                eventData.position, uiCamera, out var localPointerPosition);
            targetRect.localPosition = (Vector3)localPointerPosition + offset;
        }


        public virtual void OnEndDrag(PointerEventData eventData)
        {
            ChangeState(CardState.Normal);
            // Resetting target returns the card to its slot. Any merge has already been handled by
            // the receiving card's OnDrop, which Unity's event system sends before OnEndDrag.
            target.localPosition = Vector2.zero;
        }
    }
}
