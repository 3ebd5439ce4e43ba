//UnityEngine
using UnityEngine;
using UnityEngine.UI;

//I2 Localization
using I2.Loc;

//DOTween
using DG.Tweening;

namespace Belvovia.PopUp
{
    /// <summary>
    /// Rate-us dialog view: it starts hidden at half scale, pops open with a short bounce, and
    /// snaps back to half scale when closed.
    /// </summary>
    public class RateUsView : MonoBehaviour
    {
        //===Reference===
        public Button RateUs;
        public Button laterButton;

        public Text enjoyDirectingTitle;
        public Text rateUsBtnTitle;
        public Text laterBtnTitle;
        public Text infoTitle;

        /// <summary>
        /// Only this child is scaled by Open and Close; the root object is only shown or hidden.
        /// </summary>
        public Transform PopUpObject;

        public void Initialize()
        {
            PopUpObject.localScale = new Vector3(0.5f, 0.5f, 0.5f);

            //localization
            enjoyDirectingTitle.text = LocalizationManager.GetTermTranslation("UI/POPUP_RATEUS_ENJOYDIRECTING");
            rateUsBtnTitle.text = LocalizationManager.GetTermTranslation("UI/POPUP_RATEUS_RATEUSBUTTONINFO");
            laterBtnTitle.text = LocalizationManager.GetTermTranslation("UI/POPUP_RATEUS_LATERBUTTONINFO");
            infoTitle.text = LocalizationManager.GetTermTranslation("UI/POPUP_RATEUS_INFO");

            gameObject.SetActive(false);
        }

        public void Open()
        {
            gameObject.SetActive(true);
            // Tweens up to 1.2 in 0.1 s, then back to 1 in 0.1 s once the first tween completes.
            PopUpObject.DOScale(1.2f, 0.1f).OnComplete(() =>   //1.2f  1f  0.5f  0.1f
            {
                PopUpObject.DOScale(1f, 0.1f);
            });
        }

        public void Close()
        {
            // Resetting to half scale here means the next Open bounces up from the same start.
            PopUpObject.localScale = new Vector3(0.5f, 0.5f, 0.5f);
            gameObject.SetActive(false);
        }
    }
}
