//UnityEngine
using UnityEngine;
using UnityEngine.UI;

using I2.Loc;

//DOTween
using DG.Tweening;

namespace Belvovia.PopUp
{
    /// <summary>
    /// Rebirth confirmation view; the title, reward title and info text are filled on each Open
    /// because the info text names the talent being disbanded.
    /// </summary>
    public class RebirthPopUpView : MonoBehaviour
    {
        //Reference
        public Text titleTxt;
        public Text infoTxt;
        public Text rewardTitleTxt;
        public Text rewardTxt;
        public Text laterBtnInfoTitle;

        public Button ConfirmBtn;
        public Button CancelBtn;

        public void Initialize()
        {
            // Half scale is the start of Open's bounce to 1.2 and back to 1.
            gameObject.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
            gameObject.SetActive(false);

            //localization
            laterBtnInfoTitle.text = LocalizationManager.GetTermTranslation("UI/POPUP_REBIRTH_LATERBUTTON");
        }

        public void Open(Talent talent)
        {
            titleTxt.text = LocalizationManager.GetTermTranslation("UI/POPUP_REBIRTH_TITLE");
            rewardTitleTxt.text = LocalizationManager.GetTermTranslation("UI/POPUP_REBIRTH_REWARD");
            // The info template gets one argument: the translated talent class name, looked up
            // from the talent model's G2U_ID under "Talent Class/".
            infoTxt.text = string.Format(LocalizationManager.GetTermTranslation("UI/POPUP_REBIRTH_INFO"), LocalizationManager.GetTermTranslation("Talent Class/" + talent.model.G2U_ID));

            gameObject.SetActive(true);
            gameObject.transform.DOScale(1.2f, 0.1f).OnComplete(() =>   //1.2f  1f  0.5f  0.1f
            {
                gameObject.transform.DOScale(1f, 0.1f);
            });
        }

        public void Close()
        {
            gameObject.SetActive(false);
        }
    }
}
