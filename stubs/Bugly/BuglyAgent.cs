// Stands in for the Bugly crash-report agent: it "reports" logged errors and exceptions by logging them.
using UnityEngine;

public static class BuglyAgent
{
    public static void InitWithAppId(string appId)
    {
        Debug.Log("Bugly InitWithAppId " + appId);
    }

    public static void EnableExceptionHandler()
    {
        // Removed first so that enabling twice still reports each error once.
        Application.logMessageReceived -= OnLog;
        Application.logMessageReceived += OnLog;
        Debug.Log("Bugly EnableExceptionHandler");
    }

    static void OnLog(string condition, string stackTrace, LogType type)
    {
        // The report is a plain Log line, so it never comes back here as an error.
        if (type == LogType.Error || type == LogType.Exception || type == LogType.Assert)
        {
            Debug.Log("Bugly report " + type + ": " + condition);
        }
    }
}
