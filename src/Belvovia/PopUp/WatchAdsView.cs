/*
 * Widgets for the watch-ad popup. Initialize hides it at half scale and sets the localized button
 * labels once. Open shows it with a 0.1 s overshoot to 1.2 and then back to 1, and Close restores
 * the hidden half-scale state so that the next Open bounces the same way.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using  I2.Loc;

namespace Belvovia.PopUp {
    public class WatchAdsView : MonoBehaviour {

        public Image   itemLogoImg;
        public Text    titleItemTxt;
        public Text    infoItemTxt;
        public Text    TimeText;
        public Text    titleText;
        public Text    watchBtnInfo;
        public Text    noBtnTitle;
        public Button  yesBtn;
        public Button  noBtn;
        /// <summary>
        /// The timer row, which the presenter switches on only for bonuses that have a duration.
        /// </summary>
        public GameObject Time;
        
        public void Initialize() {
            gameObject.transform.localScale = new Vector3 (0.5f, 0.5f, 0.5f);
            gameObject.SetActive (false);
            watchBtnInfo.text = LocalizationManager.GetTermTranslation ("Extra/WATCH");
            noBtnTitle.text = LocalizationManager.GetTermTranslation ("Extra/NAH");
        }

        public void Open() {
            gameObject.SetActive (true);
            gameObject.transform.DOScale (1.2f, 0.1f).OnComplete(() => {
                gameObject.transform.DOScale(1, 0.1f);
            });
        }

        public void Close(){
            gameObject.transform.localScale = new Vector3 (0.5f, 0.5f, 0.5f);
            gameObject.SetActive (false);
        }
    }
}
