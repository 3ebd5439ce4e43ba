using System;
using UnityEngine.UI;

namespace Belvovia.Menu
{
    // The loading screen of the splash: a progress bar and the step being done.
    public class LoadingMenu : BaseMenu<LoadingMenu>
    {
        public Image progressBar;
        public Text infoTxt;

        public static void Show(Action callback)
        {
            Open();
            if (callback != null) callback();
        }

        public static void Hide(Action callback)
        {
            Menu.Close(callback);
        }

        public static void UpdateProgress(float progress)
        {
            Menu.progressBar.fillAmount = progress;
        }

        public static void UpdateInfo(string info)
        {
            Menu.infoTxt.text = info;
        }
    }
}
