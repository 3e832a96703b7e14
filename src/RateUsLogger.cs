/*
 * Writes each rate-us event to the console, then passes the same text to OnLogEvent.
 */
using System;
using UnityEngine;

public static class RateUsLogger
{
    public static event Action<string> OnLogEvent = str => { };

    public static void LogEvent(string @event)
    {
        Debug.Log("RATE US: " + @event);
        OnLogEvent?.Invoke(@event);
    }
}
