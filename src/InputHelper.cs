using UnityEngine;

/// <summary>
/// Reads the confirm, back and menu buttons and the sticks through Input, and tells whether the
/// player is on a gamepad: a pad button or stick switches to it, a mouse click or touch switches
/// back.
/// </summary>
public static class InputHelper
{
    // Input button and axis names (project Input settings).
    private const string ConfirmButton = "PadA";
    private const string BackButton = "PadB";
    private const string MenuButton = "PadStart";
    private const string HorizAxis = "Horizontal";
    private const string VertAxis = "Vertical";
    private const string AltVertLookAxis = "AltVertical";

    // A stick must pass this before it counts as gamepad use.
    private const float StickDeadZone = 0.5f;

    private static bool _usingGamepad = false;

    public static bool IsUsingGamepad
    {
        get
        {
            if (Input.GetMouseButtonDown(0) || Input.touchCount > 0)
            {
                _usingGamepad = false;
            }
            else if (Input.GetButtonDown(ConfirmButton) || Input.GetButtonDown(BackButton) ||
                Input.GetButtonDown(MenuButton) ||
                Mathf.Abs(GetHorizAxis()) > StickDeadZone || Mathf.Abs(GetVertAxis()) > StickDeadZone ||
                Mathf.Abs(GetAltVertLookAxis()) > StickDeadZone)
            {
                _usingGamepad = true;
            }
            return _usingGamepad;
        }
    }

    public static bool PressedConfirmButton()
    {
        return Input.GetButtonDown(ConfirmButton);
    }

    /// <summary>
    /// The pad's B button, or Escape (also the Android back key).
    /// </summary>
    public static bool PressedBackButton()
    {
        return Input.GetButtonDown(BackButton) || Input.GetKeyDown(KeyCode.Escape);
    }

    public static bool PressedMenuButton()
    {
        return Input.GetButtonDown(MenuButton);
    }

    public static float GetHorizAxis()
    {
        return Input.GetAxis(HorizAxis);
    }

    public static float GetVertAxis()
    {
        return Input.GetAxis(VertAxis);
    }

    /// <summary>
    /// The second stick's vertical axis, used for looking up and down.
    /// </summary>
    public static float GetAltVertLookAxis()
    {
        return Input.GetAxis(AltVertLookAxis);
    }
}
