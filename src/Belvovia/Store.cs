/*
 * Represents one gem-priced, ad-based or social-media store entry and carries out its purchase.
 * Initialize takes a StoreModel and its StoreItemView, builds the localized name and description,
 * and picks the cost type from the store type. Open binds the buy button to Confirm. Confirm buys
 * social-media items immediately and sends all others through the buy confirmation popup with this
 * item attached. Buy grants the reward by store type, updates StoreTablePresenter's shared lists
 * and counters, persists one-time flags and leaves the popup through ExitPopUp. OnEnable must run
 * first, since it creates the disposable groups.
 */
using System;
using collection = System.Collections;
using System.Collections.Generic;
using I2.Loc;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UniRx;
using Belvovia;
using Belvovia.Achievements;
using Belvovia.Bonus;
using Belvovia.PopUp;
using Belvovia.Iap;
using GameAnalyticsSDK;

namespace Belvovia {
public class Store : MonoBehaviour, IBuyable {

    public int coinAdsCount;
    public StoreModel model;
    
    /// <summary>
    /// disposables holds the buy button subscription. disposablesView is filled by StoreItemView
    /// with its gem-balance subscription and cleared in its Close.
    /// </summary>
    public CompositeDisposable disposables;
    public CompositeDisposable disposablesView;
    public CompositeDisposable disposablesMultiplier;
    public CompositeDisposable disposablesCoinAds;

    private StoreItemView view;
    public string itemName;
    public string itemDescription;
    public string itemID;
    public CostType cost;
    public double costAmount;
    
    private DateTime currentTime, multiCurrentTime;

    private string MultiplierDurationKey = "store/multiplierduration";
    private string CoinAdsDurationKey = "store/coinadsduration";
    /// <summary>
    /// Holds the running special-tap purchase count written by Buy.
    /// </summary>
    private string SpecialTapKey = "store/specialTap";
    private string coinAdsCountKey = "store/CoinAdsCount";
    private string CurrentTimeKey = "player/currentTime";
    /// <summary>
    /// SocialMediaKey is a prefix joined with itemID, so each social item keeps its own flag.
    /// </summary>
    private string SocialMediaKey = "store/Clicked";
    
    private FloatReactiveProperty multiplierDuration = new FloatReactiveProperty(0);
    private FloatReactiveProperty coinAdsDuration = new FloatReactiveProperty(0);
    private float coinAdsTime = 86400f;

    private string multiplierExpiryKey = "store/MultiplierExpiryDate",
                coinAdsExpiryKey = "store/CoinAdsExpiryDate",
                fingeroftimeKey = "store/fingeroftime";



    private PlayerPersistence playerPersistence { get { return PlayerPersistence.Instance; } }
    private Prize prize { get { return Prize.Instance; } }
    private FSM FSM { get { return Belvovia.FSM.Instance; } }
    private BuyConfirmationPresenter confirmPresenter { get { return BuyConfirmationPresenter.Instance; } }
    private StoreTablePresenter storeTablePresenter { get { return StoreTablePresenter.Instance; } }

    private CloudSavePersistence cloudSave;

    public string GetItemName { get { return itemName; } }
    public string GetItemDescription { get { return itemDescription; } }
    public string GetID { get { return itemID; } }
 
    public CostType GetCostType { get { return cost; } }
    public double GetCostAmount { get { return costAmount; } }



    public bool bundleBuy;

    void OnEnable() {
        disposables = new CompositeDisposable();
        disposablesMultiplier = new CompositeDisposable();
        disposablesView = new CompositeDisposable();
        disposablesCoinAds = new CompositeDisposable();
    }

    void OnDisable() {
        if (!disposables.IsDisposed) {
            disposables.Dispose();
        }
        if (!disposablesView.IsDisposed) {
            disposablesView.Dispose();
        }
        if (!disposablesMultiplier.IsDisposed)
        {
            disposablesMultiplier.Dispose();
        }
        if (!disposablesCoinAds.IsDisposed)
        {
            disposablesCoinAds.Dispose();
        }
    }

