// Stand-in for Reporter (the in-game log viewer "Unity-Logs-Viewer" that ReporterGUI draws
// through gameObject.GetComponent<Reporter>().OnGUIDraw()). It keeps the messages the code logs
// (Application.logMessageReceived) and, on each OnGUIDraw, shows those not shown yet: each is
// written to the console as "[log] message" and added to Shown.
using System;
using System.Collections.Generic;
using UnityEngine;

public class Reporter : MonoBehaviour
{
    /// <summary>Every message logged since this viewer woke, in order.</summary>
    public List<string> Messages = new List<string>();

    /// <summary>The messages already shown, in order (a prefix of Messages).</summary>
    public List<string> Shown = new List<string>();

    private bool listening;

    private void Awake()
    {
        if (listening)
            return;
        Application.logMessageReceived += OnLogMessageReceived;
        listening = true;
    }

    private void OnDestroy()
    {
        if (!listening)
            return;
        Application.logMessageReceived -= OnLogMessageReceived;
        listening = false;
    }

    private void OnLogMessageReceived(string condition, string stackTrace, LogType type)
    {
        Messages.Add(condition);
    }

    /// <summary>Shows the messages logged since the last call.</summary>
    public void OnGUIDraw()
    {
        while (Shown.Count < Messages.Count)
        {
            var message = Messages[Shown.Count];
            Console.Out.WriteLine("[log] " + message);
            Shown.Add(message);
        }
    }
}
