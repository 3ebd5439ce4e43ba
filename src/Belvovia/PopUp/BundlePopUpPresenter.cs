/*
 * Runs the bundle offer pop-up as a state of the FSM. On entry it takes the Bundle passed as
 * custom data, wires the claim and cancel buttons and opens the view; on exit it disposes those
 * subscriptions and closes the view. Claiming hands the purchase to IAPManager with Buy as the
 * callback and pops the pop-up state without waiting for that callback. Buy records the purchase,
 * then grants each booster or gem reward listed in the bundle's model.
 */
using UnityEngine;
using UniRx;
using I2.Loc;
using Syralia.FSM;
using UnityEngine.UI;
using Belvovia.Achievements;
using Belvovia.Bonus;
using GameAnalyticsSDK;
using Belvovia.Iap;

namespace Belvovia.PopUp
{
    public class BundlePopUpPresenter : PopUpLargePresenter, InitializerAwake
    {
        public BundlePopUpView view;
        private Bundle bundle;
        public AudioClip ButtonClick;
        
        /// <summary>
        /// Cached on first access by a scene search; the ! test also treats a destroyed Unity
        /// object as missing.
        /// </summary>
        private static BundlePopUpPresenter instance;

        public static BundlePopUpPresenter Instance
        {
            get
            {
                if (!instance)
                {
                    instance = FindObjectOfType<BundlePopUpPresenter>();
                }
                return instance;
            }
        }

        public StoreTablePresenter storeTable { get { return StoreTablePresenter.Instance; } }
        public MentorPresenter mentorPres { get { return MentorPresenter.Instance; } }

        public void InitAwake(System.Action callback)
        {
            view.Initialize();

            if (callback != null)
            {
                callback();
            }
        }

        public override void OnEnter(IBFSMState previous, object customData, TransitionCause cause, TransitionType type)
        {
            base.OnEnter(previous, customData, cause, type);

            // The cast uses as, so any other custom data leaves bundle null; Open, Ok and Buy all
            // read it.
            bundle = customData as Bundle;
            view.ClaimButton.OnClickAsObservable().Subscribe(_ =>
            {
                Ok();
            }).AddTo(disposables);
            view.CancelBtn.OnClickAsObservable().Subscribe(_ =>
            {
                Cancel();
            }).AddTo(disposables);

            view.Open(bundle);

        }

        public override void OnExit(TransitionCause cause, TransitionType type)
        {
            base.OnExit(cause, type);
            // Clearing disposes the button subscriptions made in OnEnter, so entering the state
            // again does not stack a second click handler.
            if (disposables.Count > 0)
            {
                disposables.Clear();
            }
            view.Close();
        }

        private void Ok()
        {
            SoundEffect.Instance.PlaySound(ButtonClick);

            // Buy is passed as the success callback; the item name fills both name arguments, and
            // the store table view is passed as the view argument.
            IAPManager.Instance.OnBuyItemClicked(bundle.model.G2U_ID, Buy, bundle.model.itemName, bundle.model.itemName, storeTable.view);


             FSM.Instance.PopState(TransitionType.PopUp);
        }

        private void Buy()
        {
            AchievementPresenter.Instance.AddPoint(AchievementTypes.STORE, 1);
            bundle.BuyBundle();
            GameAnalytics.NewDesignEvent("BUTTON:BUNDLE:BUNDLE_BOUGHT");

            // rewards and rewardsAmount are read in parallel by index; only BOOSTER and GEMS grant
            // anything here.
            for (int i = 0; i < bundle.model.rewards.Length; i++)
            {
                if (bundle.model.rewards[i] == BundleRewardType.BOOSTER)
                {
                    Booster.Instance.Buy(false, true);
                }
                else
                if (bundle.model.rewards[i] == BundleRewardType.GEMS)
                {
					// The gem bonus appears at x 0 and y 1.25 while the menu section is shown,
					// otherwise at y 1.5.
					BonusPresenter.Instance.AppearBonusGem_store (bundle.model.rewardsAmount[i], "Bundle_Gem", new Vector2(0f, 1f + (FSM.Instance.isMenuSection.Value ? 0.25f : 0.5f)), ItemTypes.STORE);
                }
            }
        }

        private void Cancel()
        {
            SoundEffect.Instance.PlaySound(ButtonClick);

            FSM.Instance.PopState(TransitionType.PopUp);
        }
    }

}
