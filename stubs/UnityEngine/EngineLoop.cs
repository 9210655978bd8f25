// Not Unity API: the stand-in's driver for the host and tests (scene registry, life cycle, frames and the virtual clock).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Runs the scene as Unity would, on a virtual clock: Reset() - build the scene - LoadScene()
    /// (Awake all, then Start all) - Frame() or RunUntilIdle() after each input.
    /// </summary>
    public static class EngineLoop
    {
        /// <summary>Length of one frame in virtual seconds.</summary>
        public const double FrameSeconds = 1.0 / 30.0;

        internal static readonly List<GameObject> SceneObjects = new List<GameObject>();
        private static readonly List<MonoBehaviour> scripts = new List<MonoBehaviour>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<Object> toDestroy = new List<Object>();
        private static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();

        /// <summary>True from Reset until LoadScene: objects and components are only recorded.</summary>
        public static bool IsLoading { get; private set; } = true;

        /// <summary>Virtual seconds since Reset (Time.time).</summary>
        public static double Now { get; private set; }

        public static int FrameCount { get; private set; }

        /// <summary>Every object of the scene, inactive ones too, in creation order.</summary>
        public static IReadOnlyList<GameObject> Objects { get { return SceneObjects; } }

        /// <summary>
        /// Destroys everything, sets the clock to 0, drops all coroutines and the log, clears the
        /// stand-ins' test switches, and enters loading mode. (PreviewLabs.PlayerPrefs stays loaded, as
        /// a static store survives a scene load; a new persistentDataPath makes it read its file again.)
        /// </summary>
        public static void Reset()
        {
            foreach (GameObject go in SceneObjects)
            {
                foreach (Component c in go.components) c.destroyed = true;
                go.destroyed = true;
            }
            SceneObjects.Clear();
            scripts.Clear();
            foreach (Coroutine c in coroutines) c.Stop();
            coroutines.Clear();
            toDestroy.Clear();
            Now = 0;
            FrameCount = 0;
            IsLoading = true;
            Debug.Entries.Clear();
            global::GameAdManager.VideoFails = false;
            Purchasing.BillingStandIn.Paid = false;
        }

        /// <summary>
        /// Ends loading: Awake for every script on an active object in creation order,
        /// then Start for every one.
        /// </summary>
        public static void LoadScene()
        {
            IsLoading = false;
            foreach (MonoBehaviour mb in scripts.ToArray())
            {
                if (!mb.destroyed && !mb.awoken && mb.gameObject.activeInHierarchy) Wake(mb);
            }
            RunStarts();
        }

        /// <summary>
        /// One frame of FrameSeconds: pending Starts, Update of the active scripts, the
        /// coroutines that are due, then the destroys asked for.
        /// </summary>
        public static void Frame()
        {
            Step(Now + FrameSeconds);
        }

        /// <summary>
        /// Runs frames while something is due; when only WaitForSeconds are left, jumps the clock to the
        /// earliest wake-up. Returns true when idle (nothing left, or only WaitUntil with false
        /// predicates: input is awaited), false when maxSeconds of virtual time would be passed.
        /// </summary>
        public static bool RunUntilIdle(float maxSeconds = 60f)
        {
            double end = Now + maxSeconds;
            while (true)
            {
                double next = Now + FrameSeconds;
                if (!HasWorkAt(next))
                {
                    double? wake = EarliestWake();
                    if (wake == null) return true;
                    next = Math.Max(next, wake.Value);
                }
                if (next > end + 1e-9) return false;
                Step(next);
            }
        }

        /// <summary>
        /// Takes a tree out of the scene so it serves as a prefab for Instantiate: it is not found,
        /// updated or woken; its clones are.
        /// </summary>
        public static GameObject MakePrefab(GameObject root)
        {
            foreach (GameObject go in Tree(root))
            {
                go.inScene = false;
                SceneObjects.RemoveAll(o => ReferenceEquals(o, go));
                scripts.RemoveAll(mb => ReferenceEquals(mb.gameObject, go));
            }
            return root;
        }

        private static void Step(double time)
        {
            FrameCount++;
            Now = time;
            RunStarts();
            foreach (MonoBehaviour mb in scripts.ToArray())
            {
                if (!mb.destroyed && mb.started && mb.gameObject.activeInHierarchy) Call(mb, "Update");
            }
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.finished) continue;
                if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy) c.Stop();
                else if (c.IsDue(FrameCount, Now)) c.Resume();
            }
            coroutines.RemoveAll(c => c.finished);
            FlushDestroys();
        }

        private static bool HasWorkAt(double time)
        {
            if (toDestroy.Count > 0) return true;
            foreach (MonoBehaviour mb in scripts)
            {
                if (NeedsStart(mb)) return true;
            }
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (!c.finished && c.IsDue(FrameCount + 1, time)) return true;
            }
            return false;
        }

        private static double? EarliestWake()
        {
            double? earliest = null;
            foreach (Coroutine c in coroutines)
            {
                double? wake = c.finished ? null : c.WakeTime;
                if (wake != null && (earliest == null || wake < earliest)) earliest = wake;
            }
            return earliest;
        }

        private static bool NeedsStart(MonoBehaviour mb)
        {
            return !mb.destroyed && mb.awoken && !mb.started && mb.gameObject.activeInHierarchy;
        }

        private static void RunStarts()
        {
            foreach (MonoBehaviour mb in scripts.ToArray())
            {
                if (!NeedsStart(mb)) continue;
                mb.started = true;
                Call(mb, "Start");
            }
        }

        private static void Wake(MonoBehaviour mb)
        {
            if (!mb.awoken)
            {
                mb.awoken = true;
                Call(mb, "Awake");
            }
        }

        /// <summary>
        /// Calls a life-cycle method (public or private) if the script has one.
        /// An exception is logged, as Unity does, and the game goes on.
        /// </summary>
        private static void Call(MonoBehaviour mb, string methodName)
        {
            MethodInfo method = FindMethod(mb.GetType(), methodName);
            if (method == null) return;
            try
            {
                method.Invoke(mb, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        private static MethodInfo FindMethod(Type type, string methodName)
        {
            string key = type.FullName + "." + methodName;
            if (methods.TryGetValue(key, out MethodInfo found)) return found;
            found = type.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            methods[key] = found;
            return found;
        }

        private static List<GameObject> Tree(GameObject root)
        {
            var list = new List<GameObject> { root };
            foreach (Transform child in root.transform.children) list.AddRange(Tree(child.gameObject));
            return list;
        }

        // ---- calls from the object model ----

        internal static void Register(GameObject go)
        {
            go.inScene = true;
            SceneObjects.Add(go);
        }

        internal static void ComponentAdded(Component component, bool wake = true)
        {
            if (!(component is MonoBehaviour mb) || !mb.gameObject.inScene) return;
            scripts.Add(mb);
            if (wake && !IsLoading && mb.gameObject.activeInHierarchy) Wake(mb);
        }

        /// <summary>
        /// A freshly cloned tree wakes like an activated one.
        /// </summary>
        internal static void TreeCreated(GameObject root)
        {
            if (root.inScene && root.activeInHierarchy) ActiveChanged(root, true);
        }

        /// <summary>
        /// go became active or inactive in the hierarchy: wake or disable the scripts below it that follow.
        /// </summary>
        internal static void ActiveChanged(GameObject go, bool nowActive)
        {
            if (!go.inScene || IsLoading) return;
            foreach (Component c in go.components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || mb.destroyed) continue;
                if (nowActive)
                {
                    Wake(mb);
                }
                else
                {
                    StopCoroutines(mb);
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                if (child.gameObject.activeSelf) ActiveChanged(child.gameObject, nowActive);
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var coroutine = new Coroutine(owner, routine);
            coroutines.Add(coroutine);
            coroutine.Resume();
            return coroutine;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine c in coroutines)
            {
                if (ReferenceEquals(c.owner, owner)) c.Stop();
            }
        }

        internal static void QueueDestroy(Object obj)
        {
            if (!toDestroy.Exists(o => ReferenceEquals(o, obj))) toDestroy.Add(obj);
        }

        private static void FlushDestroys()
        {
            while (toDestroy.Count > 0)
            {
                Object[] batch = toDestroy.ToArray();
                toDestroy.Clear();
                foreach (Object obj in batch) DestroyNow(obj);
            }
        }

        private static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                Transform parent = go.transform.parent;
                if (!ReferenceEquals(parent, null)) parent.children.RemoveAll(t => ReferenceEquals(t, go.transform));
                foreach (GameObject part in Tree(go))
                {
                    foreach (Component c in part.components.ToArray()) DestroyComponent(c);
                    part.destroyed = true;
                    SceneObjects.RemoveAll(o => ReferenceEquals(o, part));
                }
            }
        }

        private static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                StopCoroutines(mb);
                scripts.RemoveAll(s => ReferenceEquals(s, mb));
            }
            c.destroyed = true;
        }
    }
}
