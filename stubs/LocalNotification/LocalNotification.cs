// Stand-in for the local notification plug-in's LocalNotification (the device's notification service is not available here).
// Scheduled notifications are kept in memory; the on/off setting is kept in PlayerPrefs.
using System.Collections.Generic;
using UnityEngine;

public static class LocalNotification
{
    public struct Scheduled
    {
        public int id;
        public long delaySeconds;
        public string message;
    }

    private const string EnabledKey = "localnotification_enabled";
    private static readonly List<Scheduled> s_scheduled = new List<Scheduled>();

    public static bool IsEnabled
    {
        get { return PlayerPrefs.GetInt(EnabledKey, 1) == 1; }
        set { PlayerPrefs.SetInt(EnabledKey, value ? 1 : 0); }
    }

    // Schedules a notification delaySeconds from now, replacing one with the same id; nothing is scheduled while disabled.
    public static void SendNotification(int id, long delaySeconds, string message)
    {
        if (!IsEnabled)
        {
            return;
        }
        s_scheduled.RemoveAll(n => n.id == id);
        s_scheduled.Add(new Scheduled { id = id, delaySeconds = delaySeconds, message = message });
    }

    public static void CancelAllNotifications()
    {
        s_scheduled.Clear();
    }
}
