// Stand-in for UnityEngine.Object (Unity engine): names, "fake null" after destruction, Destroy, Instantiate and FindObjectsOfType.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        [NonSerialized] string _name = "";
        [NonSerialized] internal bool destroyed;

        // A component shares its GameObject's name.
        public string name
        {
            get { Component c = this as Component; return c != null ? c.gameObject._name : _name; }
            set { Component c = this as Component; if (c != null) c.gameObject._name = value; else _name = value; }
        }

        static bool IsNull(Object o)
        {
            return (object)o == null || o.destroyed;
        }

        public static bool operator ==(Object x, Object y)
        {
            bool xNull = IsNull(x), yNull = IsNull(y);
            if (xNull || yNull) return xNull && yNull;
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y)
        {
            return !(x == y);
        }

        public static implicit operator bool(Object exists)
        {
            return !IsNull(exists);
        }

        public override bool Equals(object other)
        {
            if (other != null && !(other is Object)) return false;
            return this == (Object)other;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        // Takes effect at the end of the frame.
        public static void Destroy(Object obj)
        {
            Engine.QueueDestroy(obj);
        }

        public static void DestroyImmediate(Object obj)
        {
            Engine.DestroyNow(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject;
            Component c = target as Component;
            if (c != null) go = c.gameObject;
            // A child object makes its whole root hierarchy persist here; Unity only logs a
            // warning for a GameObject that is not a root and keeps nothing.
            if (go != null) Engine.Keep(go.transform.root.gameObject, true);
        }

        // Active components of the loaded scenes (and kept objects); never assets or destroyed ones.
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return Engine.FindAll<T>(false).ToArray();
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            List<T> found = Engine.FindAll<T>(true);
            return found.Count > 0 ? found[0] : null;
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Clone(original, null);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Clone(original, new KeyValuePair<Vector3, Quaternion>(position, rotation));
        }

        // Cloning -------------------------------------------------------------------------------

        static Object Clone(Object original, KeyValuePair<Vector3, Quaternion>? pose)
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject;
            if (source == null && original is Component) source = ((Component)original).gameObject;
            if (source == null)
            {
                // An asset (Material, ScriptableObject…): a copy of its fields.
                Object copy = (Object)original.MemberwiseClone();
                copy.destroyed = false;
                foreach (FieldInfo f in Fields(copy.GetType(), true))
                {
                    f.SetValue(copy, CopyValue(f.GetValue(original), null, 0));
                }
                copy._name = original._name + "(Clone)";
                return copy;
            }

            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            List<GameObject> made = new List<GameObject>();
            GameObject root = CloneObjects(source.transform, null, map, made);
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (!(pair.Key is Component)) continue;
                foreach (FieldInfo f in Fields(pair.Key.GetType(), false))
                {
                    f.SetValue(pair.Value, CopyValue(f.GetValue(pair.Key), map, 0));
                }
            }
            root._name = source._name + "(Clone)";
            Transform t = root.transform;
            t.localPosition = pose.HasValue ? pose.Value.Key : source.transform.position;
            t.localRotation = pose.HasValue ? pose.Value.Value : source.transform.rotation;
            Engine.Created(made);
            return original is GameObject ? root : map[original];
        }

        static GameObject CloneObjects(Transform from, Transform parent, Dictionary<Object, Object> map, List<GameObject> made)
        {
            GameObject src = from.gameObject;
            GameObject go = new GameObject(from.GetType(), src._name);
            go.layer = src.layer;
            go._active = src._active;
            made.Add(go);
            map[src] = go;
            map[from] = go.transform;
            for (int i = 1; i < src.components.Count; i++)
            {
                Component c = src.components[i];
                map[c] = go.Attach((Component)Activator.CreateInstance(c.GetType(), true));
            }
            go.transform.Link(parent);
            for (int i = 0; i < from.childCount; i++)
            {
                CloneObjects(from.GetChild(i), go.transform, map, made);
            }
            return go;
        }

        static readonly Dictionary<Type, List<FieldInfo>> fieldCache = new Dictionary<Type, List<FieldInfo>>();
        static readonly Dictionary<Type, List<FieldInfo>> allFieldCache = new Dictionary<Type, List<FieldInfo>>();

        // The fields Unity serializes: every field of an engine stand-in type; public or
        // [SerializeField] fields of serializable types elsewhere; never [NonSerialized] ones.
        static List<FieldInfo> Fields(Type type, bool all)
        {
            Dictionary<Type, List<FieldInfo>> cache = all ? allFieldCache : fieldCache;
            List<FieldInfo> list;
            if (cache.TryGetValue(type, out list)) return list;
            list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (all)
                    {
                        if (!NotSerialized(f)) list.Add(f);
                    }
                    else if (!NotSerialized(f) && (IsEngine(t)
                        || ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsInitOnly && Serializable(f.FieldType))))
                    {
                        list.Add(f);
                    }
                }
            }
            cache[type] = list;
            return list;
        }

        static bool NotSerialized(FieldInfo f)
        {
            return f.IsDefined(typeof(NonSerializedAttribute), false);
        }

        // The script's own [Serializable] types; not the framework's collections.
        static bool SerializableClass(Type t)
        {
            return t.IsDefined(typeof(SerializableAttribute), false) && !(t.Namespace ?? "").StartsWith("System");
        }

        static bool IsEngine(Type t)
        {
            return t.Assembly == typeof(Object).Assembly;
        }

        static bool Serializable(Type t)
        {
            // Nested collections such as int[][] or List<List<int>> pass as serializable here;
            // Unity's serializer does not serialize them.
            if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsAbstract) return false;
            return IsEngine(t) || SerializableClass(t);
        }

        // Arrays, lists, dictionaries and serializable class values are copied; references to
        // Objects inside the cloned hierarchy (and delegate targets there) point to the clones.
        static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
        {
            // A null field of a [Serializable] class type stays null in the clone; Unity's
            // serializer fills such a field with a new instance.
            if (value == null || value is string) return value;
            Type t = value.GetType();
            if (t.IsPrimitive || t.IsEnum) return value;
            Object o = value as Object;
            if (o != null)
            {
                Object mapped;
                return map != null && map.TryGetValue(o, out mapped) ? mapped : o;
            }
            Delegate d = value as Delegate;
            if (d != null)
            {
                if (map == null) return d;
                Delegate result = null;
                foreach (Delegate one in d.GetInvocationList())
                {
                    Object target = one.Target as Object;
                    Object mapped;
                    Delegate part = target != null && map.TryGetValue(target, out mapped)
                        ? Delegate.CreateDelegate(one.GetType(), mapped, one.Method) : one;
                    result = Delegate.Combine(result, part);
                }
                return result;
            }
            if (depth > 10) return value;
            Array array = value as Array;
            if (array != null)
            {
                Array copy = (Array)array.Clone();
                if (!Plain(t.GetElementType()))
                {
                    for (int i = 0; i < copy.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), map, depth + 1), i);
                }
                return copy;
            }
            if (t.IsGenericType && (t.GetGenericTypeDefinition() == typeof(List<>) || t.GetGenericTypeDefinition() == typeof(Dictionary<,>)))
            {
                IList list = value as IList;
                if (list != null)
                {
                    IList copy = (IList)Activator.CreateInstance(t);
                    foreach (object item in list) copy.Add(CopyValue(item, map, depth + 1));
                    return copy;
                }
                IDictionary dict = (IDictionary)value;
                IDictionary dcopy = (IDictionary)Activator.CreateInstance(t);
                foreach (DictionaryEntry e in dict) dcopy[e.Key] = CopyValue(e.Value, map, depth + 1);
                return dcopy;
            }
            if (Plain(t) || !(IsEngine(t) || SerializableClass(t))) return value;
            // As Unity's serializer does, a class value is made with its parameterless constructor.
            object fresh = t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null
                ? System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t) : Activator.CreateInstance(t, true);
            foreach (FieldInfo f in Fields(t, false))
            {
                f.SetValue(fresh, CopyValue(f.GetValue(value), map, depth + 1));
            }
            return fresh;
        }

        static readonly Dictionary<Type, bool> plainCache = new Dictionary<Type, bool>();

        // Primitives, enums and structs made only of those: copied as they are.
        static bool Plain(Type t)
        {
            if (t.IsPrimitive || t.IsEnum) return true;
            if (!t.IsValueType) return false;
            bool plain;
            if (plainCache.TryGetValue(t, out plain)) return plain;
            plainCache[t] = false;
            plain = true;
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                plain &= Plain(f.FieldType);
            }
            plainCache[t] = plain;
            return plain;
        }
    }
}
