using UnityEngine;

/// <summary>
/// Placed in rainy holes. While one exists, RainInstance points at it and the ball and aim code
/// scale their values by these factors.
/// </summary>
public class RainObject : MonoBehaviour
{
    private static RainObject _rainInstance;
    public static RainObject RainInstance
    {
        get
        {
            return _rainInstance;
        }
    }

    /// <summary>
    /// Scales a surface's bounciness: wet ground bounces less.
    /// </summary>
    public float BounceScalar = 0.7f;
    /// <summary>
    /// Scale the rolling friction off and on stick-to-surface (putting) ground; the result is
    /// capped at 1.
    /// </summary>
    public float FrictionScalar = 1.2f;
    public float PuttingFrictionScalar = 1.3f;
    /// <summary>
    /// Scales putt strength, to make up for the slower wet green.
    /// </summary>
    public float PuttingStrengthScalar = 1.15f;
    /// <summary>
    /// Scales the shot scatter (drawn by the aim marker), capped at MaxInaccuracy.
    /// </summary>
    public float InaccuracyScalar = 1.5f;
    public float MaxInaccuracy = 5f;

    void Awake()
    {
        _rainInstance = this;
    }

    void OnDestroy()
    {
        if (_rainInstance == this)
        {
            _rainInstance = null;
        }
    }
}
