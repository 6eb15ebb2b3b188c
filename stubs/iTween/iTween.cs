// Stand-in for iTween (tweening library): eased interpolation between two values.
using System;

public class iTween
{
    public enum EaseType
    {
        easeInQuad,
        easeInOutCubic,
        easeOutCirc,
        linear
    }

    /// <summary>
    /// The value between from (t = 0) and to (t = 1) on the given easing curve. t is not clamped.
    /// </summary>
    public static float FloatInterp(float from, float to, float t, EaseType ease)
    {
        float change = to - from;
        switch (ease)
        {
            case EaseType.easeInQuad:
                return change * t * t + from;
            case EaseType.easeInOutCubic:
                t *= 2f;
                if (t < 1f)
                {
                    return change * 0.5f * t * t * t + from;
                }
                t -= 2f;
                return change * 0.5f * (t * t * t + 2f) + from;
            case EaseType.easeOutCirc:
                t -= 1f;
                return change * (float)Math.Sqrt(1f - t * t) + from;
            default:
                return change * t + from;
        }
    }
}
