// Stand-in for the HockeyApp crash-report SDK's component: a report is written to a folder of its own under the persistent data folder instead of being sent.
using System;
using System.IO;
using UnityEngine;

public class HockeyApp : MonoBehaviour
{
    /// <summary>
    /// Writes log.txt and description.txt into a new folder under HockeyApp in the persistent
    /// data folder. False when they can't be written.
    /// </summary>
    public bool SendReport(string log, string description)
    {
        string folder = Path.Combine(Application.persistentDataPath, "HockeyApp", DateTime.Now.ToString("yyyyMMdd-HHmmss-") + Guid.NewGuid().ToString("N"));
        try
        {
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "log.txt"), log);
            File.WriteAllText(Path.Combine(folder, "description.txt"), description);
            return true;
        }
        catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
        {
            Debug.LogError("Unable to write the report to " + folder + ": " + e.Message);
            return false;
        }
    }
}
