// Stands in for Unity's UnityEngine.GameObject: a named, taggable, activatable holder of components.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool inScene;
        private bool active = true;

        public string tag = "Untagged";

        public GameObject(string name)
        {
            this.name = name;
            components.Add(new Transform { owner = this });
            EngineLoop.Register(this);
        }

        public Transform transform { get { return (Transform)components[0]; } }

        public GameObject gameObject { get { return this; } }

        public bool activeSelf { get { return active; } }

        public bool activeInHierarchy
        {
            get
            {
                Transform parent = transform.parent;
                return active && (parent == null || parent.gameObject.activeInHierarchy);
            }
        }

        /// <summary>
        /// Activating runs Awake (first time) on the scripts that become active;
        /// deactivating stops their coroutines.
        /// </summary>
        public void SetActive(bool value)
        {
            if (active == value) return;
            bool wasActive = activeInHierarchy;
            active = value;
            if (wasActive != activeInHierarchy) EngineLoop.ActiveChanged(this, activeInHierarchy);
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T found) return found;
            }
            return default(T);
        }

        /// <summary>
        /// Depth first through this object and its children, active objects only unless asked.
        /// </summary>
        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            if (includeInactive || activeInHierarchy)
            {
                T found = GetComponent<T>();
                if (found != null) return found;
            }
            foreach (Transform child in transform.children)
            {
                T found = child.gameObject.GetComponentInChildren<T>(includeInactive);
                if (found != null) return found;
            }
            return default(T);
        }

        /// <summary>
        /// After the scene has loaded, a script added to an active object gets Awake at once, and
        /// Start before the next frame.
        /// </summary>
        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            Component component = AddComponentQuietly(componentType);
            EngineLoop.ComponentAdded(component);
            return component;
        }

        /// <summary>
        /// Adds without running any life-cycle method (used while cloning). A RectTransform replaces
        /// the plain Transform, keeping its place in the hierarchy, as in Unity.
        /// </summary>
        internal Component AddComponentQuietly(Type componentType)
        {
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                Transform old = transform;
                if (componentType == old.GetType()) return old;
                var replacement = (Transform)Activator.CreateInstance(componentType);
                replacement.owner = this;
                replacement.TakeOver(old);
                old.destroyed = true;
                components[0] = replacement;
                return replacement;
            }
            var component = (Component)Activator.CreateInstance(componentType);
            component.owner = this;
            components.Add(component);
            return component;
        }

        /// <summary>
        /// Finds an active object by name, or by path "Root/Child" (the last names of its hierarchy).
        /// </summary>
        public static GameObject Find(string name)
        {
            string[] parts = name.Split('/');
            foreach (GameObject go in EngineLoop.SceneObjects)
            {
                if (go.destroyed || !go.activeInHierarchy) continue;
                if (MatchesPath(go.transform, parts)) return go;
            }
            return null;
        }

        private static bool MatchesPath(Transform t, string[] parts)
        {
            for (int i = parts.Length - 1; i >= 0; i--)
            {
                if (t == null || t.name != parts[i]) return false;
                t = t.parent;
            }
            return true;
        }

        /// <summary>
        /// The first active object with the tag, or null.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag)
        {
            foreach (GameObject go in EngineLoop.SceneObjects)
            {
                if (!go.destroyed && go.activeInHierarchy && go.tag == tag) return go;
            }
            return null;
        }
    }
}
