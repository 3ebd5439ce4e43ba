/*
 * Builds and runs the store table: one bundle row, store rows filtered by special-tap state and
 * persisted click keys, and one row per IAP product, then shows localized prices once IAPManager
 * has product data. As an FSM state it refreshes prices and opens every row on Normal entry,
 * closes them on Normal exit, and reports whether a purchase happened. GetWorthCoin estimates
 * income over a number of seconds from shows, talents and saved perks. InitStart must run before
 * Initialize, since it resets the lists and loads the persisted specialTap and fingerofTime
 * values.
 */
using Belvovia.Iap;
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using Belvovia;
using Spine.Unity;
using Bedivere.FSM;

namespace Belvovia
{
    public class StoreTablePresenter : MonoBehaviour, IBFSMState, InitializerStart
    {
        public List<Store> stores;
        public List<IAP> iaps; 
        public Bundle bundle;
        private CompositeDisposable disposable = new CompositeDisposable();
        public StoreTableView view;
        public StoreAdsCircleView AdsCircle;

        /// <summary>
        /// Becomes true once its persistence key exists; while false, store rows of type
        /// SPECIAL_TAP_0 among indices 3 to 6 stay listed.
        /// </summary>
        public bool fingerofTime;
        /// <summary>
        /// Index into Database.Store of the special-tap row to show; only 4, 5 or 6 select a row in
        /// that range. Defaults to 4 unless a saved value exists.
        /// </summary>
        public int specialTap;

        public AudioClip UsingDiamond;
        public AudioClip UsingDollar;
        public string worthPrice;
        /// <summary>
        /// Rebuilt on each GetWorthCoin call with one entry per genre, holding the product of
        /// matching perk amounts, or 0 when none match.
        /// </summary>
        public double[] arrayGenreAmount;

        /// <summary>
        /// Read on every OnExit to choose which UI event to raise; InitStart resets it to false.
        /// </summary>
        public bool buy;
        private static StoreTablePresenter instance;

        private string specialTapKey = "store/specialTap";
        private string fingeroftimeKey = "store/fingeroftime";

        public static StoreTablePresenter Instance
        {
            get
            {
                if (!instance)
                    instance = FindObjectOfType<StoreTablePresenter>();
                return instance;
            }
        }
	
        public void InitStart(Action callback)
        {
            stores = new List<Store>();
            iaps = new List<IAP>();
            buy = false;
            specialTap = 4;
            if (Persistence.Exists(specialTapKey))
            {
                specialTap = Utility.ObjectConversion<int>(Persistence.LoadObject(specialTapKey));
            }
            if (Persistence.Exists(fingeroftimeKey))
            {
                fingerofTime = true;
            }

            Initialize(callback);

            view.Initialize();
        }

        /// <summary>
        /// Adds one row for Database.Store[order] and opens it at once; sibling 0 means keep it at
        /// the end, so index 0 itself cannot be requested.
        /// </summary>
        public void NewSpecialTap(int order,int sibling=0)
        {
            StoreItemView view = Utility.InstantiateItemView<StoreItemView>("Store");
            Store store = Utility.InstantiateStore(Database.Store[order], view, transform);
            stores.Add(store);
            this.view.AddView(view, store);
            store.Open(); view.Open();
            if (sibling != 0) view.transform.SetSiblingIndex(sibling);
        }

