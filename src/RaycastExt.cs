using UnityEngine;

public static class RaycastExt
{
    /// <summary>
    /// Physics.Raycast that reports no hit, instead of failing, for a zero or non-finite direction,
    /// a non-finite origin or a distance that is not positive.
    /// </summary>
    public static bool SafeRaycast(Vector3 origin, Vector3 dir, out RaycastHit hit, float maxDist, int layerMask)
    {
        if (!IsFinite(origin) || !IsFinite(dir) || dir.sqrMagnitude <= 0f || !(maxDist > 0f))
        {
            hit = default(RaycastHit);
            return false;
        }
        return Physics.Raycast(origin, dir, out hit, maxDist, layerMask);
    }

    static bool IsFinite(Vector3 v)
    {
        return float.IsFinite(v.x) && float.IsFinite(v.y) && float.IsFinite(v.z);
    }
}
