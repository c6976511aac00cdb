// Stand-in for the Android local notifications plugin (AndroidNotifications.LocalNotification): nothing is shown;
// scheduled notifications are kept in memory (Scheduled, read by tests; one per id) and logged. Cleared on
// Engine.Resetting.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace AndroidNotifications
{
    public class ScheduledNotification
    {
        public int id;
        public TimeSpan delay;
        public string title, message;
        public Color32 bgColor;
        public bool sound, vibrate, lights;
    }

    public static class LocalNotification
    {
        public static readonly List<ScheduledNotification> Scheduled = new List<ScheduledNotification>();

        static LocalNotification()
        {
            Engine.Resetting += () => Scheduled.Clear();
        }

        public static void SendNotification(int id, TimeSpan delay, string title, string message, Color32 bgColor,
            bool sound = true, bool vibrate = true, bool lights = true)
        {
            Scheduled.RemoveAll(n => n.id == id);
            Scheduled.Add(new ScheduledNotification
            {
                id = id, delay = delay, title = title, message = message,
                bgColor = bgColor, sound = sound, vibrate = vibrate, lights = lights,
            });
            Debug.Log("LocalNotification: #" + id + " in " + delay + ": " + title + " - " + message);
        }

        public static void ClearNotifications()
        {
            Scheduled.Clear();
            Debug.Log("LocalNotification: cleared");
        }
    }
}
