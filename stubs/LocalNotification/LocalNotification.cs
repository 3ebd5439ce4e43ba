// Stand-in for the Unity Android Notifications plugin's LocalNotification: keeps the scheduled notifications (the
// stub-only LocalNotification.Scheduled lets tests inspect them), cancels them by id, and prints each call.
// ClearNotifications clears the notifications on show, as the plugin does; here none is ever shown.
using System.Collections.Generic;
using UnityEngine;

public static class LocalNotification
{
    public class Notification
    {
        public int id;
        public long delayMs;
        public string title;
        public string message;
    }

    static readonly List<Notification> scheduled = new List<Notification>();

    public static IReadOnlyList<Notification> Scheduled => scheduled;

    public static void SendNotification(int id, long delayMs, string title, string message, Color32 bgColor, bool sound = true, bool vibrate = true, bool lights = true, string bigIcon = "")
    {
        scheduled.RemoveAll(n => n.id == id);
        scheduled.Add(new Notification { id = id, delayMs = delayMs, title = title, message = message });
        Debug.Log("[LocalNotification] #" + id + " in " + delayMs / 1000 + " s: " + title + " - " + message);
    }

    public static void CancelNotification(int id)
    {
        scheduled.RemoveAll(n => n.id == id);
        Debug.Log("[LocalNotification] #" + id + " cancelled");
    }

    public static void ClearNotifications() { Debug.Log("[LocalNotification] shown notifications cleared"); }
}
