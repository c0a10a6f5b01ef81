/*
 * Base for components that run Act each time a referenced input action is performed, hooking and
 * enabling it only while enabled.
 */
using UnityEngine;
using UnityEngine.InputSystem;

namespace ZenviRen.Features.Input {
    public abstract class AbstractKeyPress : MonoBehaviour {
        [SerializeField] protected InputActionReference reference;
        protected InputAction inputAction;
        protected abstract void Act(InputAction.CallbackContext ctx);
        protected virtual void Awake() {
            // Runs before OnEnable, which relies on inputAction being set.
            inputAction = reference.action;
        }
        protected virtual void OnEnable() {
            inputAction.performed += Act;
            inputAction.Enable();
        }
        protected virtual void OnDisable() {
            inputAction.performed -= Act;
            inputAction.Disable();
        }
    }
}
