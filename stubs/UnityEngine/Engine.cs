// Stand-in for the Unity engine's player loop (stand-in-only API for the host and tests): frames, scene loads, object lifetimes and messages.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static List<MonoBehaviour> pendingStart = new List<MonoBehaviour>();
        static List<Object> destroyQueue = new List<Object>();
        // Not null while a scene is being built: Awake/OnEnable wait for the builder to return.
        static List<MonoBehaviour> deferred;
        static bool buildingAssets;
        static string pendingLoad;
        static string activeScene = "";
        internal static int frameCount;

        public static string ActiveSceneName { get { return activeScene; } }

        public static void RegisterScene(string name, Action build)
        {
            scenes[name] = build;
        }

        internal static bool HasScene(string name)
        {
            return name != null && scenes.ContainsKey(name);
        }

        static void RequireScene(string name)
        {
            if (!HasScene(name)) throw new ArgumentException("Scene '" + name + "' is not registered.");
        }

        // Unloads the scene's objects (not kept ones), builds the named scene, raises sceneLoaded.
        public static void LoadScene(string name)
        {
            RequireScene(name);
            foreach (GameObject go in objects.ToArray())
            {
                if (!go.destroyed && !go.isAsset && !go.kept && go.transform.parent == null) DestroyGameObject(go);
            }
            objects.RemoveAll(g => g.destroyed);
            activeScene = name;
            List<MonoBehaviour> created = deferred = new List<MonoBehaviour>();
            try
            {
                scenes[name]();
            }
            finally
            {
                deferred = null;
            }
            foreach (MonoBehaviour mb in created) Activate(mb);
            SceneManager.RaiseSceneLoaded(new Scene(name));
        }

        internal static void RequestLoad(string name)
        {
            RequireScene(name);
            pendingLoad = name;
        }

        // Every GameObject created inside is an asset (a prefab): no messages, not findable, never unloaded.
        public static void BuildAssets(Action build)
        {
            bool outer = buildingAssets;
            buildingAssets = true;
            try
            {
                build();
            }
            finally
            {
                buildingAssets = outer;
            }
        }

        public static void Frame(float seconds)
        {
            frameCount++;
            Time.Advance(seconds);
            Input.BeginFrame();
            objects.RemoveAll(g => g.destroyed);
            behaviours.RemoveAll(b => b.destroyed);

            List<MonoBehaviour> starting = pendingStart;
            pendingStart = new List<MonoBehaviour>();
            foreach (MonoBehaviour mb in starting)
            {
                if (mb.destroyed) continue;
                if (!mb.enabled || !mb.gameObject.activeInHierarchy)
                {
                    pendingStart.Add(mb);
                    continue;
                }
                mb.started = true;
                Call(mb, "Start");
            }

            MonoBehaviour[] all = behaviours.ToArray();
            foreach (MonoBehaviour mb in all)
            {
                if (Runs(mb)) Call(mb, "Update");
            }
            foreach (MonoBehaviour mb in all)
            {
                if (mb.destroyed || mb.coroutines.Count == 0 || !mb.gameObject.activeInHierarchy) continue;
                foreach (Coroutine co in mb.coroutines.ToArray())
                {
                    if (co.Ready()) co.Step();
                }
                mb.coroutines.RemoveAll(c => c.done);
            }
            foreach (MonoBehaviour mb in all)
            {
                if (Runs(mb)) Call(mb, "LateUpdate");
            }
            // Physics steps once per frame here, after LateUpdate; Unity runs its fixed-timestep
            // physics before Update, zero or more times a frame depending on the time that has
            // passed.
            Physics.Step();

            while (destroyQueue.Count > 0)
            {
                List<Object> queue = destroyQueue;
                destroyQueue = new List<Object>();
                foreach (Object o in queue) DestroyNow(o);
            }
            if (pendingLoad != null)
            {
                string name = pendingLoad;
                pendingLoad = null;
                LoadScene(name);
            }
            Input.EndFrame();
        }

        static bool Runs(MonoBehaviour mb)
        {
            return !mb.destroyed && mb.started && mb.enabled && mb.gameObject.activeInHierarchy;
        }

        // For tests: every object goes and all engine state starts over. As when the player quits,
        // live objects get OnDisable and OnDestroy.
        public static void Reset()
        {
            foreach (GameObject go in objects.ToArray())
            {
                if (go.transform.parent == null) DestroyGameObject(go);
            }
            objects.Clear();
            behaviours.Clear();
            pendingStart.Clear();
            destroyQueue.Clear();
            deferred = null;
            buildingAssets = false;
            pendingLoad = null;
            scenes.Clear();
            activeScene = "";
            frameCount = 0;
            Time.Reset();
            Input.Reset();
            Screen.Reset();
            PlayerPrefs.Reset();
            Resources.Reset();
            Application.Reset();
            SceneManager.Reset();
            Physics.Reset();
        }

        // Objects ---------------------------------------------------------------------------------

        internal static void Register(GameObject go)
        {
            go.isAsset = buildingAssets;
            objects.Add(go);
        }

        internal static void Added(Component c)
        {
            // Scripts of assets (prefabs) never run, so they are not in the frame's list.
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb == null || mb.gameObject.isAsset) return;
            behaviours.Add(mb);
            Activate(mb);
        }

        // A cloned hierarchy (root first) is complete: its scripts wake up.
        internal static void Created(List<GameObject> made)
        {
            foreach (GameObject go in made)
            {
                if (go.isAsset) continue;
                foreach (Component c in go.components)
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb != null) behaviours.Add(mb);
                }
            }
            ActiveChanged(made[0], true);
        }

        internal static void Keep(GameObject go, bool kept)
        {
            go.kept = kept;
            for (int i = 0; i < go.transform.childCount; i++) Keep(go.transform.GetChild(i).gameObject, kept);
        }

        internal static List<T> FindAll<T>(bool first) where T : Object
        {
            List<T> found = new List<T>();
            foreach (GameObject go in objects)
            {
                if (go.isAsset || !go.activeInHierarchy) continue;
                foreach (Component c in go.components)
                {
                    T t = c as T;
                    if (t == null) continue;
                    found.Add(t);
                    if (first) return found;
                }
            }
            return found;
        }

        internal static GameObject FindByName(string name)
        {
            foreach (GameObject go in objects)
            {
                if (!go.isAsset && go.name == name && go.activeInHierarchy) return go;
            }
            return null;
        }

        // Messages ---------------------------------------------------------------------------------

        // Awake once, then OnEnable if enabled; Start is queued for the next frame.
        static void Activate(MonoBehaviour mb)
        {
            GameObject go = mb.gameObject;
            if (mb.destroyed || go.isAsset || !go.activeInHierarchy) return;
            if (deferred != null)
            {
                deferred.Add(mb);
                return;
            }
            if (!mb.awoken)
            {
                mb.awoken = true;
                Call(mb, "Awake");
                if (mb.destroyed || !go.activeInHierarchy) return;
            }
            if (mb.enabled && !mb.onEnabled)
            {
                mb.onEnabled = true;
                Call(mb, "OnEnable");
            }
            if (!mb.started && !mb.startQueued)
            {
                mb.startQueued = true;
                pendingStart.Add(mb);
            }
        }

        static void Deactivate(MonoBehaviour mb)
        {
            mb.StopAllCoroutines();
            if (!mb.onEnabled) return;
            mb.onEnabled = false;
            Call(mb, "OnDisable");
        }

        internal static void ActiveChanged(GameObject go, bool active)
        {
            if (go.isAsset) return;
            if (active) ActivateTree(go.transform);
            else DeactivateTree(go.transform, true);
        }

        static void ActivateTree(Transform t)
        {
            if (!t.gameObject.activeInHierarchy) return;
            foreach (Component c in t.gameObject.components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null) Activate(mb);
            }
            for (int i = 0; i < t.childCount; i++) ActivateTree(t.GetChild(i));
        }

        // Only the part of the tree that was active: children inactive by themselves are skipped.
        static void DeactivateTree(Transform t, bool top)
        {
            if (!top && !t.gameObject._active) return;
            foreach (Component c in t.gameObject.components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null && !mb.destroyed) Deactivate(mb);
            }
            for (int i = 0; i < t.childCount; i++) DeactivateTree(t.GetChild(i), false);
        }

        internal static void EnabledChanged(MonoBehaviour mb)
        {
            GameObject go = mb.gameObject;
            if (go == null || go.isAsset || !mb.awoken || !go.activeInHierarchy) return;
            if (mb.enabled) Activate(mb);
            else if (mb.onEnabled)
            {
                mb.onEnabled = false;
                Call(mb, "OnDisable");
            }
        }

        // Destruction ------------------------------------------------------------------------------

        internal static void QueueDestroy(Object obj)
        {
            if (obj != null) destroyQueue.Add(obj);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj == null) return;
            GameObject go = obj as GameObject;
            Component c = obj as Component;
            // A Transform is skipped without a word; Unity also refuses to destroy a Transform,
            // but it logs an error.
            if (go != null) DestroyGameObject(go);
            else if (c is Transform) return;
            else if (c != null) DestroyComponent(c);
            else obj.destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null)
            {
                Deactivate(mb);
                if (mb.awoken && !c.destroyed) Call(mb, "OnDestroy");
            }
            c.destroyed = true;
            c.gameObject.components.Remove(c);
        }

        // OnDisable for the active part, then OnDestroy for scripts that got Awake, then the whole
        // hierarchy is gone and leaves its parent.
        static void DestroyGameObject(GameObject go)
        {
            if (go.destroyed) return;
            if (!go.isAsset && go.activeInHierarchy) DeactivateTree(go.transform, true);
            List<GameObject> tree = new List<GameObject>();
            Gather(go.transform, tree);
            foreach (GameObject g in tree)
            {
                foreach (Component c in g.components.ToArray())
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb != null && mb.awoken && !mb.destroyed) Call(mb, "OnDestroy");
                }
            }
            foreach (GameObject g in tree)
            {
                g.destroyed = true;
                foreach (Component c in g.components)
                {
                    c.destroyed = true;
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb != null) mb.StopAllCoroutines();
                }
            }
            go.transform.Link(null);
        }

        static void Gather(Transform t, List<GameObject> tree)
        {
            tree.Add(t.gameObject);
            for (int i = 0; i < t.childCount; i++) Gather(t.GetChild(i), tree);
        }

        // Reflection -------------------------------------------------------------------------------

        static readonly Dictionary<(Type, string), (MethodInfo, int)> messages = new Dictionary<(Type, string), (MethodInfo, int)>();

        // The most-derived method of that name, whatever its accessibility, and its parameter count.
        static (MethodInfo, int) Message(Type type, string name)
        {
            (Type, string) key = (type, name);
            (MethodInfo, int) cached;
            if (messages.TryGetValue(key, out cached)) return cached;
            MethodInfo found = null;
            for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == name && m.GetParameters().Length <= 1)
                    {
                        found = m;
                        break;
                    }
                }
            }
            cached = (found, found == null ? 0 : found.GetParameters().Length);
            messages[key] = cached;
            return cached;
        }

        static void Call(MonoBehaviour mb, string name)
        {
            (MethodInfo m, int count) = Message(mb.GetType(), name);
            // The return value is dropped, so an IEnumerator Start or other iterator message never
            // runs its body here; Unity runs an IEnumerator Start as a coroutine.
            if (m != null && count == 0) m.Invoke(mb, BindingFlags.DoNotWrapExceptions, null, null, null);
        }

        // Invokes the message on every enabled MonoBehaviour of go, passing arg to a one-parameter method.
        internal static void SendMessageTo(GameObject go, string message, object arg)
        {
            foreach (Component c in go.components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb == null || mb.destroyed || !mb.enabled) continue;
                (MethodInfo m, int count) = Message(mb.GetType(), message);
                if (m == null) continue;
                object[] args = count == 0 ? null : new object[] { arg };
                m.Invoke(mb, BindingFlags.DoNotWrapExceptions, null, args, null);
            }
        }
    }
}
