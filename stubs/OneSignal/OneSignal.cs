// Stand-in for the OneSignal Unity SDK 2.x: a reachable push service that starts and has no notification to open;
// each call is printed.
using UnityEngine;

public class OSNotificationOpenedResult { }

public static class OneSignal
{
    public delegate void NotificationOpened(OSNotificationOpenedResult result);

    public enum OSInFocusDisplayOption { None, InAppAlert, Notification }

    static OSInFocusDisplayOption inFocus = OSInFocusDisplayOption.InAppAlert;

    public static OSInFocusDisplayOption inFocusDisplayType
    {
        get { return inFocus; }
        set { inFocus = value; Debug.Log("[OneSignal] in-focus display " + value); }
    }

    public static UnityBuilder StartInit(string appID, string googleProjectNumber = null) { return new UnityBuilder(appID); }

    public class UnityBuilder
    {
        readonly string appID;
        NotificationOpened opened;

        internal UnityBuilder(string appID) { this.appID = appID; }

        public UnityBuilder HandleNotificationOpened(NotificationOpened inNotificationOpenedDelegate)
        {
            opened = inNotificationOpenedDelegate;
            return this;
        }

        public void EndInit()
        {
            Debug.Log("[OneSignal] started for app " + appID + (opened != null ? ", handling opened notifications" : ""));
        }
    }
}
