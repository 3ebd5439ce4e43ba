//UnityEngine
using UnityEngine;
using UnityEngine.UI;

//I2 Localization
using I2.Loc;

using Belvovia.PopUp;

namespace Belvovia
{
    /// <summary>
    /// Prestige confirmation panel: Initialize hides it and fills its labels, and Open shows it and
    /// writes the golden ticket income into both this panel and the reward popup's ticket text.
    /// </summary>
    public class PrestigeView : MonoBehaviour
    {
        //Reference
        public Text goldenTicketTxt;
        public Text prestigeAtTxt;

        public Button prestigeBtn;
        public Button laterBtn;

        public Text prominenceTitle;
        public Text infoTitle;
        public Text rewardTitle;
        public Text youWillKeepTitle;
        public Text prestigeInfoTitle;
        public Text prestigeInfoTitle2;
        public Text prestigeButtonInfoTitle;
        public Text laterBtnInfoTitle;

        /// <summary>
        /// Reward popup view whose GoldenTicketText is set together with this panel's, so both show
        /// the same figure.
        /// </summary>
        public PrestigePopUpView prestigePopUp;

        public void Initialize()
        {
            gameObject.SetActive(false);

            //localization
            prominenceTitle.text = LocalizationManager.GetTermTranslation("UI/POPUP_PROMINENCE_PROMINENCETITLE");
            infoTitle.text = LocalizationManager.GetTermTranslation("UI/POPUP_PROMINENCE_INFO");
            rewardTitle.text = LocalizationManager.GetTermTranslation("UI/POPUP_PROMINENCE_REWARDTITLE");
            youWillKeepTitle.text = LocalizationManager.GetTermTranslation("UI/POPUP_PROMINENCE_YOUWILLKEEP");
            prestigeInfoTitle.text = LocalizationManager.GetTermTranslation("UI/POPUP_PROMINENCE_PRESTIGEINFO");
            prestigeInfoTitle2.text = LocalizationManager.GetTermTranslation("UI/POPUP_PROMINENCE_PRESTIGEINFO2");
            prestigeButtonInfoTitle.text = LocalizationManager.GetTermTranslation("UI/POPUP_PROMINENCE_PRESTIGEBUTTONINFO");
            laterBtnInfoTitle.text = LocalizationManager.GetTermTranslation("UI/POPUP_PROMINENCE_LATERBUTTONINFO");

            // A localized placeholder; PrestigePresenter.OnEnter replaces it with the director
            // level each time the state is entered.
            prestigeAtTxt.text = LocalizationManager.GetTermTranslation("UI/POPUP_PROMINENCE_PROMINENCEAT");
        }

        public void Open()
        {
            gameObject.SetActive(true);

            var ticket = prestigePopUp.GoldenTicketText;

            // Abbreviated once and written to both labels, so at open time they show the same
            // string.
            var ticketTxt = Utility.ToAbbreviation(TrophyTablePresenter.incomeGoldenTicket, false);
            goldenTicketTxt.text = ticketTxt;
            ticket.text = ticketTxt;
        }

        public void Close()
        {
            gameObject.SetActive(false);
        }
    }
}
