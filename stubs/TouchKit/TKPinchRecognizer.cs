// Stand-in for TKPinchRecognizer (TouchKit gesture library): a pinch made by the first two touches, stepped by TouchKit.
using System;
using UnityEngine;

public class TKPinchRecognizer
{
    public event Action<TKPinchRecognizer> gestureRecognizedEvent;
    public event Action<TKPinchRecognizer> gestureCompleteEvent;

    /// <summary>
    /// Distance between the two touches when the pinch began.
    /// </summary>
    public float InitialDistance { get; private set; }

    /// <summary>
    /// Distance between the two touches this frame.
    /// </summary>
    public float CurrentDistance { get; private set; }

    private bool _pinching;
    private Vector2 _touchLocation;

    /// <summary>
    /// Midpoint of the two touches, as of the last frame they were down.
    /// </summary>
    public Vector2 touchLocation()
    {
        return _touchLocation;
    }

    // Called once a frame by TouchKit.
    internal void Step()
    {
        if (Input.touchCount >= 2)
        {
            Vector2 a = Input.GetTouch(0).position;
            Vector2 b = Input.GetTouch(1).position;
            float distance = (a - b).magnitude;
            if (!_pinching)
            {
                _pinching = true;
                InitialDistance = distance;
            }
            CurrentDistance = distance;
            _touchLocation = (a + b) * 0.5f;
            if (gestureRecognizedEvent != null)
            {
                gestureRecognizedEvent(this);
            }
        }
        else if (_pinching)
        {
            _pinching = false;
            if (gestureCompleteEvent != null)
            {
                gestureCompleteEvent(this);
            }
        }
    }
}
