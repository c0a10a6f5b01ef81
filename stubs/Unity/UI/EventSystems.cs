// Stand-in for UnityEngine.EventSystems (engine substitute for running the scripts outside Unity).
using System;
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public interface IPointerClickHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public interface IPointerEnterHandler
    {
        void OnPointerEnter(PointerEventData eventData);
    }

    public interface IPointerExitHandler
    {
        void OnPointerExit(PointerEventData eventData);
    }

    public interface IBeginDragHandler
    {
        void OnBeginDrag(PointerEventData eventData);
    }

    public interface IDragHandler
    {
        void OnDrag(PointerEventData eventData);
    }

    public interface IEndDragHandler
    {
        void OnEndDrag(PointerEventData eventData);
    }

    public interface IDropHandler
    {
        void OnDrop(PointerEventData eventData);
    }

    public class PointerEventData
    {
        public GameObject pointerDrag { get; set; }
        public Vector2 position { get; set; }
    }

    public abstract class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() => isActiveAndEnabled;
    }

    // The pointer, driven by the host and tests. An object takes an event only if it is active
    // in the hierarchy and no enabled CanvasGroup on it or above it has blocksRaycasts off.
    // An event goes to the handlers on the nearest object, from the target up its parents, that
    // has an active and enabled handler; a handler's exception is logged, not thrown.
    public static class EventSystem
    {
        private static GameObject hovered;

        public static GameObject Hovered => hovered;

        // The object last selected with Selectable.Select().
        public static GameObject Selected { get; internal set; }

        // Returns whether a click handler took the click (a button that is not interactable does not).
        public static bool Click(GameObject go)
        {
            if (!Reaches(go))
                return false;
            var data = new PointerEventData();
            var target = HandlerObject<IPointerClickHandler>(go);
            var handled = false;
            foreach (var handler in Handlers<IPointerClickHandler>(target))
            {
                if (handler is Selectable selectable && !selectable.IsPressable())
                    continue;
                handled = true;
                Engine.Guard(() => handler.OnPointerClick(data));
            }
            return handled;
        }

        // Begin drag and drag on the dragged object, drop on the target, end drag.
        // Returns whether a drop handler took the drop.
        public static bool Drag(GameObject dragged, GameObject target)
        {
            if (!Reaches(dragged))
                return false;
            var source = HandlerObject<IDragHandler>(dragged);
            if (source == null)
                return false;
            var data = new PointerEventData { pointerDrag = source };
            Send<IBeginDragHandler>(source, h => h.OnBeginDrag(data));
            Send<IDragHandler>(source, h => h.OnDrag(data));
            var dropped = Reaches(target) && Send<IDropHandler>(HandlerObject<IDropHandler>(target), h => h.OnDrop(data));
            Send<IEndDragHandler>(source, h => h.OnEndDrag(data));
            return dropped;
        }

        // The pointer leaves the hovered object and enters go (null: it just leaves). Objects from
        // the old one up to the common parent get exit, from the new one up to it get enter.
        // Returns whether an enter handler ran (for Hover(null): whether an exit handler ran).
        public static bool Hover(GameObject go)
        {
            var leaveOnly = go == null;
            if (!leaveOnly && !Reaches(go))
                go = null;
            var before = Chain(hovered);
            var after = Chain(go);
            hovered = go;
            var data = new PointerEventData();
            var exited = false;
            var entered = false;
            foreach (var o in before)
            {
                if (!after.Contains(o))
                    exited |= Send<IPointerExitHandler>(o, h => h.OnPointerExit(data));
            }
            foreach (var o in after)
            {
                if (!before.Contains(o))
                    entered |= Send<IPointerEnterHandler>(o, h => h.OnPointerEnter(data));
            }
            return leaveOnly ? exited : entered;
        }

        internal static void Clear()
        {
            hovered = null;
            Selected = null;
        }

        // The raycast rule (blocksRaycasts), plus interactable of the groups when interaction is asked.
        internal static bool GroupsAllow(GameObject go, bool interaction)
        {
            for (var t = go.transform; t != null; t = t.parent)
            {
                foreach (var group in t.gameObject.GetComponents<CanvasGroup>())
                {
                    if (group.enabled && (!group.blocksRaycasts || interaction && !group.interactable))
                        return false;
                }
            }
            return true;
        }

        private static bool Reaches(GameObject go)
        {
            return go != null && go.activeInHierarchy && GroupsAllow(go, false);
        }

        private static List<GameObject> Chain(GameObject go)
        {
            var chain = new List<GameObject>();
            for (var t = go != null ? go.transform : null; t != null; t = t.parent)
                chain.Add(t.gameObject);
            return chain;
        }

        private static GameObject HandlerObject<T>(GameObject go) where T : class
        {
            for (var t = go.transform; t != null; t = t.parent)
            {
                if (Handlers<T>(t.gameObject).Count > 0)
                    return t.gameObject;
            }
            return null;
        }

        private static List<T> Handlers<T>(GameObject go) where T : class
        {
            var list = new List<T>();
            if (go == null)
                return list;
            foreach (var handler in go.GetComponents<T>())
            {
                if (!(handler is Behaviour behaviour) || behaviour.isActiveAndEnabled)
                    list.Add(handler);
            }
            return list;
        }

        private static bool Send<T>(GameObject go, Action<T> call) where T : class
        {
            var handlers = Handlers<T>(go);
            foreach (var handler in handlers)
                Engine.Guard(() => call(handler));
            return handlers.Count > 0;
        }
    }
}
