/*
 * Displays the offline income popup. Initialize sets its fixed localized titles, shrinks it to
 * half scale and hides it. Open shows it, rebuilds the info line, and pops it to 1.2 and then 1.0
 * scale. Close restores half scale and hides it.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Belvovia.PopUp
{
    public class OfflineCoinView : MonoBehaviour
    {
        public Button ClaimButton;
        public Text coinText;
        public Text infoCoinText;
        public Text offlineIncomeTitle;
        public Text infoTitle;
        public Text itemInfoTitle;

        public void Initialize()
        {
            gameObject.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);

            offlineIncomeTitle.text = I2.Loc.LocalizationManager.GetTermTranslation("UI/POPUP_OFFLINEINCOME_OFFLINEINCOME");
            itemInfoTitle.text = I2.Loc.LocalizationManager.GetTermTranslation("UI/POPUP_OFFLINEINCOME_ITEMINFO");
            gameObject.SetActive(false);
        }

        public void Open()
        {
            gameObject.SetActive(true);

            // Rebuilt on every open because it uses current values. Argument {0} is the player's
            // offlineTime, and {1} is Database.World.offlineCoinsMaxSecond formatted by
            // Utility.ToDayTime.
            infoTitle.text = string.Format(I2.Loc.LocalizationManager.GetTermTranslation("UI/POPUP_OFFLINEINCOME_INFO"),PlayerPersistence.Instance.offlineTime,Utility.ToDayTime(Database.World.offlineCoinsMaxSecond, false, true));
            gameObject.transform.DOScale(1.2f, 0.1f).OnComplete(() =>
            {
                gameObject.transform.DOScale(1.0f, 0.1f);
            });
        }

        public void Close()
        {
            gameObject.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
            gameObject.SetActive(false);
        }
    }
}
