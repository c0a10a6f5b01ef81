// Stand-in for UnityEngine.Events (engine substitute for running the scripts outside Unity).
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    // An inspector-style listener: a parameterless public method of a target object.
    [Serializable]
    public class PersistentCall
    {
        public Object target;
        public string methodName;

        internal static MethodInfo Find(Object target, string methodName)
        {
            // Only a public, parameterless instance method is found here, so persistent calls in
            // this stub can never pass an argument. Unity's persistent calls can also carry one
            // fixed int, float, string, bool or Object argument.
            return target.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public, null, Type.EmptyTypes, null);
        }

        internal void Invoke()
        {
            if (target == null)
                return;
            var method = Find(target, methodName);
            if (method == null)
                return;
            try
            {
                method.Invoke(target, null);
            }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        [SerializeField] private List<PersistentCall> persistentCalls = new List<PersistentCall>();
        [NonSerialized] private List<Delegate> calls;

        private List<Delegate> Calls => calls ??= new List<Delegate>();

        // Runtime listeners only; persistent (inspector) calls stay.
        public void RemoveAllListeners()
        {
            Calls.Clear();
        }

        protected void AddCall(Delegate call)
        {
            Calls.Add(call);
        }

        // Removes every copy of the listener, as the engine does.
        protected void RemoveCall(Delegate call)
        {
            Calls.RemoveAll(c => c.Equals(call));
        }

        protected void AddPersistentCall(Object target, string methodName)
        {
            if (target == null || PersistentCall.Find(target, methodName) == null)
                throw new ArgumentException("no public parameterless method " + methodName + " on " + target);
            persistentCalls ??= new List<PersistentCall>();
            persistentCalls.Add(new PersistentCall { target = target, methodName = methodName });
        }

        // Persistent calls first, then runtime listeners; both over copies, so listeners may
        // add or remove listeners while the event runs.
        protected void InvokeCalls(Action<Delegate> invoke)
        {
            if (persistentCalls != null)
            {
                foreach (var call in persistentCalls.ToArray())
                    call.Invoke();
            }
            foreach (var call in Calls.ToArray())
                invoke(call);
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => AddCall(call);

        public void RemoveListener(UnityAction call) => RemoveCall(call);

        public void AddPersistentListener(Object target, string methodName) => AddPersistentCall(target, methodName);

        public void Invoke() => InvokeCalls(call => ((UnityAction)call)());
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => AddCall(call);

        public void RemoveListener(UnityAction<T0> call) => RemoveCall(call);

        public void Invoke(T0 arg0) => InvokeCalls(call => ((UnityAction<T0>)call)(arg0));
    }
}