    public void Initialize(StoreModel model, StoreItemView view) {
        // Initialize must run before Open or Buy, since both read the model and view set here.
        cloudSave = MonoBehaviourSingleton<CloudSavePersistence>.Instance;
        this.model = model;
        this.view = view;
        // displayitemDesc reads model, so it can only run after model is assigned above.
        displayitemDesc(); 

        itemName = LocalizationManager.GetTermTranslation("Store Item/" + model.G2U_ID);
        itemID = model.G2U_ID;

        // Both timestamps start from the same saved value when it exists; otherwise they keep
        // DateTime's default.
        if (Persistence.Exists(CurrentTimeKey)) {
            var timeObj = Persistence.LoadObject(CurrentTimeKey);
            multiCurrentTime = currentTime = Utility.ObjectConversion<DateTime>(timeObj);
        }

        if (model.storeType == StoreTypes.COIN_FROM_VIDEO_ADS)
        {
            cost = CostType.VIDEO_ADS;
      
        }
        else if (model.storeType == StoreTypes.GEM_FACEBOOK || model.storeType == StoreTypes.GEM_INSTAGRAM || model.storeType == StoreTypes.GEM_TWITTER)
        {
            cost = CostType.LIKE_SOCIAL_MEDIA;
            
            // A saved flag means this social reward was already granted by Buy, so its row is
            // hidden.
            if (Persistence.Exists(SocialMediaKey + itemID))
            {
                view.gameObject.SetActive(false);
            }
        }
        else {
            cost = CostType.GEM;
            // Only the exact value -1 gets the fixed substitute. Any other gemPrice, including 0,
            // is used directly, and StoreItemView shows no cost text for 0.
            if (model.gemPrice == -1)
            {
                costAmount = 8989;
            }
            else
            {
                costAmount = model.gemPrice;
            }
        }
        
    }
    /// <summary>
    /// Rebuilds itemDescription from the localized term for the store type. Coin items format the
    /// abbreviated coin worth of itemNumber, and social and booster items format itemNumber itself.
    /// FINISH_MOVIE and SPECIAL_TAP_0 use the term unformatted. Store types without a case leave
    /// the previous description unchanged.
    /// </summary>
    public void displayitemDesc()
    {
        switch (model.storeType)
        {
            case StoreTypes.FINISH_MOVIE:
                itemDescription = LocalizationManager.GetTermTranslation("Store Description/" + model.G2U_ID);
                break;

            case StoreTypes.COIN_FROM_VIDEO_ADS:
                itemDescription = string.Format(LocalizationManager.GetTermTranslation("Store Description/" + model.G2U_ID), (Utility.ToAbbreviation(StoreTablePresenter.Instance.GetWorthCoin(model.itemNumber))));
                break;
            case StoreTypes.COIN_FROM_GEM_0:
            case StoreTypes.COIN_FROM_GEM_1:
            case StoreTypes.COIN_FROM_GEM_2:
                itemDescription = string.Format(LocalizationManager.GetTermTranslation("Store Description/" + model.G2U_ID), (Utility.ToAbbreviation(StoreTablePresenter.Instance.GetWorthCoin(model.itemNumber))));
                break;
            case StoreTypes.SPECIAL_TAP_0:
                itemDescription = LocalizationManager.GetTermTranslation("Store Description/" + model.G2U_ID);
                break;

            case StoreTypes.SPECIAL_TAP_1:
                itemDescription = string.Format(LocalizationManager.GetTermTranslation("Store Description/" + model.G2U_ID), (Utility.ToAbbreviation(StoreTablePresenter.Instance.GetWorthCoin(model.itemNumber))));
                break;
            case StoreTypes.SPECIAL_TAP_2:
                itemDescription = string.Format(LocalizationManager.GetTermTranslation("Store Description/" + model.G2U_ID), (Utility.ToAbbreviation(StoreTablePresenter.Instance.GetWorthCoin(model.itemNumber))));
                break;
            case StoreTypes.SPECIAL_TAP_3:
                itemDescription = string.Format(LocalizationManager.GetTermTranslation("Store Description/" + model.G2U_ID), (Utility.ToAbbreviation(StoreTablePresenter.Instance.GetWorthCoin(model.itemNumber))));
                break;
            case StoreTypes.GEM_FACEBOOK:
            case StoreTypes.GEM_INSTAGRAM:
            case StoreTypes.GEM_TWITTER:
                itemDescription = string.Format(LocalizationManager.GetTermTranslation("Store Description/" + model.G2U_ID), (model.itemNumber).ToString());
                break;
            case StoreTypes.BOOSTER:
                itemDescription = string.Format(LocalizationManager.GetTermTranslation("Store Description/" + model.G2U_ID), (model.itemNumber).ToString());
                break;

        }
    }
    public void Open() {
        // Recomputed here so the text reflects the current coin worth each time the row opens.
        displayitemDesc();
        // Clearing drops the old button subscription, so each open leaves one handler. The Clear
        // is skipped once OnDisable has disposed the group.
        if (!disposables.IsDisposed) {
            disposables.Clear();
        }

        view.buyBtn.OnClickAsObservable().Subscribe(_ => {
            Confirm();
            GameAnalytics.NewDesignEvent("BUTTON:STORE:BUTTON_BUY_" + model.itemName);
            SoundEffect.Instance.PlaySound(confirmPresenter.ButtonClick);
        }).AddTo(disposables);
    }

