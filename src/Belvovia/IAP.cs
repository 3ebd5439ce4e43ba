/*
 * Wraps one real-money purchase item. Initialize copies the id, localized name, description and
 * dollar price from an IAPModel, Open wires the view's buy button to Confirm, and Confirm hands
 * the purchase to IAPManager with Buy as the callback. Buy delivers gems through BonusPresenter or
 * a mentor through MentorPresenter, then sets the store table's buy flag. OnEnable must run before
 * Open, since it creates the disposable groups that Open fills and OnDisable disposes.
 */
using System;
using I2.Loc;
using UnityEngine;
using UniRx;
using Belvovia;
using Belvovia.PopUp;
using Belvovia.Bonus;
using Belvovia.Iap;
using GameAnalyticsSDK;
using Belvovia.Achievements;

namespace Belvovia {
public class IAP : MonoBehaviour, IBuyable {
    public IAPModel model;

    [HideInInspector] public IAPItemView view;
    public string itemName;
    public string itemDescription;
    public CostType cost;
    public double costAmount;
    public string itemID;
    public bool bundleBuy;
	public CompositeDisposable disposables, disposablesView;

    public string GetItemName { get { return itemName; } }
    public string GetItemDescription { get { return itemDescription; } }
    public CostType GetCostType { get { return cost; } }
    public double GetCostAmount { get { return costAmount; } }
    public string GetID { get { return itemID; } }

    private BonusPresenter bonusPres { get { return BonusPresenter.Instance; } }
    void OnEnable() {
        disposables = new CompositeDisposable();
        disposablesView = new CompositeDisposable();
    }
    
    void OnDisable() {
        if (!disposables.IsDisposed) {
            disposables.Dispose();
        }
        if (!disposablesView.IsDisposed) {
            disposablesView.Dispose();
        }
    }
    public void Initialize(IAPModel model, IAPItemView view) {
        this.model = model;
        this.view = view;

        itemID = model.G2U_ID;
        itemName = LocalizationManager.GetTermTranslation("IAP Item/" + model.G2U_ID);

        // Mentor descriptions fill different placeholders. mentor_00 gets its duration in hours
        // plus the coin worth of rewardBase, so a rewardBase of 7200 gives "2 hour".
        // IAPItemView.Open later rebuilds mentor text with the store's worthPrice in place of the
        // literal price used here.
        if (model.rewardType == RewardTypes.MENTOR) {
            if (model.G2U_ID == "mentor_00") {
                itemDescription = string.Format(LocalizationManager.GetTermTranslation("IAP Description/" + model.G2U_ID), (model.rewardBase / 3600) + " hour", Utility.ToAbbreviation(StoreTablePresenter.Instance.GetWorthCoin((double)model.rewardBase)), "$20");
                 
             }
            else
                itemDescription = string.Format(LocalizationManager.GetTermTranslation("IAP Description/" + model.G2U_ID), model.rewardBase.ToString(), "$20");
        }
        else
            itemDescription = string.Format(LocalizationManager.GetTermTranslation("IAP Description/" + model.G2U_ID), model.rewardBase.ToString(), model.rewardBonus.ToString());

        cost = CostType.IAP;
        costAmount = model.priceDollar;
    }
    
    public void Open() {
        // Clear disposes the previous click subscription but keeps the group usable, so reopening
        // the item does not stack a second Confirm handler.
        disposables.Clear();

        view.buyBtn.OnClickAsObservable().Subscribe(_ => {
            Confirm();
        }).AddTo(disposables);
    }
    public void Close() {
        if (disposables.Count > 0) {
            disposables.Clear();
        }
    }
    public void Confirm (bool store = true) {
        SoundEffect.Instance.PlaySound(bonusPres.ButtonClick);
        // Buy is handed over as a callback rather than called here, so Confirm itself grants
        // nothing.
        MonoBehaviourSingleton<IAPManager>.Instance.OnBuyItemClicked (model.G2U_ID, Buy, itemName, model.iapID, StoreTablePresenter.Instance.view);
		// Callers passing false skip the store button analytics event.
		if (store) {
			GameAnalytics.NewDesignEvent ("BUTTON:STORE:BUTTON_BUY_" + model.itemName);
		}
    }
    public void Buy() {
		GameAnalytics.NewDesignEvent("BUTTON:STORE:BUTTON_CONFIRMBUY_" + model.itemName);
        SoundEffect.Instance.PlaySound(StoreTablePresenter.Instance.UsingDollar);
        AchievementPresenter.Instance.AddPoint(AchievementTypes.STORE, 1);
		
        if (model.rewardType == RewardTypes.GEMS) {
			// The gem total is base plus bonus, e.g. 100 + 20 = 120. The popup's vertical offset
			// is 1.25 in the menu section and 1.5 elsewhere.
			BonusPresenter.Instance.AppearBonusGem_store (model.rewardBonus + model.rewardBase , itemName,new Vector2(0,1 + (FSM.Instance.isMenuSection.Value ? .25f : .5f)), ItemTypes.STORE);
            ExitPopUp();
        } 
        else if (model.rewardType == RewardTypes.MENTOR) {
            MentorPresenter.Instance.BuyMentor(model);
            ExitPopUp();
            // IAPItemView.Open also hides this entry whenever a mentor with the same G2U_ID is
            // already listed.
            this.view.gameObject.SetActive(false);
        }
        StoreTablePresenter.Instance.buy = true;

    }
    private void ExitPopUp() {
        // Only bundle purchases leave the store here, by resetting the flag and clearing to
        // building state index 4; otherwise the current state is left as is.
        if (!bundleBuy)
            return;

        bundleBuy = false;
        FSM.Instance.GoToClearState (FSM.Instance.stateBuilding [4], TransitionType.Building, null);

    }
}
}
