using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// In-game log console, on when App.console is set. Start listens to the log from any thread,
/// Update moves the new lines onto the shown list, OnGUI draws the list.
/// </summary>
public class Console
{
    public int maxLines = 50;
    public List<string> lines = new List<string>();
    private List<string> received = new List<string>();

    public void Start()
    {
        Application.logMessageReceivedThreaded += OnLogMessageReceived;
    }

    private void OnLogMessageReceived(string condition, string stackTrace, LogType type)
    {
        lock (received)
        {
            received.Add(type == LogType.Log ? condition : type + ": " + condition);
        }
    }

    public void Update()
    {
        lock (received)
        {
            lines.AddRange(received);
            received.Clear();
        }

        // Only the newest maxLines lines are kept.
        if (lines.Count > maxLines)
        {
            lines.RemoveRange(0, lines.Count - maxLines);
        }
    }

    public void OnGUI()
    {
        for (int i = 0; i < lines.Count; i++)
        {
            GUI.Label(new Rect(10, 10 + i * 20, Screen.width - 20, 20), lines[i]);
        }
    }
}
