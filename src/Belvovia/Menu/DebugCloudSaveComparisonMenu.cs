using System;
using UnityEngine.UI;

namespace Belvovia.Menu
{
    // Debug build: compares the downloaded cloud save with the device's and lets the tester take the cloud one.
    public class DebugCloudSaveComparisonMenu : BaseMenu<DebugCloudSaveComparisonMenu>
    {
        public Text infoTxt;
        public Button useCloudBtn;
        public Button keepDeviceBtn;

        public static void Show(Action callback)
        {
            var menu = Open();
            var persistence = PersistenceManager.Instance;
            menu.infoTxt.text = persistence.CompareSaveData() > 0 ? "The cloud save is ahead of the device." : "The device save is ahead of the cloud.";
            menu.CloseOn(menu.useCloudBtn, () =>
            {
                persistence.PersistDownloadedData();
                if (callback != null) callback();
            });
            menu.CloseOn(menu.keepDeviceBtn, callback);
        }
    }
}
