/*
 * Shows or hides the store menu object, and on Open starts IAP initialization when IAPManager
 * reports it has not initialized, ignoring the result.
 */
using Belvovia.Iap;
using UnityEngine;

namespace Belvovia
{
    public class StoreMenuView : MonoBehaviour
    {
        private void Start()
        {
        }

        public void Open()
        {
            gameObject.SetActive(true);
            if (!IAPManager.Instance.isInit)
            {
                IAPManager.Instance.OnInitIAP(result => { });
            }
        }

        public void Close()
        {
            if (gameObject.activeSelf)
                gameObject.SetActive(false);
        }
    }
}
