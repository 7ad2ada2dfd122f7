using UnityEngine;

/// <summary>
/// One place to ask about taps, clicks and the back key.
/// </summary>
public static class InputManager
{
    public enum Button
    {
        MouseLeftClickOrMobileTap
    }

    // Touches are not read separately: Unity reports the first touch as mouse button 0
    // (Input.simulateMouseWithTouches), and this host has no touch device (touchCount is always 0).

    /// <summary>
    /// True in the frame the tap or left click went down.
    /// </summary>
    public static bool IsTouchOrClickStarted(Button button)
    {
        return Input.GetMouseButtonDown(0);
    }

    /// <summary>
    /// True in the frame the tap or left click was released.
    /// </summary>
    public static bool IsTouchOrClickFinished(Button button)
    {
        return Input.GetMouseButtonUp(0);
    }

    /// <summary>
    /// The phone's back key arrives as Escape.
    /// </summary>
    public static bool IsBackButtonPressed()
    {
        return Input.GetKeyDown(KeyCode.Escape);
    }
}