        public void Initialize(System.Action callback=null) {
            if (!disposable.IsDisposed) disposable.Clear();

            // Each title is sent to the end of its parent just before its group of rows is added.
            view.titleLimited.gameObject.SetActive(true);
            view.titleLimited.SetAsLastSibling();
            BundleItemView viewBundle = Utility.InstantiateItemView<BundleItemView>("Bundle");
            viewBundle.transform.SetParent(view.itemViewList, false); ;
            view.AddView(viewBundle, bundle);
            stores.Clear();
            view.setSiblingStore();
            for (int i = 0; i < Database.Store.Count; i++)
            {
                // Rows 3 to 6 are special: 4, 5 and 6 show only when specialTap equals their
                // index, and any of them shows when fingerofTime is false and its type is
                // SPECIAL_TAP_0. Example: specialTap 5 with fingerofTime true leaves only row 5 of
                // this range.
                if (i == 3 || i == 4 || i == 5 || i ==6)
                {
                    if (!((i == 4 && specialTap == 4) || (i == 5 && specialTap == 5) || (i == 6 && specialTap == 6) || (!fingerofTime && Database.Store[i].storeType == StoreTypes.SPECIAL_TAP_0)))
                    {
                        continue;
                    }
                }
                // Any row whose Clicked key is persisted is left out, whatever the filter above
                // decided.
                if (!Persistence.Exists("store/Clicked" + Database.Store[i].G2U_ID))
                {
                    StoreItemView view = Utility.InstantiateItemView<StoreItemView>("Store");
                    Store store = Utility.InstantiateStore(Database.Store[i], view, transform);
                    stores.Add(store);
                    this.view.AddView(view, store);
                }
            }
            view.setSiblingIAP();
            for (int i = 0; i < Database.IAP.Count; i++)
            {
                IAPItemView view = Utility.InstantiateItemView<IAPItemView>("IAP");
                IAP iap = Utility.InstantiateIAP(Database.IAP[i], view, transform);
                iaps.Add(iap);
                this.view.AddView(view, iap);

                // A MENTOR reward row is hidden when any mentor slot already holds a mentor with
                // the same G2U_ID; empty slots never match.
                if (Database.IAP[i].rewardType == RewardTypes.MENTOR && Array.Exists(MentorPresenter.Instance.mentors, w => w.mentor != null ? w.mentor.G2U_ID == Database.IAP[i].G2U_ID ? true : false : false))
                {
                    view.gameObject.SetActive(false);
                }
            }
            // Prices are filled in by SetIapCost when IAPManager delivers product descriptions.
            IAPManager.Instance.getProductDescription(SetIapCost);

            MentorPresenter.Instance.InitializeTimer();

            if (callback != null) { callback.Invoke(); }
        }

        public void OnEnter(IBFSMState previous, object customData, TransitionCause cause, TransitionType type)
        {
            GlobalGameEvent.OnUIButtonOrderChanged(UITrack.uiEnterStore);
            // Prices are requested again on every Normal entry before the rows open.
            if (type == TransitionType.Normal)
            {
                IAPManager.Instance.getProductDescription(SetIapCost);

                for (int i = 0; i < stores.Count; i++)
                {
                    stores[i].Open();
                }
                for (int i = 0; i < iaps.Count; i++)
                {
                    iaps[i].Open();
                }
                view.Open();
            }
        }

        public void OnExit(TransitionCause cause, TransitionType type)
        {
            // Push and Pop both close the view, and rows are closed on any Normal exit. The
            // purchase event below is raised on every exit, whatever its type.
            if (type == TransitionType.Normal)
            {            
                if (cause == TransitionCause.Push)
                {
                    view.Close();
                }
                else if (cause == TransitionCause.Pop)
                {
                    view.Close();
                }

                for (int i = 0; i < stores.Count; i++)
                {
                    stores[i].Close();
                }
                for (int i = 0; i < iaps.Count; i++)
                {
                    iaps[i].Close();
                }
            }
            if (buy)
            {
                GlobalGameEvent.OnUIButtonOrderChanged(UITrack.uiStoreWithPurchase);
            } else
            {
                GlobalGameEvent.OnUIButtonOrderChanged(UITrack.uiStoreWithoutPurchase);
            }
        }

