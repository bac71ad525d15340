using UnityEngine;

/// <summary>
/// Checks that a component's inspector references are filled.
/// </summary>
public static class Validate
{
    /// <summary>
    /// Logs the message as an error when the condition fails; returns the condition.
    /// </summary>
    public static bool Verify(bool condition, string message)
    {
        if (!condition)
        {
            Debug.LogError(message);
        }
        return condition;
    }

    /// <summary>
    /// Logs an error and returns false when reference is missing or, given expected, not of that
    /// type.
    /// </summary>
    public static bool Reference(Object owner, Object reference, System.Type expected = null)
    {
        if (reference == null)
        {
            Debug.LogError("Missing reference on " + owner);
            return false;
        }
        if (expected != null && !expected.IsInstanceOfType(reference))
        {
            Debug.LogErrorFormat("Reference {0} on {1} is not a {2}", reference, owner, expected);
            return false;
        }
        return true;
    }
}
