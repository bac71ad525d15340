using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Cameras shared by several users are counted: a camera is on while anyone holds it.
/// </summary>
public static class CameraExtensions
{
    private static Dictionary<Camera, int> s_refCounts = new Dictionary<Camera, int>();

    public static void AddRef(this Camera camera)
    {
        int count;
        s_refCounts.TryGetValue(camera, out count);
        s_refCounts[camera] = count + 1;
        camera.enabled = true;
    }

    /// <summary>
    /// The last release turns the camera off; a release with no hold is logged.
    /// </summary>
    public static void ReleaseRef(this Camera camera)
    {
        int count;
        if (!s_refCounts.TryGetValue(camera, out count))
        {
            Debug.LogError("Releasing camera " + camera + " that no one holds");
            return;
        }
        if (count > 1)
        {
            s_refCounts[camera] = count - 1;
            return;
        }
        s_refCounts.Remove(camera);
        camera.enabled = false;
    }
}
