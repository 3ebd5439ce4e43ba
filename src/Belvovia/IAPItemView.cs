/*
 * Fills one real-money store row from its IAP's model: icon, localized name, buy label, dollar
 * price and description. It hides mentor rows whose mentor is already listed in MentorPresenter.
 */
using System;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

namespace Belvovia {
public class IAPItemView : MonoBehaviour {

    public IAP iap;
    public Image iconImg;
    public Text nameTxt, descTxt, buyTxt, costTxt;
    public Button buyBtn;

    public void Open () {
        
        iconImg.sprite =  Utility.GetIcon ("Icon/Store/" + iap.model.G2U_ID);
        nameTxt.text = LocalizationManager.GetTermTranslation ("IAP Item/" + iap.model.G2U_ID);
        buyTxt.text = LocalizationManager.GetTermTranslation ("Extra/BUY");
        
        // The price is written only when the text is empty, so a price already in costTxt is kept;
        // for example, costAmount 4.99 shows "$4.99".
        if(costTxt.text == string.Empty)
            costTxt.text = "$" + iap.costAmount.ToString();
        
        if (iap.model.rewardType == RewardTypes.MENTOR) {
            string price = StoreTablePresenter.Instance.worthPrice;

            string str;
            if (iap.model.G2U_ID == "mentor_00") {
                str = string.Format (LocalizationManager.GetTermTranslation ("IAP Description/" + iap.model.G2U_ID), 
                    (iap.model.rewardBase / 3600) + " hour", Utility.ToAbbreviation(StoreTablePresenter.Instance.GetWorthCoin((double)iap.model.rewardBase)), price);

            } else {
            
                str = string.Format (LocalizationManager.GetTermTranslation ("IAP Description/" + iap.model.G2U_ID), iap.model.rewardBase.ToString (), price);
            
            }
            // The rebuilt text is also stored on the IAP, so its description matches what the row
            // shows.
            descTxt.text = str; iap.itemDescription = str;
            // Null mentor slots are skipped, and a slot with the same G2U_ID hides this row.
            if (Array.Exists (MentorPresenter.Instance.mentors, (Mentor w) => (w.mentor == null) ? false : w.mentor.G2U_ID == iap.model.G2U_ID)) {
            
                gameObject.SetActive (false);
            
            }
        } else {
        
            descTxt.text = string.Format (LocalizationManager.GetTermTranslation ("IAP Description/" + iap.model.G2U_ID), iap.model.rewardBase.ToString (), iap.model.rewardBonus.ToString ());
            // Non-mentor rows are always reactivated, which undoes any earlier hide.
            gameObject.SetActive(true);
        }
    }
    public void Close () {

    }
}
}
