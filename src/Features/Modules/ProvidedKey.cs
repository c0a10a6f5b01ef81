/*
 * Runs Act when a referenced input action is performed. Awake caches the action; UpdateView
 * subscribes Act and enables the action, and OnDisable undoes both.
 */
using UnityEngine;
using UnityEngine.InputSystem;

namespace Features.Modules
{
    public abstract class ProvidedKey<T> : ModuleProvider<T> where T : AbstractModule
    {
        [SerializeField] protected InputActionReference reference;
        protected InputAction inputAction;

        protected virtual void Awake()
        {
            inputAction = reference.action;
        }
        protected override void UpdateView()
        {
            inputAction.performed += Act;
            inputAction.Enable();
        }

        protected abstract void Act(InputAction.CallbackContext ctx);

        protected virtual void OnDisable()
        {
            inputAction.performed -= Act;
            inputAction.Disable();
        }
    }
}
