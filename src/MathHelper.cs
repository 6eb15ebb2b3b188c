using System;
using UnityEngine;

/// <summary>
/// Small float and vector helpers. The range mappings clamp to their ends; GetFraction does not.
/// </summary>
public static class MathHelper
{
    public static float Square(float x)
    {
        return x * x;
    }

    /// <summary>
    /// Where value lies between from and to: 0 at from, 1 at to, beyond either end outside 0..1.
    /// from may be greater than to. An empty range gives 0.
    /// </summary>
    public static float GetFraction(float value, float from, float to)
    {
        if (to == from)
        {
            return 0f;
        }
        return (value - from) / (to - from);
    }

    public static float InverseLerp(float from, float to, float value)
    {
        return Mathf.InverseLerp(from, to, value);
    }

    /// <summary>
    /// Maps v from inMin..inMax onto outMin..outMax, clamped to the output range.
    /// </summary>
    public static float MapValueOntoRange(float v, float inMin, float inMax, float outMin, float outMax)
    {
        return Mathf.Lerp(outMin, outMax, InverseLerp(inMin, inMax, v));
    }

    /// <summary>
    /// As MapValueOntoRange, eased in and out (smoothstep).
    /// </summary>
    public static float MapValueOntoRangeSmooth(float v, float inMin, float inMax, float outMin, float outMax)
    {
        return SmoothLerp(outMin, outMax, InverseLerp(inMin, inMax, v));
    }

    /// <summary>
    /// Lerp with t eased by smoothstep: slow at both ends. t is clamped to 0..1.
    /// </summary>
    public static float SmoothLerp(float from, float to, float t)
    {
        t = Mathf.Clamp01(t);
        t = t * t * (3f - 2f * t);
        return from + (to - from) * t;
    }

    /// <summary>
    /// Mirrors velocity about the plane with this normal (a bounce off a wall or the ground).
    /// </summary>
    public static Vector3 Vector3Deflect(Vector3 velocity, Vector3 normal)
    {
        Vector3 n = normal.normalized;
        return velocity - n * (2f * Vector3.Dot(velocity, n));
    }

    /// <summary>
    /// Signed yaw in degrees (-180..180) to turn from sourceYaw to face target from source's
    /// position; positive turns clockwise seen from above, as Unity's y rotation does.
    /// </summary>
    public static float AngleFromSourceToTargetPos(Transform source, float sourceYaw, Vector3 target)
    {
        Vector3 diff = target - source.position;
        float targetYaw = (float)Math.Atan2(diff.x, diff.z) * Mathf.Rad2Deg;
        return Mathf.DeltaAngle(sourceYaw, targetYaw);
    }
}
