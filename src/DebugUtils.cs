using UnityEngine;

public static class DebugUtils
{
    /// <summary>
    /// Logs an error when the condition is false. Calls are compiled only where DEBUG is defined.
    /// </summary>
    [System.Diagnostics.Conditional("DEBUG")]
    public static void Assert(bool condition, string message)
    {
        if (!condition)
        {
            Debug.LogError(message);
        }
    }
}
