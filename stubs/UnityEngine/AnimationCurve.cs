// Stand-in for UnityEngine.AnimationCurve (Unity engine): keys joined by straight lines; tangents are not kept.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Keys from Keyframe(time, value) have flat tangents, so Unity eases between them; this stub
    /// interpolates linearly instead, though Linear curves match Unity.
    /// </summary>
    public class AnimationCurve
    {
        private Keyframe[] _keys;

        public AnimationCurve(params Keyframe[] keys)
        {
            _keys = keys != null ? (Keyframe[])keys.Clone() : new Keyframe[0];
            Array.Sort(_keys, (a, b) => a.time.CompareTo(b.time));
        }

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            return new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));
        }

        // No keys gives 0; outside the keys the end values hold (Unity's default clamp).
        public float Evaluate(float time)
        {
            if (_keys.Length == 0)
            {
                return 0f;
            }
            if (time <= _keys[0].time)
            {
                return _keys[0].value;
            }
            for (int i = 1; i < _keys.Length; i++)
            {
                Keyframe a = _keys[i - 1];
                Keyframe b = _keys[i];
                if (time <= b.time)
                {
                    float span = b.time - a.time;
                    float t = span > 0f ? (time - a.time) / span : 1f;
                    return a.value + (b.value - a.value) * t;
                }
            }
            return _keys[_keys.Length - 1].value;
        }
    }
}
