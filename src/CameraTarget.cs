using UnityEngine;

/// <summary>
/// Marks where the hole's camera first looks. Its object may also hold the SplineController of the
/// intro fly-in.
/// </summary>
public class CameraTarget : MonoBehaviour
{
}