        /// <summary>
        /// Without IAP initialization every price, including the worth price, shows "-".
        /// </summary>
        public void SetIapCost()
        {
            if (IAPManager.Instance.isInit == true)
            {
                IAPProduct[] IAPs = IAPManager.Instance.iapProduct.ToArray();
                string keys = "bundle/" + Database.Bundle[0].G2U_ID + "/bought";
                // The bundle shows Bundle[0]'s price as the before price and Bundle[1]'s amount,
                // in Bundle[0]'s currency code, as the current price; product ids are the fixed
                // prefix plus each bundle's G2U_ID.
                int IAPindex = Array.FindIndex(IAPs, w => w.m_id == "ixreria.belvovia." + Database.Bundle[0].G2U_ID);
                int IAPDiscount = Array.FindIndex(IAPs, w => w.m_id == "ixreria.belvovia." + Database.Bundle[1].G2U_ID);
                view.bundleView[0].costBeforeTxt.text = IAPs[IAPindex].m_currencyCode +" "+Utility.ToAbbreviationCurrency(IAPs[IAPindex].m_currencyAmount);

                double currencyAmount = IAPs[IAPDiscount].m_currencyAmount;
            
                view.bundleView[0].costTxt.text = IAPs[IAPindex].m_currencyCode + " " + Utility.ToAbbreviationCurrency(currencyAmount);

                //set worth price
                double worth = IAPManager.Instance.GetPriceIAP("ixreria.belvovia.worth_00");
                // A worth price of 0 shows "-"; otherwise it is abbreviated with the currency code
                // of the first product in the list.
                if(worth == 0)
                {
                    worthPrice = "-";
                }
                else
                {
                    worthPrice = IAPs[0].m_currencyCode + " " + Utility.ToAbbreviation(worth, false);
                }

                for (int i = 0; i < iaps.Count; i++)
                {
                    // Each IAP row looks up the product whose id equals its model's iapID.
                    IAPindex = Array.FindIndex(IAPs, delegate (IAPProduct w)
                    {
                        return w.m_id == iaps[i].model.iapID;
                    }
                        );
                    iaps[i].view.costTxt.text = IAPs[IAPindex].m_currencyCode+" "+Utility.ToAbbreviationCurrency(IAPs[IAPindex].m_currencyAmount);
                    iaps[i].view.Open();
                }
         
            }
            else
            {
                int size = iaps.Count;
                view.bundleView[0].costBeforeTxt.text = "-";
                view.bundleView[0].costTxt.text = "-";
                worthPrice = "-";

                for (int i = 0; i < size; i++)
                {
                    iaps[i].view.costTxt.text = "-";
                    iaps[i].view.Open();
                }

            }

        }

