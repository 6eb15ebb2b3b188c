// Stand-in for DebugExtension (debug drawing asset): editor gizmos, which draw nothing here.
using UnityEngine;

public static class DebugExtension
{
    public static void DrawArrow(Vector3 position, Vector3 direction, Color color)
    {
    }
}
