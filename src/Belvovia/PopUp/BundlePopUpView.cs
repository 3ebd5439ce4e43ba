/*
 * Shows one bundle offer. Initialize fills the fixed localized labels once, shrinks the panel to
 * half scale and hides it; Open fills a row per reward, picks the discounted or expired layout,
 * shows the panel and pops its scale from 1.2 back to 1; Close clears the countdown subscription
 * and restores the hidden half-scale state. Prices are copied from the first bundle entry of the
 * store table view, not from the bundle passed in. While the discount runs, a subscription to the
 * bundle's expiry progress keeps the countdown text current.
 */
using UnityEngine;
using UniRx;
using I2.Loc;
using DG.Tweening;
using UnityEngine.UI;
using Syralia.FSM;


namespace Belvovia.PopUp
{
    public class BundlePopUpView : MonoBehaviour
    {
        public Button ClaimButton, CancelBtn;
        public GameObject[] NoMoreDiscount;
        public Text titleText, discountExpiredTxt, discountInfoTxt, bundleNameTxt, priceBeforeDiscTxt, priceAfterDiscTxt, thisPackContainsTxt, gotthisforJustTxt,
            cancelButtonTxt, costTxt, endInTitle, discountTitle, discountAmountTxt;
        public Text[] bundleRewardsInfo,bundleRewardsTitle;
        public Image[] iconRewards;

        /// <summary>
        /// Holds the countdown subscription made in Open; Close clears it so each opening
        /// subscribes afresh.
        /// </summary>
        CompositeDisposable disposable = new CompositeDisposable();
        public void Initialize()
        {
            titleText.text = LocalizationManager.GetTermTranslation("UI/POPUP_BUNDLE_TITLE");
            discountInfoTxt.text = LocalizationManager.GetTermTranslation("UI/POPUP_BUNDLE_INFO");
            bundleNameTxt.text = LocalizationManager.GetTermTranslation ("Bundle Name/pack_00");
            thisPackContainsTxt.text = LocalizationManager.GetTermTranslation ("UI/POPUP_BUNDLE_SUBTITLE");
            gotthisforJustTxt.text = LocalizationManager.GetTermTranslation ("UI/POPUP_BUNDLE_CLAIMBUTTONUPPER_INFO");
            cancelButtonTxt.text = LocalizationManager.GetTermTranslation ("UI/POPUP_BUNDLE_CONSIDERBUTTON_INFO");
            endInTitle.text = LocalizationManager.GetTermTranslation ("UI/POPUP_BUNDLE_ENDIN");
            discountTitle.text = LocalizationManager.GetTermTranslation ("UI/POPUP_BUNDLE_DISCOUNTBUTTON_INFO");
            // Uses the first database bundle's priceDiscount scaled by 100, e.g. 0.25 becomes 25,
            // whichever bundle is later opened.
            discountAmountTxt.text = string.Format (LocalizationManager.GetTermTranslation("UI/POPUP_BUNDLE_DISCOUNTAMOUNT"), (Database.Bundle [0].priceDiscount*100).ToString("G15"));
            // Half scale is the starting size that Open's scale tween grows from.
            transform.localScale = new Vector3 (0.5f, 0.5f, 0.5f);
            gameObject.SetActive(false);
        }
        public StoreTablePresenter storeTable { get { return StoreTablePresenter.Instance; } }
        public MentorPresenter mentorPres { get { return MentorPresenter.Instance; } }

        public void Open(Bundle bundle)
        {
            priceBeforeDiscTxt.text = storeTable.view.bundleView[0].costBeforeTxt.text;
            priceAfterDiscTxt.text = storeTable.view.bundleView[0].costTxt.text;
            // Rows are indexed by reward position, so the icon, title and info arrays need at
            // least as many entries as the bundle has rewards.
            for (int i = 0; i < bundle.model.rewards.Length; i++) {
				if (bundle.model.rewards [i] != BundleRewardType.NONE) {
                    bundleRewardsTitle[i].text = LocalizationManager.GetTermTranslation("Bundle Item/" + bundle.model.rewards[i].ToString());
                    iconRewards [i].gameObject.SetActive (true);
					iconRewards [i].sprite = Utility.GetIcon ("Icon/Store/" + bundle.model.rewards [i].ToString ());
					// A zero amount shows the description term as it is; otherwise the amount
					// fills its placeholder, e.g. 50 into a term with {0}.
					if (bundle.model.rewardsAmount [i] == 0) {
						bundleRewardsInfo [i].text = LocalizationManager.GetTermTranslation("Bundle Item Description/"+bundle.model.rewards[i].ToString());
					} else {
						bundleRewardsInfo [i].text = string.Format(LocalizationManager.GetTermTranslation("Bundle Item Description/"+bundle.model.rewards[i].ToString()),bundle.model.rewardsAmount[i]);
					}
				} else {
					iconRewards [i].gameObject.SetActive (false);
                    // Unused rows hide the icon and blank both texts so values from an earlier
                    // bundle don't remain.
                    bundleRewardsTitle[i].text = bundleRewardsInfo [i].text = string.Empty;
				}
			}

            // Expired offers hide every discount-only object and show the price before discount as
            // the cost.
            if (bundle.expired)
            {
                for (int i = 0; i < NoMoreDiscount.Length; i++)
                {
                    NoMoreDiscount[i].SetActive(false);
                }
                titleText.text =  LocalizationManager.GetTermTranslation("UI/POPUP_BUNDLE_TITLE_NODISCOUNT");
                discountInfoTxt.text = LocalizationManager.GetTermTranslation("UI/POPUP_BUNDLE_INFO_NODISCOUNT");
                costTxt.text = priceBeforeDiscTxt.text;

            }
            else
            {
                for (int i = 0; i < NoMoreDiscount.Length; i++)
                {
                    NoMoreDiscount[i].SetActive(true);

                }
                
				// Falls back to the model's dollar price when the store table gave no
				// before-discount text.
				if (priceBeforeDiscTxt.text == string.Empty) {
					priceBeforeDiscTxt.text = "$" +bundle.model.priceDollar.ToString();
				}
                costTxt.text = priceAfterDiscTxt.text;
                // Each emission rewrites the remaining time; Close clears this subscription.
                bundle.expiryProgress.Subscribe (_ => {
                    calculateTimer (bundle.expiryProgress.Value, bundle.expiryTime);
                }).AddTo (disposable);
            }

            gameObject.SetActive(true);
			// Grows to 1.2 over 0.1 s, then the completion callback shrinks it back to 1 over
			// another 0.1 s.
			gameObject.transform.DOScale (1.2f, 0.1f).OnComplete(() => gameObject.transform.DOScale(1f, 0.1f));
        }

        public void calculateTimer(float progress, float time)
        {
            // Remaining time is the total minus progress, e.g. time 3600 and progress 600 give
            // 3000 for ToDayTime.
            discountExpiredTxt.text = Utility.ToDayTime(time - progress, false, false);
        }

        public void Close()
        {
            // Clear disposes the subscriptions but, unlike Dispose, keeps the container usable for
            // the next Open.
            if (!disposable.IsDisposed)
            {
                disposable.Clear();
            }
			gameObject.transform.localScale = new Vector3 (0.5f,0.5f,0.5f);
            gameObject.SetActive(false);
        }
    }

}