        /// <summary>
        /// Returns (talent sum × largest genre multiplier + show sum) × second. Example: shows 100
        /// per second, talents 50 per second, largest genre product 2 and 60 seconds give (50 × 2 +
        /// 100) × 60 = 12000.
        /// </summary>
        public double GetWorthCoin(double second)
        {
            double worthCoin = 0;
            double amountCoin = 0;
            double sumWorthGenre = 0;
            arrayGenreAmount = new double[Database.Instance.genres.Count];
            List<Show> showOn = TVShowTablePresenter.Instance.shows;
            List<Talent> talentOn = TalentTablePresenter.Instance.talents;

            //show
            for (int i = 0; i < showOn.Count; i++)
            {
                if (showOn[i].status.Value == ShowStatus.UNLOCKED)
                {
                    // Each unlocked show earns baseYieldPerSec × level, times every ALL_INCOME
                    // perk and every TV_SHOW_YIELD perk with a target that is empty, "all" or this
                    // show's id; the break stops one perk applying twice.
                    double v = showOn[i].model.baseYieldPerSec * showOn[i].level.Value;
                    for (int j = 0; j < PerkPersistence.SavedPerk.Count; j++)
                    {
                        PerkModel perkModel = PerkPersistence.SavedPerk[j];
                        if (perkModel.type == PerkType.ALL_INCOME)
                        {
                            v *= perkModel.amount;
                        }
                        else if (perkModel.type == PerkType.TV_SHOW_YIELD)
                        {
                            for (int k = 0; k < perkModel.targetID.Length; k++)
                            {
                                if (perkModel.targetID[k] == string.Empty || perkModel.targetID[k] == showOn[i].model.G2U_ID || perkModel.targetID[k] == "all")
                                {
                                    v *= perkModel.amount;
                                    break;
                                }
                            }
                        }

                    }

                    amountCoin += v;
                }
            }
            //for genre multiplier
            for (int i = 0; i < PerkPersistence.SavedPerk.Count; i++)
            {
                var savedPerk = PerkPersistence.SavedPerk[i];

                for (int x = 0; x < arrayGenreAmount.Length; x++)
                {
                    for (int y = 0; y < savedPerk.targetID.Length; y++)
                    {
                        if (Database.Genre[x].G2U_ID == savedPerk.targetID[y])
                        {
                            if (arrayGenreAmount[x] == 0)
                            {
                                arrayGenreAmount[x] = savedPerk.amount;
                            }
                            else
                            {
                                arrayGenreAmount[x] = arrayGenreAmount[x] * savedPerk.amount;
                            }
                            break;
                        }
                    }
                }
            }

            //Belvovia-generate coin test
            for (int i = 0; i < talentOn.Count; i++)
            {
                if (talentOn[i].status.Value != TalentStatus.EMPTY)
                {
                    // Slot base grows by half the first show's yield per position: with base 10,
                    // slots 0, 1 and 2 give 10, 15 and 20, before level and tier multipliers.
                    double v = Database.TVShow[0].baseYieldPerSec + (i * (Database.TVShow[0].baseYieldPerSec / 2));
                    v *= talentOn[i].level.Value * Database.EvoTier[talentOn[i].tier.Value].tierMultiplier;
                    for (int j = 0; j < PerkPersistence.SavedPerk.Count; j++)
                    {
                        PerkModel perkModel = PerkPersistence.SavedPerk[j];
                        if (perkModel.type == PerkType.ALL_INCOME)
                        {
                            v *= perkModel.amount;
                        }
                        else if (perkModel.type == PerkType.TALENT_YIELD)
                        {
                            for (int k = 0; k < perkModel.targetID.Length; k++)
                            {
                                if (perkModel.targetID[k] == string.Empty || perkModel.targetID[k] == talentOn[i].model.G2U_ID || perkModel.targetID[k] == "all")
                                {
                                    v *= perkModel.amount;
                                    break;
                                }
                            }
                        }
                        else if (perkModel.type == PerkType.GENRE_MULT)
                        {
                            for (int k = 0; k < perkModel.targetID.Length; k++)
                            {
                                if (perkModel.targetID[k] == string.Empty || perkModel.targetID[k] == "all")
                                {
                                    v *= perkModel.amount;
                                    break;
                                }
                            }
                        }

                    }

                    // Belvovia - new code for evo perk direct to amount
                    if(talentOn[i].perkModelList.Count > 0)
                        {
                        for (int j = 0; j < talentOn[i].perkModelList.Count; j++)
                        {
                            if (talentOn[i].perkModelList[j].type != PerkType.EVO)
                            { 
                                v *= talentOn[i].perkModelList[j].amount;
                            }
                        }
                    }

                

                    sumWorthGenre += v;
                }
            }
            // Starting at 1 means genre products below 1 never lower the talent sum.
            double max = 1;
            for (int i = 0; i < arrayGenreAmount.Length; i++)
            {
                if (arrayGenreAmount[i] > max)
                {
                    max = arrayGenreAmount[i];
                }
            }

            sumWorthGenre *= max;
        

            worthCoin = sumWorthGenre + amountCoin;
            worthCoin = worthCoin * second;
            return worthCoin;
        }

        public void GotoCoin()
        {
            view.GotoCoin();
        }
        public void GotoGem()
        {
            view.GotoGem();
        }
    }
}
