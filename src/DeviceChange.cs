using System;
using UnityEngine;

/// <summary>
/// Watches the screen size and raises OnResolutionChange with the new (width, height) when it
/// changes, for example when the device turns.
/// </summary>
public class DeviceChange : MonoBehaviour
{
    public static event Action<Vector2> OnResolutionChange;

    private int _width;
    private int _height;

    void Awake()
    {
        _width = Screen.width;
        _height = Screen.height;
    }

    void Update()
    {
        if (Screen.width != _width || Screen.height != _height)
        {
            _width = Screen.width;
            _height = Screen.height;
            if (OnResolutionChange != null)
            {
                OnResolutionChange(new Vector2(_width, _height));
            }
        }
    }
}
