/*
 * Base class for components that react to a sibling Toggle. Awake caches the Toggle, OnEnable adds
 * the listener and OnDisable removes it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Features.UI
{
    [RequireComponent(typeof(Toggle))]
    public abstract class AbstractToggle: MonoBehaviour
    {
        protected Toggle toggle;

        protected abstract void OnValueChanged(bool isOn);

        /// <summary>
        /// Subclasses that override this must call base, or toggle stays null when OnEnable runs.
        /// </summary>
        protected virtual void Awake()
        {
            toggle = GetComponent<Toggle>();
        }

        protected virtual void OnEnable()
        {
            toggle.onValueChanged.AddListener(OnValueChanged);
        }

        protected virtual void OnDisable()
        {
            toggle.onValueChanged.RemoveListener(OnValueChanged);
        }
    }
}
