// Stand-in for UnityEngine.GameObject (engine substitute for running the scripts outside Unity).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new();
        internal int sceneHandle;

        public Transform transform { get; }
        public bool activeSelf { get; internal set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

        public GameObject(string name)
        {
            this.name = name;
            // Every object gets a RectTransform here, while Unity gives a new GameObject a plain
            // Transform and uses RectTransform only for UI objects.
            transform = new RectTransform();
            Attach(transform);
            if (isAsset) return;
            sceneHandle = SceneManagement.SceneManager.ActiveHandle;
            Engine.roots.Add(this);
        }

        internal void Attach(Component component)
        {
            component.gameObject = this;
            component.isAsset = isAsset;
            components.Add(component);
            if (!isAsset && component is Behaviour b) Engine.behaviours.Add(b);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent required in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                var t = required.m_Type0;
                if (!t.IsAbstract && !t.IsInterface && typeof(Component).IsAssignableFrom(t) && GetComponent(t) is null)
                    AddComponent(t);
            }
            if (type == typeof(Transform) || type == typeof(RectTransform)) return transform;
            var component = (Component)Activator.CreateInstance(type, true);
            Attach(component);
            if (component is Behaviour behaviour && activeInHierarchy) Engine.Activate(behaviour);
            return component;
        }

        public Component GetComponent(Type type)
        {
            foreach (var c in components)
                if (!c.destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (var c in components)
                if (!c.destroyed && c is T t) list.Add(t);
            return list.ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            var all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(this, list, includeInactive);
            return list.ToArray();
        }

        private static void Collect<T>(GameObject go, List<T> list, bool includeInactive)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            list.AddRange(go.GetComponents<T>());
            foreach (var child in go.transform.children) Collect(child.gameObject, list, includeInactive);
        }

        public T GetComponentInParent<T>()
        {
            // Inactive parents are searched too, unlike Unity, whose GetComponentInParent without
            // includeInactive returns only components on active GameObjects.
            for (var t = transform; t is not null; t = t.parent)
                if (t.gameObject.GetComponent(typeof(T)) is T found) return found;
            return default;
        }

        public void SetActive(bool value)
        {
            if (activeSelf == value) return;
            bool was = activeInHierarchy;
            activeSelf = value;
            if (was == activeInHierarchy || isAsset) return;
            if (value) Engine.Activate(this);
            else Engine.Deactivate(this);
        }
    }
}
