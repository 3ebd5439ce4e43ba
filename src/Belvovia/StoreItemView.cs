/*
 * Renders one Store entry into its row and keeps the buy button in step with the player's gem
 * balance. The subscription lives in the store's disposablesView, which Close clears and OnDestroy
 * releases through Close.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Belvovia;
using I2.Loc;
using GameAnalyticsSDK;
using UniRx;

namespace Belvovia {
public class StoreItemView : MonoBehaviour
{
    public Store store;
    public int coinAdsCount;

    public Image iconImg;
    public Text nameTxt, descTxt, buyTxt, costTxt;
    public GameObject costGemIcon, costVideoAdsIcon;
    public Button buyBtn;


    private PlayerPersistence playerPersistence { get { return PlayerPersistence.Instance; } }

    public void Open () {
        

        // Only gem-priced rows are gated. Each emission of the gem value re-runs IsEnough for the
        // item's cost type and amount and sets interactable from the result; ad and social rows
        // stay clickable.
        if(store.cost != CostType.VIDEO_ADS && store.cost != CostType.LIKE_SOCIAL_MEDIA)
            playerPersistence.gem.Select (_ => playerPersistence.IsEnough (store.cost, store.costAmount)).Subscribe (isEnough => {
                buyBtn.interactable = isEnough;
            }).AddTo (store.disposablesView);

        iconImg.sprite = Utility.GetIcon ("Icon/Store/" + store.model.G2U_ID);
        nameTxt.text = LocalizationManager.GetTermTranslation ("Store Item/" + store.model.G2U_ID);
        buyTxt.text = LocalizationManager.GetTermTranslation ("Extra/BUY");

        descTxt.text = store.itemDescription;
		// The row is reactivated first, then hidden again for boosters while research is not
		// unlocked.
		gameObject.SetActive(true);

		if (store.model.storeType == StoreTypes.BOOSTER && !UnlockPersistence.Instance.Research) {
			gameObject.SetActive (false);
		}
        // Icons are null-checked because a row may lack one of them. VIDEO_ADS and
        // LIKE_SOCIAL_MEDIA also replace the buy label set above.
        switch (store.cost) {
            case CostType.GEM:
                if(costGemIcon != null)
                    costGemIcon.SetActive(true);
                if (costVideoAdsIcon != null)
                    costVideoAdsIcon.SetActive(false);
                break;
            case CostType.VIDEO_ADS:
                if (costVideoAdsIcon != null)
                    costVideoAdsIcon.SetActive(true);
                buyTxt.text = LocalizationManager.GetTermTranslation("Extra/WATCH");
                if (costGemIcon != null)
                    costGemIcon.SetActive(false);
                break;
            case CostType.LIKE_SOCIAL_MEDIA:
                buyTxt.text = LocalizationManager.GetTermTranslation("UI/MENU_STORE_SOCIALMEDIA");
                if (costVideoAdsIcon != null)
                    costVideoAdsIcon.SetActive(false);
                if (costGemIcon != null)
                    costGemIcon.SetActive(false);
                break;
        }
        // VIDEO_ADS shows a fixed label and social rows a localized LIKE term. Gem rows show their
        // amount, or nothing when costAmount is 0.
        costTxt.text = store.cost == CostType.VIDEO_ADS ? "Watch Ads" : store.cost == CostType.LIKE_SOCIAL_MEDIA ? LocalizationManager.GetTermTranslation ("Extra/LIKE") : store.costAmount == 0 ? string.Empty : store.costAmount.ToString ();
    }
    public void Close() {
        // The null check covers a destroy before store was assigned.
        if(store != null && store.disposablesView.Count > 0)
            store.disposablesView.Clear ();
    }

    private void OnDestroy()
    {
        Close();
    }
}
}
