// Stand-in for UnityEngine.GameObject (Unity engine): a named, layered object holding a list of components, active or not.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> components = new List<Component>();
        [NonSerialized] internal bool _active = true;
        [NonSerialized] internal bool isAsset;
        [NonSerialized] internal bool kept;
        [NonSerialized] Transform _transform;

        public GameObject(string name) : this(typeof(Transform), name)
        {
        }

        // A RectTransform among the types replaces the Transform.
        public GameObject(string name, params Type[] components)
            : this(Array.IndexOf(components, typeof(RectTransform)) >= 0 ? typeof(RectTransform) : typeof(Transform), name)
        {
            foreach (Type t in components)
            {
                if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
            }
        }

        internal GameObject(Type transformType, string name)
        {
            this.name = name;
            _transform = (Transform)Attach((Component)Activator.CreateInstance(transformType, true));
            Engine.Register(this);
        }

        public Transform transform { get { return _transform; } }
        public GameObject gameObject { get { return this; } }
        /// <summary>
        /// Any int is stored; Unity rejects a layer outside 0 to 31 with an error.
        /// </summary>
        public int layer { get; set; }
        public bool activeSelf { get { return _active; } }

        public bool activeInHierarchy
        {
            get
            {
                // A destroyed object simply reads as inactive here, where Unity throws a
                // MissingReferenceException for a destroyed GameObject.
                if (destroyed || !_active) return false;
                Transform p = _transform.parent;
                return p == null || p.gameObject.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            // SetActive on a destroyed object is silently ignored here; Unity throws.
            if (_active == value || destroyed) return;
            bool was = activeInHierarchy;
            _active = value;
            if (activeInHierarchy != was) Engine.ActiveChanged(this, !was);
        }

        // Active objects of the loaded scenes only.
        public static GameObject Find(string name)
        {
            // Only an exact name match counts; Unity's Find also takes a slash-separated path
            // through the hierarchy.
            return Engine.FindByName(name);
        }

        internal Component Attach(Component c)
        {
            c._gameObject = this;
            components.Add(c);
            return c;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            Component c = Attach((Component)Activator.CreateInstance(componentType, true));
            Engine.Added(c);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T) return (T)(object)c;
            }
            return default(T);
        }

        public T[] GetComponents<T>()
        {
            List<T> found = new List<T>();
            foreach (Component c in components)
            {
                if (c is T) found.Add((T)(object)c);
            }
            return found.ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            List<T> found = new List<T>();
            Collect(_transform, includeInactive, true, found);
            return found.Count > 0 ? found[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> found = new List<T>();
            Collect(_transform, includeInactive, false, found);
            return found.ToArray();
        }

        static void Collect<T>(Transform t, bool includeInactive, bool first, List<T> found)
        {
            if (!includeInactive && !t.gameObject.activeInHierarchy) return;
            foreach (Component c in t.gameObject.components)
            {
                if (!(c is T)) continue;
                found.Add((T)(object)c);
                if (first) return;
            }
            for (int i = 0; i < t.childCount && !(first && found.Count > 0); i++)
            {
                Collect(t.GetChild(i), includeInactive, first, found);
            }
        }

        // Starts at this object and walks up; inactive objects are skipped.
        public T GetComponentInParent<T>()
        {
            for (Transform t = _transform; t != null; t = t.parent)
            {
                if (!t.gameObject.activeInHierarchy) continue;
                T c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default(T);
        }
    }
}
