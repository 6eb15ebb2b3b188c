using System;
using UnityEngine;

/// <summary>
/// Flies TargetTransform through the Nodes in order over Duration seconds of real time (it runs at
/// Time.timeScale 0), then calls back. Positions follow a Catmull-Rom curve through the nodes and
/// rotations blend from node to node; the follow ends exactly on the final node's pose.
/// </summary>
public class SplineController : MonoBehaviour
{
    public Transform[] Nodes = new Transform[0];
    public Transform TargetTransform;
    /// <summary>
    /// Lets the camera move the final node to its own resting pose before the follow starts.
    /// </summary>
    public bool AllowFinalNodeLookAt = true;
    public float Duration = 3f;

    private bool _following = false;
    private float _elapsed = 0f;
    private Action _onFinished;

    public Transform GetFinalNode()
    {
        return Nodes != null && Nodes.Length > 0 ? Nodes[Nodes.Length - 1] : null;
    }

    /// <summary>
    /// Places the target on the first node now. With no target or no nodes it calls back at once.
    /// A new call replaces a follow in progress, whose callback is dropped.
    /// </summary>
    public void StartFollow(Action onFinished)
    {
        _onFinished = onFinished;
        _elapsed = 0f;
        _following = TargetTransform != null && GetFinalNode() != null;
        if (_following)
        {
            ApplyPose(0f);
        }
        else
        {
            Finish();
        }
    }

    void Update()
    {
        if (!_following)
        {
            return;
        }

        _elapsed += Time.unscaledDeltaTime;
        float t = Duration > 0f ? Mathf.Clamp01(_elapsed / Duration) : 1f;
        ApplyPose(t);
        if (t >= 1f)
        {
            Finish();
        }
    }

    void Finish()
    {
        _following = false;
        Action callback = _onFinished;
        _onFinished = null;
        if (callback != null)
        {
            callback();
        }
    }

    /// <summary>
    /// t from 0 (first node) to 1 (final node); each pair of nodes gets an equal share.
    /// </summary>
    void ApplyPose(float t)
    {
        int last = Nodes.Length - 1;
        float u = t * last;
        int seg = Mathf.Min(Mathf.FloorToInt(u), Mathf.Max(last - 1, 0));
        float local = last > 0 ? u - seg : 0f;

        Transform from = Node(seg);
        Transform to = Node(seg + 1);

        Vector3 p0 = Node(seg - 1).position;
        Vector3 p1 = from.position;
        Vector3 p2 = to.position;
        Vector3 p3 = Node(seg + 2).position;
        TargetTransform.position = CatmullRom(p0, p1, p2, p3, local);

        Vector3 a = from.eulerAngles;
        Vector3 b = to.eulerAngles;
        TargetTransform.eulerAngles = new Vector3(LerpAngle(a.x, b.x, local), LerpAngle(a.y, b.y, local),
            LerpAngle(a.z, b.z, local));
    }

    /// <summary>
    /// The node at index, clamped to the first and the last.
    /// </summary>
    Transform Node(int index)
    {
        return Nodes[Mathf.Clamp(index, 0, Nodes.Length - 1)];
    }

    static float LerpAngle(float a, float b, float t)
    {
        return a + Mathf.DeltaAngle(a, b) * t;
    }

    static Vector3 CatmullRom(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t)
    {
        float t2 = t * t;
        float t3 = t2 * t;
        return ((p1 * 2f) + (p2 - p0) * t + (p0 * 2f - p1 * 5f + p2 * 4f - p3) * t2 +
            (p1 * 3f - p0 - p2 * 3f + p3) * t3) * 0.5f;
    }
}
