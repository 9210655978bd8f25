// Stands in for Unity's UnityEngine.Object, Component, Behaviour and MonoBehaviour (plain C#, no engine).
using System;
using System.Collections;

namespace UnityEngine
{
    /// <summary>
    /// Base of everything the scene holds. Like Unity, a destroyed object compares equal to null
    /// and is false in `if (obj)`.
    /// </summary>
    public class Object
    {
        private string objectName = "";
        internal bool destroyed;

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value; }
        }

        internal static bool IsDead(Object o)
        {
            return ReferenceEquals(o, null) || o.destroyed;
        }

        public static implicit operator bool(Object o)
        {
            return !IsDead(o);
        }

        public static bool operator ==(Object a, Object b)
        {
            bool deadA = IsDead(a);
            bool deadB = IsDead(b);
            if (deadA || deadB) return deadA && deadB;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            if (other is Object o) return this == o;
            return other == null && IsDead(this);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Destroys a GameObject (with its children) after the current frame, as Unity does.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (IsDead(obj)) return;
            EngineLoop.QueueDestroy(obj);
        }

        /// <summary>
        /// Clones a GameObject tree and puts the clone under parent. Serialized fields are copied;
        /// references into the cloned tree point to the clones.
        /// </summary>
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            return (T)Cloning.Clone(original, parent, worldPositionStays);
        }
    }

    /// <summary>
    /// Something attached to a GameObject.
    /// </summary>
    public class Component : Object
    {
        internal GameObject owner;

        public GameObject gameObject { get { return owner; } }

        public Transform transform { get { return owner.transform; } }

        public override string name
        {
            get { return owner.name; }
            set { owner.name = value; }
        }

        public T GetComponent<T>()
        {
            return owner.GetComponent<T>();
        }

        public T GetComponentInChildren<T>()
        {
            return owner.GetComponentInChildren<T>();
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return owner.GetComponentInChildren<T>(includeInactive);
        }
    }

    public class Behaviour : Component
    {
    }

    /// <summary>
    /// A script. EngineLoop calls its Awake, Start and Update (public or
    /// private) and runs its coroutines.
    /// </summary>
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;

        /// <summary>
        /// Runs the routine at once up to its first yield; the rest runs on the frames that follow.
        /// Like Unity, an inactive object can't start one (logged, null returned).
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy || destroyed)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            return EngineLoop.StartCoroutine(this, routine);
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null && routine.owner == this) routine.Stop();
        }
    }
}
