/*
 * Runs the purchase confirmation pop-up as an FSM state whose behavior depends on buyType, which
 * must be set before the state is entered. "Studio" expects a Studio as custom data, "Skip" and
 * "Booster" expect a dictionary holding a "callback" action and a "curr" amount, and any other
 * value expects an IBuyable. OnEnter wires the yes and no buttons and opens the view in the
 * matching mode; Yes then unlocks the studio, runs the callback, or pays for and buys the item.
 * OnExit disposes the button subscriptions and closes the view.
 */
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using Syralia.FSM;
using Belvovia.Achievements;

namespace Belvovia.PopUp
{
    public class BuyConfirmationPresenter : PopUpSmallPresenter, InitializerStart
    {
        public BuyConfirmationView view;
        public string buyType;
        private IBuyable item;
        private Studio studio;
        public BuyFailView buyFail;
        public bool fail;
        public AudioClip ButtonClick,ButtonNo;
        
        private System.Action callback;
        private Dictionary<string, object> PopUpParam = new Dictionary<string, object>();

        private static BuyConfirmationPresenter instance;

        public static BuyConfirmationPresenter Instance
        {
            get
            {
                if (!instance)
                {
                    instance = FindObjectOfType<BuyConfirmationPresenter>();
                }
                return instance;
            }
        }

        public void InitStart(System.Action callback)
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
            defaultThings.OpenBuyConfirmation();
            view.yesBtn.OnClickAsObservable().Subscribe(_ =>
            {
                SoundEffect.Instance.PlaySound(ButtonClick);
                Yes();
            }).AddTo(disposables);
            view.noBtn.OnClickAsObservable().Subscribe(_ =>
            {
                SoundEffect.Instance.PlaySound(ButtonNo);
                No();
            }).AddTo(disposables);
            if (buyType == "Studio")
            {
                studio = customData as Studio;
                view.Open(buyType);
            }
            else if (buyType == "Skip" || buyType == "Booster")
            {
                PopUpParam = customData as Dictionary<string, object>;
                // A missing "callback" or "curr" key throws; a callback value that is not an
                // Action becomes null, which Yes then skips.
                callback = PopUpParam["callback"] as System.Action;
                double curr = System.Convert.ToDouble(PopUpParam["curr"]);
                view.Open(buyType, curr);
            }
            else
            {
                item = customData as IBuyable;
                view.Open(item);
            }
        }

        public override void OnExit(TransitionCause cause, TransitionType type)
        {
            base.OnExit(cause, type);
            if (disposables.Count > 0)
            {
                disposables.Clear();
            }
            view.Close();
        }

        private void Yes()
        {
            SoundEffect.Instance.PlaySound(ButtonClick);
            view.Close();
            if (buyType == "Studio")
            {
                studio.UnlockPermanent();
            }
            else if (buyType == "Skip" || buyType == "Booster")
            {
                if (callback != null)
                {
                    callback();
                }
            }
            else
            {
				// The store achievement point is added for gem, IAP and social-media costs ahead
				// of the payment check below.
				if (item.GetCostType == CostType.GEM || item.GetCostType == CostType.IAP || item.GetCostType == CostType.LIKE_SOCIAL_MEDIA) {
					AchievementPresenter.Instance.AddPoint(AchievementTypes.STORE, 1);
				}
                // These cost types call Buy without UseCost; every other type buys only when
                // UseCost reports that the cost was paid.
                if (item.GetCostType == CostType.IAP || item.GetCostType == CostType.LIKE_SOCIAL_MEDIA || item.GetCostType == CostType.TV_RATING)
                {
                    item.Buy();
                    
                }
                else if (PlayerPersistence.Instance.UseCost(item.GetCostType, item.GetCostAmount, ItemTypes.STORE, item.GetItemName))
                {
                    item.Buy();
                }
                // The item path returns here, so it neither pops the state nor clears buyType; the
                // view was already closed above.
                return;
            }
            // Studio, Skip and Booster paths pop the pop-up and reset buyType, so the next caller
            // must set it again.
            FSM.Instance.PopState(TransitionType.PopUp);
            buyType = string.Empty;
        }

        public void No()
        {
            SoundEffect.Instance.PlaySound(ButtonNo);
            buyType = string.Empty;
            FSM.Instance.PopState(TransitionType.PopUp);
        }
    }

}
