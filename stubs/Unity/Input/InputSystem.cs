// Stand-in for the Input System package, UnityEngine.InputSystem (engine substitute for running the scripts outside Unity).
using System;
using System.Collections.Generic;

namespace UnityEngine.InputSystem
{
    public sealed class InputAction
    {
        private Vector2 lastValue;

        public InputAction(string name = null)
        {
            this.name = name;
        }

        public string name { get; }
        public bool enabled { get; private set; }

        public event Action<CallbackContext> performed;

        public void Enable()
        {
            enabled = true;
        }

        public void Disable()
        {
            enabled = false;
        }

        // The last performed value: a Vector2, or its x for a float.
        public TValue ReadValue<TValue>() where TValue : struct => Convert<TValue>(lastValue);

        // Stores the value; raises performed only while enabled. Returns whether it was raised.
        internal bool Perform(Vector2 value)
        {
            lastValue = value;
            if (!enabled || performed == null)
                return enabled;
            var context = new CallbackContext(this, value);
            foreach (Action<CallbackContext> handler in performed.GetInvocationList())
                Engine.Guard(() => handler(context));
            return true;
        }

        private static TValue Convert<TValue>(Vector2 value) where TValue : struct
        {
            if (value is TValue vector)
                return vector;
            if (value.x is TValue x)
                return x;
            return default;
        }

        public readonly struct CallbackContext
        {
            private readonly Vector2 value;

            internal CallbackContext(InputAction action, Vector2 value)
            {
                this.action = action;
                this.value = value;
            }

            public InputAction action { get; }

            public TValue ReadValue<TValue>() where TValue : struct => Convert<TValue>(value);
        }
    }

    // An asset naming an action; assets are referenced, not cloned, by Instantiate.
    public class InputActionReference : Object
    {
        [SerializeField] private string actionName;

        public InputAction action => InputSystem.Get(actionName);

        public static InputActionReference Create(string actionName)
        {
            return new InputActionReference { actionName = actionName, name = actionName };
        }
    }

    public static class InputSystem
    {
        private static readonly Dictionary<string, InputAction> actions = new Dictionary<string, InputAction>();

        // Sets the action's value and raises performed if it is enabled; returns whether it was raised.
        public static bool Perform(string actionName, Vector2 value = default)
        {
            return Get(actionName).Perform(value);
        }

        // The one shared action of that name.
        internal static InputAction Get(string actionName)
        {
            if (!actions.TryGetValue(actionName, out var action))
            {
                action = new InputAction(actionName);
                actions.Add(actionName, action);
            }
            return action;
        }

        internal static void Clear()
        {
            actions.Clear();
        }
    }
}
