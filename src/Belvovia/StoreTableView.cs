/*
 * Lays out the store list: AddView parents each bundle, store or IAP row under itemViewList and
 * links it back to its model, and Open, Close and OpenBundle walk the three row lists. Open sets
 * localized titles and shows the rows only if UnlockPersistence reports the store unlocked;
 * otherwise storeList is hidden. GotoCoin and GotoGem jump the list to fixed vertical offsets.
 */
using I2.Loc;
using Sirenix.OdinInspector;
using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Belvovia
{
    public class StoreTableView : SubMenuView
    {
        public List<StoreItemView> views = new List<StoreItemView>();
        public List<IAPItemView> IAPViews = new List<IAPItemView>();
        public List<BundleItemView> bundleView = new List<BundleItemView>();
        public Transform itemViewList;
    
        public GameObject storeList;
        public Text titleText;
        public Text titleStoreText;
        public Text titleIAPText;
        public Transform titleStore;
        public Transform titleLimited;
        public Transform titleIAP;
        public Text titleLimitedTxt;

        /// <summary>
        /// Vertical offsets used by GotoCoin and GotoGem; coinPos is never assigned in this class,
        /// so it stays 0.
        /// </summary>
        private float coinPos;
        private float gemPos = 100;
        private int minimumUnlockStore = 0;
        public override void Initialize() {
            gameObject.SetActive(true);
            // Stores the director level whose unlocks text is "Store", after activating the table
            // object.
            minimumUnlockStore = Array.Find<DirectorLevelModel>(Database.DirectorLevel.ToArray(), (l => l.unlocks == "Store")).level;
        }

        public override void Open() {
            base.Open();
            titleText.text = LocalizationManager.GetTermTranslation("UI/MENU_STORE_TITLE");
            titleStoreText.text = LocalizationManager.GetTermTranslation("UI/MENU_STORE_TITLESTORE");
            titleIAPText.text = LocalizationManager.GetTermTranslation("UI/MENU_STORE_TITLEIAP");
            // The unlock flag is reloaded on every Open, so it reflects changes made since the
            // last visit.
            UnlockPersistence.Instance.LoadStore();
            if (UnlockPersistence.Store)
            {
                storeList.SetActive(true);
                OpenBundle();
                for (int i = 0; i < views.Count; i++)
                {
                    views[i].Open();
                }
                for (int i = 0; i < IAPViews.Count; i++)
                {
                    IAPViews[i].Open();
                }
            } else
            {
                storeList.SetActive(false);
            }
        }

        public void OpenBundle()
        {
            for (int i = 0; i < bundleView.Count; i++)
            {
                bundleView[i].Open();
            }
        }

        /// <summary>
        /// Bundles are closed here along with the other rows, although Open only opens them through
        /// OpenBundle when the store is unlocked.
        /// </summary>
        public override void Close() {
            base.Close();
            for (int i = 0; i < views.Count; i++)
            {
                views[i].Close();
            }
            for (int i = 0; i < IAPViews.Count; i++)
            {
                IAPViews[i].Close();
            }
            for (int i = 0; i < bundleView.Count; i++)
            {
                bundleView[i].Close();
            }
        } 

        public void AddView(StoreItemView view, Store store)
        {
            views.Add(view);
            // Passing false keeps the row's local layout rather than its world position when
            // reparenting.
            view.transform.SetParent(itemViewList, false);
            view.store = store;
        }

        public void AddView(IAPItemView view, IAP iap)
        {
            IAPViews.Add(view);
            view.transform.SetParent(itemViewList, false);
            view.iap = iap;
        }

        public void AddView(BundleItemView view, Bundle bundle)
        {
            bundleView.Add(view);
            view.transform.SetParent(itemViewList, false);
            view.bundle = bundle;
            // Only bundle rows get a back-reference to this table.
            view.tableView = this;
        }

        public void GotoCoin()
        {
            itemViewList.localPosition = new Vector3(itemViewList.localPosition.x, coinPos, itemViewList.localPosition.z);
        }
        public void GotoGem()
        {
            itemViewList.localPosition = new Vector3(itemViewList.localPosition.x, gemPos, itemViewList.localPosition.z);
        }

        /// <summary>
        /// Moving a title to the end places it after the rows added so far, so rows added next
        /// follow it.
        /// </summary>
        public void setSiblingStore()
        {
            titleStore.SetAsLastSibling();
        }
        public void setSiblingIAP()
        {
            titleIAP.SetAsLastSibling();
        }
    }
}
