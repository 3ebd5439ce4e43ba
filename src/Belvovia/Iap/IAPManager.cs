using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using MovementEffects;
using GameAnalyticsSDK;

namespace Belvovia.Iap
{
    public class IAPManager : MonoBehaviourSingleton<IAPManager>
    {
        [HideInInspector]
        public List<IAPProduct> iapProduct = new List<IAPProduct>();

        private Action callback;
        private string currency;
        private string itemType;
        private string itemId;
        private string storeId;
        private int amount;
        private Action callbackCost;
        private Action<bool> callbackInit;

        public bool isInit;

        private void Start()
        {
            OnInitIAP(null);
        }

        /// <summary>
        /// When you Initialize IAP and Revalidation for Previvous Purchased Items
        /// it will need Internet Connection.
        /// </summary>
        public void OnInitIAP(Action<bool> onFinishInit)
        {
            callbackInit = onFinishInit;

            IAPAgent.CreateInstanceIfNeeded();
            IAPAgent.Instance.init(onInit);
        }

        public void SetUserID(string id)
        {
            IAPAgent.Instance.setUserId(id);
        }

        public void UserLogOut()
        {
            IAPAgent.Instance.clearUserId();
        }

        void onInit(IAPCode _result, string _error)
        {
            string message = "IAP Status: " + _result.ToString();
            if (_result == IAPCode.OK)
            {
                isInit = true;
            }
            else
            {
                isInit = false;
            }
            if (_error != string.Empty)
            {
                message += " , Message: " + _error;
            }
            if (null != callbackInit)
            {
                callbackInit(isInit);
            }
        }

        public void OnBuyItemClicked(string id, Action callback, string itemType, string itemId, StoreTableView loadingScreen)
        {
            LoadingPopUpPresenter.Instance.Open();
            if (callback != null)
            {
                storeId = "ixreria.belvovia." + id;
                this.itemType = itemType;
                this.itemId = storeId;
                this.callback = callback;
                Timing.RunCoroutine(delayPurchase());
            }
        }

        IEnumerator<float> delayPurchase()
        {
            yield return Timing.WaitForSeconds(0.4f);
            IAPAgent.Instance.purchaseItem(storeId, onPurchaseItemReturn);
        }

        public void getProductDescription(Action Callback = null)
        {
            if (null != Callback)
            {
                callbackCost = Callback;

            }
            IAPAgent.Instance.requestIAPProduct(onQueryProductReturned);
        }

        void onQueryProductReturned(IAPCode result, string _error, List<IAPProduct> _listOfProduct, List<IAPVerifiedProduct> _listOfOwnItems)
        {
            if (result == IAPCode.OK || result == IAPCode.PRODUCTS_ALREDY_LOADED)
            {
                if (_listOfProduct != null)
                {
                    for (int i = 0; i < _listOfProduct.Count; i++)
                    {
                        iapProduct.Add(_listOfProduct[i]);
                    }
                    if (null != callbackCost)
                    {
                        callbackCost();
                    }
                    else if (_listOfOwnItems != null)
                    {
                        for (int y = 0; y < _listOfOwnItems.Count; y++)
                        {
                            Debug.Log("<color=green>" + _listOfOwnItems[y].productId + "</color>");
                            IAPAgent.Instance.confirmPurchase(_listOfOwnItems[y].productId);
                        }
                    }
                }
            }
        }

        void onPurchaseItemReturn(IAPCode result, string _error, IAPVerifiedProduct _purchaseItem)
        {
            LoadingPopUpPresenter.Instance.Close();
            string message = string.Format("onPurchaseItemReturn For Id: {0} Result: {1}", _purchaseItem.productId, result.ToString());
            if (result == IAPCode.OK || result == IAPCode.ITEM_ALREADY_PURCHASED)
            {
                int index = Array.FindIndex(iapProduct.ToArray(), w => w.m_id == storeId);

                if (index != -1)
                {
                    currency = iapProduct[index].m_currencyCode;
                    amount = (int)(iapProduct[index].m_currencyAmount * 100);
                }

                IAPAgent.Instance.confirmPurchase(_purchaseItem.productId);

                #if UNITY_ANDROID && !UNITY_EDITOR

                GameAnalytics.NewBusinessEventGooglePlay(currency, amount, itemType, itemId, "store", _purchaseItem.validationData[0], _purchaseItem.validationData[1]);

                #else

                GameAnalytics.NewBusinessEvent(currency, amount, itemType, itemId, "store");

                #endif

                if (callback != null)
                {
                    callback();
                }
            }
            else
            {
                FSM.Instance.PushState(FSM.Instance.statePopUpError, TransitionType.PopUp, null);
            }
        }

        public void OnRestoreClicked()
        {
            IAPAgent.Instance.restorePurchases(onRestorePurchaseReturn);
        }

        void onRestorePurchaseReturn(IAPCode result, string _error, List<IAPVerifiedProduct> _purchases)
        {
            string message = "RestorePurchasesReturn Result: " + result.ToString();
            if (_error != string.Empty)
            {
                message += " , Message: " + _error;
            }
            if (result == IAPCode.OK)
            {
                message += ", total Product: " + _purchases.Count + "\nContent: ";
            }
            if (_purchases != null)
            {
                for (int i = 0; i < _purchases.Count; i++)
                {
                    message += _purchases[i].productId + ",";
                }
            }
            message += "\nall the Products Must be Confirmed after you unlock the content";
        }

        public bool OnIsShopInit()
        {
            return IAPAgent.Instance.isShopInit;
        }

        public bool OnIsShopLoaded()
        {
            return IAPAgent.Instance.isShopLoaded;
        }

        public double GetPriceIAP(string id)
        {
            double value = 0.0;

            if (isInit)
            {
                for (int i = 0, max = iapProduct.Count; i < max; ++i)
                {
                    if (iapProduct[i].m_id == id)
                    {
                        return iapProduct[i].m_currencyAmount;
                    }
                }
            }

            return value;
        }
    }
}
