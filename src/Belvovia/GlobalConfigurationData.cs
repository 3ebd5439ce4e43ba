using UnityEngine;

namespace Belvovia
{
    public class GlobalConfigurationData
    {
        public const int PersistenceVersion = 0;
        public const string CloudSaveDataKey = "SaveData";

        public const string OneSignalKey = "YOUR_ONESIGNAL_APP_ID";

        public GlobalConfigurationData()
        {
        }

        public static string StoreURL
        {
            get
            {
                string _storeURL = string.Empty;

                _storeURL = "market://details?id=com.ixreria.belvovia";

                return _storeURL;
            }
        }

        public static string EditorParseID
        {
            get
            {
                // Editor IDs always begin with "Editor-", ahead of the device identifier.
                return "Editor-" + SystemInfo.deviceUniqueIdentifier;
            }
        }
    }
}
