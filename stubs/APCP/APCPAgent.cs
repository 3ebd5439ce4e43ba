// Stand-in for the Appxplore cross-promotion SDK (Appxplore.APCP): a reachable service; consent is answered (true),
// connect succeeds, and more-games and interstitials are reported shown and call back. Each call is printed.
using System;
using UnityEngine;

namespace Appxplore.APCP
{
    public class APCPAgent
    {
        static APCPAgent instance;

        public static APCPAgent Instance => instance ?? (instance = new APCPAgent());

        public static void createInstanceIfNeeded() { if (instance == null) instance = new APCPAgent(); }

        public void initClient() { Debug.Log("[APCP] client ready"); }

        public void connect(Action<bool> callback)
        {
            Debug.Log("[APCP] connected");
            callback(true);
        }

        public void setCustomUserId(string id) { Debug.Log("[APCP] user id " + id); }

        public void showConsent(string privacyPolicyUrl, Action<bool> callback)
        {
            Debug.Log("[APCP] consent asked, privacy policy " + privacyPolicyUrl + ": accepted");
            callback(true);
        }

        public bool showMoreGame(Action callback)
        {
            Debug.Log("[APCP] more games shown");
            callback?.Invoke();
            return true;
        }

        public bool showInterstitial(string placement, Action callback)
        {
            Debug.Log("[APCP] interstitial " + placement + " shown");
            callback?.Invoke();
            return true;
        }
    }
}
