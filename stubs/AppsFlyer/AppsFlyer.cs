// Stand-in for the legacy AppsFlyer Unity plugin: a reachable attribution service; each call is printed.
using UnityEngine;

public static class AppsFlyer
{
    public static void setAppsFlyerKey(string key) { Debug.Log("[AppsFlyer] dev key " + key); }
    public static void setIsDebug(bool shouldEnable) { Debug.Log("[AppsFlyer] debug " + shouldEnable); }
    public static void setAppID(string appleAppId) { Debug.Log("[AppsFlyer] app id " + appleAppId); }
    public static void init(string devKey, string callbackObject) { Debug.Log("[AppsFlyer] started, callbacks to " + callbackObject); }
}
