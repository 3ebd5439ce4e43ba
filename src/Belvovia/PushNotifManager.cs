/*
 * Starts the OneSignal SDK through its builder chain, registering HandleNotificationOpened for
 * opened notifications and displaying pushes that arrive while the app is in focus as ordinary
 * notifications.
 */
namespace Belvovia
{
    using UnityEngine;

    public class PushNotifManager : MonoBehaviourSingleton<PushNotifManager>
    {
        static OneSignal.NotificationOpened notificationOpened;

        public void Init()
        {
            OneSignal.StartInit("YOUR_ONESIGNAL_APP_ID").HandleNotificationOpened(HandleNotificationOpened).EndInit();
            OneSignal.inFocusDisplayType = OneSignal.OSInFocusDisplayOption.Notification;
        }
        static void HandleNotificationOpened(OSNotificationOpenedResult result)
        {
        }
    }
}
