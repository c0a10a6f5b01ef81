// Stand-in for UnityEngine.Object: null semantics, Instantiate, Destroy (engine substitute for running the scripts outside Unity).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        private static int nextId;
        private readonly int id = ++nextId;
        private string objectName = "";
        internal bool destroyed;
        internal bool isAsset = Engine.assetScope > 0;

        public virtual string name { get => objectName; set => objectName = value; }
        public int GetInstanceID() => id;

        private static bool IsNull(Object o) => o is null || o.destroyed;

        public static bool operator ==(Object a, Object b)
        {
            if (IsNull(a) || IsNull(b)) return IsNull(a) && IsNull(b);
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);
        public override bool Equals(object other) => other is Object o ? this == o : other == null && IsNull(this);
        public override int GetHashCode() => id;
        /// <summary>
        /// Gives the bare name, where Unity's ToString also appends the type in parentheses.
        /// </summary>
        public override string ToString() => name;

        /// <summary>Takes effect at the end of the frame.</summary>
        public static void Destroy(Object obj)
        {
            if (!IsNull(obj)) Engine.destroyQueue.Add(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (go is null) return;
            // A child object marks its whole hierarchy's root as kept, whereas Unity accepts only
            // root objects (or their components) and just warns for a child.
            var root = go.transform.root.gameObject;
            root.sceneHandle = SceneManagement.SceneManager.DontDestroyHandle;
        }

        /// <summary>
        /// Clones the hierarchy; serialized fields are copied and references inside the clone are
        /// remapped. A null or destroyed parent puts the clone at the root of the active scene.
        /// </summary>
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            var source = original as GameObject ?? ((Component)(Object)original).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject clone;
            Engine.suspend++;
            try
            {
                clone = CloneTree(source, map);
                clone.name = source.name + "(Clone)";
                foreach (var pair in map)
                    if (pair.Key is Component from && from is not Transform)
                        CopyFields(from, pair.Value, from.GetType(), map);
                clone.transform.parent = parent ? parent : null;
            }
            finally { Engine.suspend--; }
            Engine.Activate(clone);
            return (T)map[original];
        }

        private static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name) { activeSelf = source.activeSelf };
            map[source] = go;
            map[source.transform] = go.transform;
            source.transform.CopyTo(go.transform);
            foreach (var c in source.components)
            {
                if (c is Transform) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                go.Attach(copy);
                map[c] = copy;
            }
            foreach (var child in source.transform.children)
                CloneTree(child.gameObject, map).transform.parent = go.transform;
            return go;
        }

        internal static bool IsSerialized(FieldInfo f) =>
            !f.IsStatic && !f.IsDefined(typeof(NonSerializedAttribute), false) && !f.IsInitOnly && !f.IsLiteral &&
            (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) &&
            !typeof(Delegate).IsAssignableFrom(f.FieldType);

        private static void CopyFields(object from, object to, Type type, Dictionary<Object, Object> map)
        {
            for (var t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (IsSerialized(f) && Copyable(f.FieldType))
                        f.SetValue(to, CopyValue(f.GetValue(from), map));
        }

        /// <summary>
        /// Broader than Unity's serializer, which skips interface fields and structs or classes
        /// lacking [Serializable]; here any value type and any interface field is copied too.
        /// </summary>
        private static bool Copyable(Type t) =>
            t.IsValueType || t == typeof(string) || t.IsInterface || typeof(Object).IsAssignableFrom(t) || t.IsArray ||
            (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) || t.IsDefined(typeof(SerializableAttribute), false);

        private static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var mapped) ? mapped : o;
                case string or ValueType: return value;
                case Array array:
                    var newArray = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++) newArray.SetValue(CopyValue(array.GetValue(i), map), i);
                    return newArray;
                case IList list when value.GetType().IsGenericType:
                    var newList = (IList)Activator.CreateInstance(value.GetType());
                    foreach (var item in list) newList.Add(CopyValue(item, map));
                    return newList;
            }
            var type = value.GetType();
            if (!type.IsDefined(typeof(SerializableAttribute), false)) return value;
            var copy = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
                ? Activator.CreateInstance(type, true)
                : RuntimeHelpers.GetUninitializedObject(type);
            CopyFields(value, copy, type, map);
            return copy;
        }
    }
}
