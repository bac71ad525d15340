using UnityEngine;

/// <summary>
/// Files reports through the HockeyApp SDK. Without an SDK instance no report can be made.
/// </summary>
public class CrashReporter : MonoBehaviour
{
    public enum ReportType
    {
        Bug,
    }

    /// <summary>
    /// The SDK's component; null in a build without it.
    /// </summary>
    public HockeyApp HockeyApp;

    public static CrashReporter Instance
    {
        get { return AppServices.Instance.CrashReporter; }
    }

    /// <summary>
    /// The report's log names its type; the description carries the reporter's text.
    /// </summary>
    public bool CreateReport(ReportType reportType, string description)
    {
        if (HockeyApp == null)
        {
            Debug.LogError("No HockeyApp instance to create a " + reportType + " report with");
            return false;
        }
        if (!HockeyApp.SendReport(reportType.ToString(), description))
        {
            Debug.LogError("Unable to create a " + reportType + " report");
            return false;
        }
        return true;
    }
}
