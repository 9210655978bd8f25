// Stands in for what Unity's Object.Instantiate does: copy a GameObject tree with its components' serialized fields.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    /// <summary>
    /// Copies what Unity would serialize: public fields (unless [NonSerialized]) and [SerializeField]
    /// ones; references to objects inside the copied tree point to their copies.
    /// </summary>
    internal static class Cloning
    {
        /// <summary>
        /// worldPositionStays is ignored in this stub, which always parents with false and keeps
        /// local values; Unity's Instantiate with true keeps the world position instead.
        /// </summary>
        internal static Object Clone(Object original, Transform parent, bool worldPositionStays)
        {
            // Only a GameObject works as original here. Unity also accepts a Component and copies
            // its whole GameObject.
            GameObject source = original as GameObject;

            var map = new Dictionary<Object, Object>(ReferenceComparer.Instance);
            var pairs = new List<KeyValuePair<Component, Component>>();
            GameObject copy = CopyObjects(source, map, pairs);
            foreach (var pair in pairs) CopyFields(pair.Key, pair.Value, map);

            copy.name = source.name + "(Clone)";
            copy.transform.SetParent(parent, false);
            EngineLoop.TreeCreated(copy);
            return map[original];
        }

        private static GameObject CopyObjects(GameObject source, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            var copy = new GameObject(source.name);
            copy.tag = source.tag;
            if (!source.activeSelf) copy.SetActive(false);
            map[source] = copy;
            foreach (Component component in source.components)
            {
                Component made = copy.AddComponentQuietly(component.GetType());
                EngineLoop.ComponentAdded(made, wake: false);
                map[component] = made;
                pairs.Add(new KeyValuePair<Component, Component>(component, made));
            }
            foreach (Transform child in source.transform.children)
            {
                GameObject childCopy = CopyObjects(child.gameObject, map, pairs);
                childCopy.transform.SetParent(copy.transform, false);
            }
            return copy;
        }

        private static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (IsSerialized(field)) field.SetValue(to, CopyValue(field.GetValue(from), map));
                }
            }
        }

        private static bool IsSerialized(FieldInfo field)
        {
            if (field.IsInitOnly || field.IsLiteral || field.IsNotSerialized) return false;
            if (!field.IsPublic && !field.IsDefined(typeof(SerializeField), false)) return false;
            return CanStore(field.FieldType);
        }

        private static bool CanStore(Type type)
        {
            if (type.IsPrimitive || type.IsEnum || type == typeof(string)) return true;
            // A List<T> field fails this check and keeps whatever the new component built, whereas
            // Unity's Instantiate copies lists of serializable elements.
            if (typeof(Object).IsAssignableFrom(type) || typeof(UnityEventBase).IsAssignableFrom(type)) return true;
            // Own [Serializable] classes and structs (the game's and the stand-in's), not .NET's.
            return type.Assembly == typeof(Object).Assembly && type.IsDefined(typeof(SerializableAttribute), false) && !type.IsAbstract;
        }

        private static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            if (value == null) return null;
            Type type = value.GetType();
            if (value is Object obj) return map.TryGetValue(obj, out Object copy) ? copy : obj;
            if (type.IsPrimitive || type.IsEnum || value is string) return value;
            if (value is UnityEventBase unityEvent) return unityEvent.CopyFor(map);
            object newValue = Activator.CreateInstance(type, true);
            CopyFields(value, newValue, map);
            return newValue;
        }

        internal sealed class ReferenceComparer : IEqualityComparer<Object>
        {
            internal static readonly ReferenceComparer Instance = new ReferenceComparer();

            public bool Equals(Object x, Object y)
            {
                return ReferenceEquals(x, y);
            }

            public int GetHashCode(Object obj)
            {
                return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(obj);
            }
        }
    }
}
