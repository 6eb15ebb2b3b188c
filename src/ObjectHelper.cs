using UnityEngine;

public static class ObjectHelper
{
    /// <summary>
    /// The first T on root or below it, other than ignore; null when there is none.
    /// </summary>
    public static T GetComponentInChildrenIgnoring<T>(Transform root, T ignore) where T : Component
    {
        T[] found = root.GetComponentsInChildren<T>();
        for (int i = 0; i < found.Length; ++i)
        {
            if (found[i] != ignore)
            {
                return found[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Sets only the y position: the anchored position of a RectTransform, the local position of
    /// any other Transform.
    /// </summary>
    public static void TransformSetY(Transform t, float y)
    {
        RectTransform rect = t as RectTransform;
        if (rect != null)
        {
            Vector2 anchored = rect.anchoredPosition;
            anchored.y = y;
            rect.anchoredPosition = anchored;
        }
        else
        {
            Vector3 pos = t.localPosition;
            pos.y = y;
            t.localPosition = pos;
        }
    }
}
