/*
 * Fills the store's bundle entry from a Bundle. The entry is hidden when the bundle is bought or
 * not yet initialized. Otherwise it is filled with localized texts, an icon, the reward list and a
 * live countdown, and its buy button opens the bundle popup. Each Open adds subscriptions to
 * disposable, and Close clears them, so every Open needs a matching Close before the next one to
 * avoid duplicate handlers.
 */
using UnityEngine;
using I2.Loc;
using UnityEngine.UI;
using UniRx;

namespace Belvovia
{
    public class BundleItemView : MonoBehaviour
    {
        public Bundle bundle;
        [HideInInspector]
        public StoreTableView tableView;

        public GameObject[] DiscountNoMore;

        public Image icon;
        public Text buyNowButtonTitle, hotTitle, endinTitle, itemName, itemDesc, discountTimer;
        public Text costTxt, costBeforeTxt, discountTxt;
        public Button BuyBtn;
        public CompositeDisposable disposable = new CompositeDisposable();

        public void Open()
        {
            // Hiding also turns off the table's limited-offer title, so that title is shown only
            // for an active bundle.
            if (bundle.bought.Value || !bundle.init)
            {
                tableView.titleLimited.gameObject.SetActive(false);
                this.gameObject.SetActive(false);
            }
            else if (!bundle.bought.Value && bundle.init)
            {
                if (!this.gameObject.activeInHierarchy)
                    this.gameObject.SetActive(true);
                buyNowButtonTitle.text = LocalizationManager.GetTermTranslation("UI/MENU_STORE_BUNDLE_BUYNOWBUTTON_INFO");
                hotTitle.text = LocalizationManager.GetTermTranslation("UI/MENU_STORE_BUNDLE_HOT");

                // The icon, name and description come from the first Database bundle, while the
                // rewards come from the bundle's current model.
                icon.sprite = Utility.GetIcon("Icon/Store/" + Database.Bundle[0].G2U_ID);

                itemName.text = I2.Loc.LocalizationManager.GetTermTranslation("Bundle Name/" + Database.Bundle[0].G2U_ID);

                string[] Reward = new string[bundle.model.rewards.Length];
                for (int i = 0; i < bundle.model.rewards.Length; i++)
                {
                    // Rewards of type NONE leave a null slot, which string.Format renders as empty
                    // text.
                    if (bundle.model.rewards[i] != BundleRewardType.NONE)
                    {
                        Reward[i] = "<color=purple>" + LocalizationManager.GetTermTranslation("Bundle Item/" + bundle.model.rewards[i].ToString()) + "</color>";    
                    }
                }
                // The format reads only the first two slots, so rewards must have at least two
                // entries.
                itemDesc.text = string.Format(LocalizationManager.GetTermTranslation("Bundle Description/" + Database.Bundle[0].G2U_ID), Reward[0], Reward[1]);
                if (bundle.expired)
                {
                    tableView.titleLimited.gameObject.SetActive(false);
                    this.gameObject.SetActive(false);
                }
                else
                {
                    tableView.titleLimitedTxt.text = I2.Loc.LocalizationManager.GetTermTranslation("UI/MENU_STORE_TITLEBUNDLEDISCOUNT");

                    // Empty price texts get a dash placeholder, so the labels never show blank.
                    if (costBeforeTxt.text == string.Empty)
                    {
                        costBeforeTxt.text = "-";
                    }
                    if (costTxt.text == string.Empty)
                    {
                        costTxt.text = "-";
                    }
                    for (int i = 0; i < DiscountNoMore.Length; i++)
                    {
                        DiscountNoMore[i].gameObject.SetActive(true);
                    }

                    // Re-renders the timer on each progress change. Example: expiryTime 3600 at
                    // progress 2400 passes 1200 remaining seconds to ToDayTime.
                    bundle.expiryProgress.Subscribe(_ =>
                    {
                        calculateTimer(bundle.expiryProgress.Value, bundle.expiryTime);
                    }).AddTo(disposable);
                }

                BuyBtn.OnClickAsObservable().Subscribe(_ =>
                {
                    bundle.OpenPopUp();
                }).AddTo(disposable);
            }
        }

        public void Close()
        {
            // Clear, unlike Dispose, keeps the composite usable for the next Open.
            if (!disposable.IsDisposed)
                disposable.Clear();

        }

        private void calculateTimer(float progress, float time)
        {
            discountTimer.text = Utility.ToDayTime(time - progress);
        }
    }
}
