using I2.Loc;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Belvovia.Menu
{
    // The server has a newer version: the game stops here and the button opens the store.
    public class ForceUpdateMenu : BaseMenu<ForceUpdateMenu>
    {
        public Text infoTxt;
        public Button updateBtn;

        public static void Show()
        {
            var menu = Open();
            menu.infoTxt.text = LocalizationManager.GetTermTranslation("UI/POPUP_UPDATE_INFO");
            menu.updateBtn.OnClickAsObservable().Subscribe(_ => Application.OpenURL(GlobalConfigurationData.StoreURL));
        }
    }
}
