// Stand-in for UnityEngine.UI (engine substitute for running the scripts outside Unity).
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        [SerializeField] private bool interactableState = true;

        public bool interactable
        {
            get => interactableState;
            set => interactableState = value;
        }

        public virtual void Select()
        {
            EventSystem.Selected = gameObject;
        }

        // Active, enabled, interactable, and no CanvasGroup on it or above turns interaction off.
        internal bool IsPressable()
        {
            return IsActive() && interactable && EventSystem.GroupsAllow(gameObject, true);
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        [SerializeField] private ButtonClickedEvent clicked = new ButtonClickedEvent();

        public ButtonClickedEvent onClick
        {
            get => clicked;
            set => clicked = value;
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            // The event data is ignored here, so a click with any pointer button presses the
            // button. Unity's Button reacts only to the left button, and only then checks that it
            // is active and interactable.
            if (IsPressable())
                onClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        [SerializeField] private bool on;
        public ToggleEvent onValueChanged = new ToggleEvent();

        public bool isOn
        {
            get => on;
            set
            {
                if (on == value)
                    return;
                on = value;
                onValueChanged.Invoke(on);
            }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (IsPressable())
                isOn = !isOn;
        }
    }

    public class Slider : Selectable
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float>
        {
        }

        [SerializeField] private float sliderValue;
        public SliderEvent onValueChanged = new SliderEvent();

        // Clamped to 0..1; onValueChanged is raised only when the value really changes.
        public float value
        {
            get => sliderValue;
            set
            {
                // Unity's Slider clamps to its minValue..maxValue range, which is 0..1 by default,
                // and can round to whole numbers. This stub has no range and no rounding, so every
                // value is forced into 0..1.
                var clamped = Mathf.Clamp01(value);
                if (clamped == sliderValue)
                    return;
                sliderValue = clamped;
                onValueChanged.Invoke(sliderValue);
            }
        }
    }

    public class Graphic : UIBehaviour
    {
        [SerializeField] private Color graphicColor = new Color(1f, 1f, 1f, 1f);

        public virtual Color color
        {
            get => graphicColor;
            set => graphicColor = value;
        }
    }

    public class Image : Graphic
    {
        [SerializeField] private Sprite imageSprite;
        [SerializeField] private float fill = 1f;

        public Sprite sprite
        {
            get => imageSprite;
            set => imageSprite = value;
        }

        public float fillAmount
        {
            get => fill;
            set => fill = Mathf.Clamp01(value);
        }
    }

    public class ScrollRect : UIBehaviour
    {
        [SerializeField] private RectTransform scrollContent;
        [SerializeField] private float verticalPosition = 1f;

        public RectTransform content
        {
            get => scrollContent;
            set => scrollContent = value;
        }

        // 1 is the top, 0 the bottom; not clamped (content may be pulled past either end).
        public float verticalNormalizedPosition
        {
            get => verticalPosition;
            set => verticalPosition = value;
        }
    }

    // No layout is computed by the stand-in, so there is nothing to rebuild.
    public static class LayoutRebuilder
    {
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
        }
    }
}
