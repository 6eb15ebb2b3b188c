using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Fills a game component's empty serialized references the way a scene or prefab would hold
/// them: each null GameObject or component field gets a blank child object holding that type
/// (filled in turn), a field named ...Prefab gets a separate blank prefab, a null sprite a blank
/// sprite, and a null array of components a few blank entries.
/// </summary>
public static class Blank
{
    private const int MaxDepth = 4;
    private const int ArrayEntries = 3;

    // Concrete types for the abstract field types the scripts declare.
    private static readonly Dictionary<Type, Type> Concrete = new Dictionary<Type, Type>
    {
        { typeof(Renderer), typeof(MeshRenderer) },
        { typeof(Collider), typeof(SphereCollider) },
        { typeof(Graphic), typeof(Image) },
        { typeof(Selectable), typeof(Button) },
    };

    /// <summary>
    /// A new UI-style object (with a RectTransform) under parent, or at the root.
    /// </summary>
    public static GameObject Object(string name, Transform parent)
    {
        GameObject go = new GameObject(name, typeof(RectTransform));
        if (parent != null)
        {
            go.transform.SetParent(parent, false);
        }
        return go;
    }

    /// <summary>
    /// A new object holding a T, with its own references filled.
    /// </summary>
    public static T Make<T>(string name, Transform parent) where T : Component
    {
        return (T)Make(typeof(T), name, parent, 0);
    }

    public static void Fill(Component component)
    {
        Fill(component, 0);
    }

    private static void Fill(Component component, int depth)
    {
        Type stop = typeof(MonoBehaviour);
        for (Type t = component.GetType(); t != null && t != stop; t = t.BaseType)
        {
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (!(f.IsPublic || f.IsDefined(typeof(SerializeField), false)) || f.IsDefined(typeof(NonSerializedAttribute), false))
                {
                    continue;
                }
                Type ft = f.FieldType;
                if (IsReference(ft))
                {
                    UnityEngine.Object value = (UnityEngine.Object)f.GetValue(component);
                    if (value == null)
                    {
                        f.SetValue(component, f.Name.Contains("Prefab")
                            ? PrefabOf(ft, f.Name)
                            : Make(ft, f.Name, component.transform, depth + 1));
                    }
                }
                else if (ft == typeof(Sprite) && (Sprite)f.GetValue(component) == null)
                {
                    Sprite sprite = new Sprite();
                    sprite.name = f.Name;
                    f.SetValue(component, sprite);
                }
                else if (ft.IsArray && IsReference(ft.GetElementType()) && f.GetValue(component) == null)
                {
                    Array entries = Array.CreateInstance(ft.GetElementType(), ArrayEntries);
                    for (int i = 0; i < ArrayEntries; ++i)
                    {
                        entries.SetValue(Make(ft.GetElementType(), f.Name + i, component.transform, depth + 1), i);
                    }
                    f.SetValue(component, entries);
                }
            }
        }
    }

    /// <summary>
    /// Moves the blank objects of owner's fields whose names start with one of the prefixes
    /// under parent, where the prefab holds them (a panel's contents inside the panel).
    /// </summary>
    public static void Move(Component owner, Component parent, params string[] prefixes)
    {
        foreach (FieldInfo f in owner.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
        {
            object value = f.GetValue(owner);
            Transform t = value is GameObject ? ((GameObject)value).transform : value is Component ? ((Component)value).transform : null;
            if (t != null && t != parent.transform && t.parent == owner.transform &&
                Array.Exists(prefixes, p => f.Name.StartsWith(p, StringComparison.Ordinal)))
            {
                t.SetParent(parent.transform, false);
            }
        }
    }

    private static bool IsReference(Type type)
    {
        return type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type);
    }

    // Built as an asset: a prefab gets no messages until it is instantiated.
    private static object PrefabOf(Type type, string name)
    {
        object result = null;
        Engine.BuildAssets(() => result = Make(type, name, null, 0));
        return result;
    }

    // A blank object under parent; for a component type it holds that component, filled in turn
    // when it is one of the game's own.
    private static object Make(Type type, string name, Transform parent, int depth)
    {
        GameObject go = Object(name, parent);
        if (type == typeof(GameObject))
        {
            return go;
        }
        if (typeof(Transform).IsAssignableFrom(type))
        {
            return go.transform;
        }
        Type concrete;
        if (!Concrete.TryGetValue(type, out concrete))
        {
            concrete = type;
        }
        Component component = go.AddComponent(concrete);
        // A button draws itself with an Image on its object.
        if (component is Selectable)
        {
            go.AddComponent<Image>();
        }
        if (depth < MaxDepth && component is MonoBehaviour && concrete.Assembly != typeof(MonoBehaviour).Assembly)
        {
            Fill(component, depth);
        }
        return component;
    }
}
