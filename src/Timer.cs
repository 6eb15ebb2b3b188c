/*
 * Measures elapsed time against a TimeIndex clock, with pause, resume and an optional duration
 * used for expiry and progress. Without a clock, CurrentTime reads 0. Pausing banks the elapsed
 * time, and resuming restarts from the current clock while adding the banked amount.
 */
using UnityEngine;

public class Timer {

    private TimeIndex _time = null;

    private float _startTime = 0f;
    private float _previousElapsed = 0f;

    private float _originalStartTime = 0f;
    private bool _running = false;
    private float _duration = 0f;



    /// <summary>
    /// Starting here reads a clock time of 0, because no TimeIndex is set yet.
    /// </summary>
    public Timer(float duration = 0f) {
        if (duration > 0f) {
            Start(duration);
        }
    }

    protected void SetTimeIndex(TimeIndex time) {
        _time = time;
    }

	public void Start(float duration = 0f) {		
		_duration = duration;
		Reset();
		// A duration of 0 still resets the start time but leaves the timer stopped, so Elapsed
		// stays 0.
		if (duration == 0) {
			_running = false;
		}
	}

	public void Reset() {
		_running = true;
		_startTime = _originalStartTime = CurrentTime;
		_previousElapsed = 0;
	}
	
	public void Pause() {
		if (_running) {
			_previousElapsed = Elapsed;
			_running = false;
		}
	}

	public void Resume() {
		if (!_running) {
			_running = true;
			_startTime = CurrentTime;
		}
	}

	public void Stop() {
		_running = false;
	}

    float CurrentTime {
        get { return _time != null ? _time.CurrentTime : 0f; }
    }
	public float Elapsed { 
		// Holds still while paused or stopped, at the time banked by the last Pause.
		get { return _running ? CurrentTime - _startTime + _previousElapsed : _previousElapsed; } 
	}
	public bool Running { 
		get { return _running; } 
	}
	public bool Expired { 
		get { return _duration > 0 && Elapsed > _duration; }
	}
	public float TimeRemaining {
		get { return _duration > 0 ? Mathf.Max(0f, _duration - Elapsed) : 0; }
	}

	public float ElapsedFraction {
		// For example, a duration of 4 with Elapsed 1 gives 0.25; past expiry the value clamps to
		// 1.
		get { return _duration > 0 ? Mathf.Min(1f, Elapsed / _duration) : 0; }
	}
	public float StartTime {
		get { return _originalStartTime; }
	}
}

public class TimeIndex {
    public float CurrentTime;
    public float DeltaTime;
}