    public void Close() {
        if (disposables.Count > 0) {
            disposables.Clear();
        }
    }
    
    public void Confirm() {
        if (cost == CostType.LIKE_SOCIAL_MEDIA)
        {
            Buy();
        }
        else {
            FSM.PushState(FSM.statePopUpBuyConfirmation, TransitionType.PopUp, this);
        }
    }
    public void Buy() {
        GameAnalytics.NewDesignEvent("BUTTON:STORE:BUTTON_CONFIRMBUY_" + model.itemName);
        // The buy flag is set before any reward branch, so it is set for every cost type.
        storeTablePresenter.buy =true;
		if (cost == CostType.GEM) 
			SoundEffect.Instance.PlaySound (StoreTablePresenter.Instance.UsingDiamond);

        if (cost == CostType.VIDEO_ADS)
        {

        }
        else if (cost == CostType.LIKE_SOCIAL_MEDIA) {

            switch (model.storeType)
            {
                case StoreTypes.GEM_FACEBOOK:
                    Application.OpenURL("https://www.facebook.com/ixreriagametribe/");
                    GlobalGameEvent.OnSendDesignButton(ButtonEvent.UILikeFB);
                    break;
                case StoreTypes.GEM_INSTAGRAM:
                    Application.OpenURL(@"https://www.instagram.com/ixreriagametribe/");
                    GlobalGameEvent.OnSendDesignButton(ButtonEvent.UIFollowInstagram);
                    break;
                case StoreTypes.GEM_TWITTER:
                    Application.OpenURL("https://twitter.com/ixreriagametrib");
                    GlobalGameEvent.OnSendDesignButton(ButtonEvent.UIFollowTwitter);
                    break;
            }



            // Social items grant itemNumber gems once. The saved flag, removal from both presenter
            // lists and hiding the row keep the item from being offered again.
            BonusPresenter.Instance.AppearBonusGem_store(model.itemNumber, itemName, new Vector2(0, 1 + (FSM.Instance.isMenuSection.Value ? .25f : .5f)), ItemTypes.STORE);
            Persistence.SaveToString<string>("true", SocialMediaKey + itemID);
            storeTablePresenter.stores.Remove(this);
            storeTablePresenter.view.views.Remove(view);
            this.view.gameObject.SetActive(false);
        }
        else {
            switch (model.storeType)
            {
                case StoreTypes.BOOSTER:
					Booster.Instance.Buy (false, false);
                    ExitPopUp();

                    break;
                case StoreTypes.FINISH_MOVIE:
                    prize.FinishAllMovie();
                    ExitPopUp();
                    break;
                
                case StoreTypes.COIN_FROM_GEM_0:
                case StoreTypes.COIN_FROM_GEM_1:
                case StoreTypes.COIN_FROM_GEM_2:
                    {
                        // Coins granted are the table presenter's worth for itemNumber, animated
                        // from the confirmation popup's yes button position.
                        BonusPresenter.Instance.AppearBonus_store(storeTablePresenter.GetWorthCoin(model.itemNumber), itemName, BuyConfirmationPresenter.Instance.view.yesBtn.transform.position);
                        ExitPopUp();
                    }
                    break;
                case StoreTypes.SPECIAL_TAP_0:
                    // SPECIAL_TAP_0 is a one-time purchase. The flag is set in memory and
                    // persisted, the TV show and talent menus are rechecked, and the item leaves
                    // both lists.
                    storeTablePresenter.fingerofTime = true;
					TVShowTablePresenter.Instance.CheckOpenMenu();
					TalentTablePresenter.Instance.checkOpenMenu ();
					Persistence.SaveToString<bool>(true, fingeroftimeKey);
					storeTablePresenter.view.views.Remove(view);
					storeTablePresenter.stores.Remove(this);
                    ExitPopUp();
                    view.gameObject.SetActive(false);
                    break;
                case StoreTypes.SPECIAL_TAP_1:
                case StoreTypes.SPECIAL_TAP_2:
                case StoreTypes.SPECIAL_TAP_3:
                    {
                        // The shared counter is bumped first, so the value saved and passed on is
                        // the new count; for example, 1 becomes 2 and 2 is saved.
                        storeTablePresenter.specialTap++;
                        int current = storeTablePresenter.specialTap;

                        // Every special tap purchase also stores its model and saves a
                        // FINGER_OF_GOLD perk built from itemNumber and carrying the model's
                        // chance.
                        PerkPersistence.SavedStore.Add(model);
                        PerkModel finger = new PerkModel(PerkType.FINGER_OF_GOLD, model.itemNumber, new string[] { string.Empty });
                        finger.chance = model.chance;
                        prize.SavePerk(finger);

                        // Tiers 1 and 2 pass the new count and this row's sibling index to
                        // NewSpecialTap, while tier 3 only saves the count.
                        if (model.storeType == StoreTypes.SPECIAL_TAP_1)
                        {
                            Persistence.SaveToString<int>(current, SpecialTapKey);
                            storeTablePresenter.NewSpecialTap(current, view.transform.GetSiblingIndex());

                        }

                        else if (model.storeType == StoreTypes.SPECIAL_TAP_2)
                        {
                            Persistence.SaveToString<int>(current, SpecialTapKey);
                            storeTablePresenter.NewSpecialTap(current, view.transform.GetSiblingIndex());

                        }
                        else if (model.storeType == StoreTypes.SPECIAL_TAP_3)
                        {
						Persistence.SaveToString<int> (current, SpecialTapKey);
                    }
                        SelectStudioPresenter.Instance.CheckFingerofGold();
                        // The bought item is removed from both presenter lists and hidden,
                        // whatever its tier.
                        storeTablePresenter.stores.Remove (this);
				storeTablePresenter.view.views.Remove(view);
                        ExitPopUp();
                        view.gameObject.SetActive(false);
                    }
                    break;
            }
        }
        // Runs for every cost type.
        GlobalGameEvent.OnSendCloudBuyStore();
    }
    /// <summary>
    /// A normal purchase pops the confirmation popup. A bundle purchase resets bundleBuy and clears
    /// to building state index 4 instead.
    /// </summary>
    private void ExitPopUp()
    {
        if (!bundleBuy)
        {
            FSM.Instance.PopState(TransitionType.PopUp);
        }
        else
        {
            bundleBuy = false;
            FSM.Instance.GoToClearState(FSM.stateBuilding[4], TransitionType.Building);
        }
    }
}
}
