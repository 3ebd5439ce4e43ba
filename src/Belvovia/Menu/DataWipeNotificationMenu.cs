using System;
using UnityEngine.UI;

namespace Belvovia.Menu
{
    // Tells a player whose old save was wiped that the gems and mentors come back at a director level; shown once.
    public class DataWipeNotificationMenu : BaseMenu<DataWipeNotificationMenu>
    {
        public Text infoTxt;
        public Button okBtn;

        public static void Show(Action callback)
        {
            var menu = Open();
            menu.infoTxt.text = string.Format("Your saved game had to be reset. Reach director level {0} to get your gems and mentors back.", Database.World.compensationReward);
            menu.CloseOn(menu.okBtn, () =>
            {
                PlayerPersistence.Instance.SetDataWipeNotification();
                if (callback != null) callback();
            });
        }
    }
}
