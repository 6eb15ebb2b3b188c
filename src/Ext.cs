using UnityEngine;

namespace ExtensionMethods
{
    /// <summary>
    /// Extension methods on engine value types and arrays. The XZ forms ignore height.
    /// </summary>
    public static class Ext
    {
        public static float magnitudeXZ(this Vector3 v)
        {
            return Mathf.Sqrt(v.x * v.x + v.z * v.z);
        }

        public static float DistanceXZ(this Vector3 a, Vector3 b)
        {
            return Mathf.Sqrt(a.SquareDistanceXZ(b));
        }

        public static float SquareDistanceXZ(this Vector3 a, Vector3 b)
        {
            float dx = a.x - b.x;
            float dz = a.z - b.z;
            return dx * dx + dz * dz;
        }

        public static float SquareDistance(this Vector2 a, Vector2 b)
        {
            float dx = a.x - b.x;
            float dy = a.y - b.y;
            return dx * dx + dy * dy;
        }

        /// <summary>
        /// A copy of the colour with a new alpha.
        /// </summary>
        public static Color SetAlpha(this Color color, float alpha)
        {
            color.a = alpha;
            return color;
        }

        /// <summary>
        /// A uniformly random element, or fallback for a null or empty array.
        /// </summary>
        public static T PureRandomElement<T>(this T[] array, T fallback)
        {
            if (array == null || array.Length == 0)
            {
                return fallback;
            }
            return array[UnityEngine.Random.Range(0, array.Length)];
        }
    }
}
