/*
 * Connects a Button to OnClick once the module is ready. The listener is added in UpdateView and
 * removed in OnDisable, one subscription for each enabled period.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Features.Modules
{
    [RequireComponent(typeof(Button))]
    public abstract class ProvidedButton<T> : ModuleProvider<T> where T : AbstractModule
    {
        protected Button button;

        protected virtual void Awake()
        {
            button = GetComponent<Button>();
        }

        protected override void UpdateView()
        {
            button.onClick.AddListener(OnClick);
        }

        protected abstract void OnClick();

        protected virtual void OnDisable()
        {
            button.onClick.RemoveListener(OnClick);
        }
        protected override void OnModuleDispose(){}
    }
}
