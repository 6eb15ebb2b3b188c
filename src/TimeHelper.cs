/*
 * Advances three shared static clocks once per frame, also in edit mode. RealTime follows
 * realtimeSinceStartup, GameRealTime follows the unscaled delta and GameTime follows the scaled
 * delta, each step capped at MaxTimeDelta. Each Timer subclass binds to one of these clocks and
 * reads its CurrentTime. The class also counts frames with nonzero deltaTime and measures FPS over
 * each real-time second.
 */
using UnityEngine;

[ExecuteInEditMode]
public class TimeHelper : MonoBehaviour {
    public static TimeIndex GameTime = new TimeIndex();
    public static TimeIndex RealTime = new TimeIndex();
    public static TimeIndex GameRealTime = new TimeIndex();

    public static GameTimer GameTimer = new GameTimer();
    public static RealTimer RealTimer = new RealTimer();
    public static GameRealTimer GameRealTimer = new GameRealTimer();

    private float _lastRealTime;

    private static float _secondTime = 0f;
    private static int _numFramesForSecond = 0;
    private static int _fps = 0;
    private static int _frameCount;

    private static bool _paused = false;

    public const float MaxTimeDelta = 0.04f;

    public static int FPS {
        get { return _fps; }
    }

    public static int FrameCount {
        get { return _frameCount; }
    }

    public static bool Paused {
        get { return _paused; }
        set { _paused = value; }
    }

    // Update is called once per frame
    public void Update() {
        // Because of the cap, a long hitch such as 0.5 s advances each clock by only 0.04 s.
        RealTime.DeltaTime = Mathf.Min(MaxTimeDelta, Time.realtimeSinceStartup - _lastRealTime);
        _lastRealTime = Time.realtimeSinceStartup;
        RealTime.CurrentTime += RealTime.DeltaTime;

        GameRealTime.DeltaTime = Mathf.Min(MaxTimeDelta, Time.unscaledDeltaTime);
        GameRealTime.CurrentTime += GameRealTime.DeltaTime;

        GameTime.DeltaTime = Mathf.Min(MaxTimeDelta, Time.deltaTime);
        GameTime.CurrentTime += GameTime.DeltaTime;

        // Counts only frames where scaled time moved, so frames with timeScale 0 are left out.
        if (Time.deltaTime > 0.0f) {
            _frameCount++;
        }

        // calcuate FPS
        _secondTime += RealTime.DeltaTime;
        ++_numFramesForSecond;
        // Subtracting 1 instead of zeroing carries the leftover time into the next second.
        if (_secondTime >= 1f) {
            _fps = _numFramesForSecond;
            _numFramesForSecond = 0;
            _secondTime -= 1.0f;
        }
    }
}

public class GameTimer : Timer {
    public GameTimer(float duration = 0) : base() {
        SetTimeIndex(TimeHelper.GameTime);

        if (duration > 0) {
            Start(duration);
        }
    }
}

public class RealTimer : Timer {
    public RealTimer(float duration = 0) : base() {
        SetTimeIndex(TimeHelper.RealTime);
        // Unlike GameTimer, these always call Start, so a zero duration leaves them stopped.
        Start(duration);
    }
}

public class GameRealTimer : Timer {
    public GameRealTimer(float duration = 0) : base() {
        SetTimeIndex(TimeHelper.GameRealTime);
        Start(duration);
    }
}
