using UnityEngine;

public class AppsflyerManager : MonoBehaviour {

	void Start ()
    {
        Debug.Log("<color=blue>START APPSFLYER</color>");

        AppsFlyer.setAppsFlyerKey("YOUR_APPSFLYER_DEV_KEY");
        AppsFlyer.setIsDebug(true);
        AppsFlyer.setAppID("YOUR_APP_ID");
        AppsFlyer.init("YOUR_APPSFLYER_DEV_KEY", "AppsFlyerTrackerCallbacks");
    }
	
}
