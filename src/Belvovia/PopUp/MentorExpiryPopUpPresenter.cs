/*
 * Offers to rebuy a mentor whose time has run out. Open marks the popup as shown, finds the store
 * IAP whose model G2U_ID matches the mentor, fills the view with its cost and description, and
 * binds both buttons. Okay closes the popup, confirms the purchase and logs an analytics design
 * event. Nah closes it and has MentorPresenter check expirations again.
 */
using I2.Loc;
using UniRx;
using UnityEngine;
using UnityEngine.UI;


namespace Belvovia.PopUp
{
    public class MentorExpiryPopUpPresenter : MonoBehaviour
    {
        public MentorExpiryPopUpView view;
        public bool expiryPopUpOpened;

        IAPModel mentor;
        IAP iap;
        StoreTablePresenter storeTable
        {
            get
            {
                return StoreTablePresenter.Instance;
            }
        }

        #region Initializer
        private static MentorExpiryPopUpPresenter instance;

        public static MentorExpiryPopUpPresenter Instance
        {
            get
            {
                if (!instance)
                {
                    instance = FindObjectOfType<MentorExpiryPopUpPresenter>();
                }
                return instance;
            }
        }
        #endregion

        public void Initialize()
        {
            view.Initialize();
        }


        public void Open(IAPModel mentor)
        {
            expiryPopUpOpened = true;
            this.mentor = mentor;
            // A matching IAP must exist in storeTable.iaps. Array.Find returns null when none
            // matches, and the next line reads from the result.
            iap = System.Array.Find(storeTable.iaps.ToArray(), (i) => i.model.G2U_ID == mentor.G2U_ID);
            view.Open(mentor.G2U_ID,iap.GetCostAmount.ToString(), iap.GetItemDescription);

            // Each binding ends when the view object is deactivated, which BackToDefault does on
            // Close, so a reopened popup drops the earlier handlers.
            view.OkayBtn.OnClickAsObservable().TakeUntilDisable(view.gameObject)
                .Subscribe(_ => buyMentor());

            view.NahBtn.OnClickAsObservable().TakeUntilDisable(view.gameObject)
                .Subscribe(_ => Close(false));
        }

        public void Close(bool buyMentor = true)
        {
            expiryPopUpOpened = false;
            view.BackToDefault();

            if (!buyMentor)
            {
                MentorPresenter.Instance.checkExpired();
            }
        }

        public void buyMentor()
        {
            Close();
            iap.Confirm(false);
            GameAnalyticsSDK.GameAnalytics.NewDesignEvent("BUTTON:MENTOREXPIRY:BUTTON_BUY_" + this.mentor.itemName);
        }
    }
}
