/*
 * Shows or hides a loading overlay through a scene instance found on first use. Open and Close
 * only toggle the Loading object, not this component's own object.
 */
using UnityEngine;

namespace Belvovia
{
    public class LoadingPopUpPresenter : MonoBehaviour
    {
        public GameObject Loading;
        private static LoadingPopUpPresenter instance;

        public static LoadingPopUpPresenter Instance
        {
            get
            {
                if (!instance)
                {
                    instance = FindObjectOfType<LoadingPopUpPresenter>();
                }
                return instance;
            }
        }


        public void Open()
        {
            Loading.SetActive(true);
        }

        public void Close()
        {
            Loading.SetActive(false);
        }
    }
}
