/*
 * Sells a random trophy for golden tickets, or rerolls one for gems, and records it in the
 * player's trophy collection. Buy charges the cost, draws a trophy from a persisted per-trophy
 * stock, writes the draw to temp keys and starts the reveal animation; SaveTrophy then raises the
 * price, adds or stacks the trophy, persists its counts and deletes the temp trophy key.
 * TrophyTempLoad replays SaveTrophy from those temp keys when a draw was left unsaved.
 * FinishRewardAnim closes the reveal and pushes the trophy popup with a perk value computed from
 * the saved count.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using GameAnalyticsSDK;
using I2.Loc;
using MovementEffects;
using Belvovia.Achievements;

namespace Belvovia
{
    public class Trophy : MonoBehaviour, IBuyable
    {
        public string itemID;
        public AwardCeremonyView animView;
        public string itemName;
        public string itemDescription;
        public CostType cost;
        public double costAmount;
        public CompositeDisposable disposables, disposablesView;

        /// <summary>
        /// Persistence keys: total trophy count, current exchange price, and a prefix to which each
        /// trophy's G2U_ID is appended for its remaining random stock.
        /// </summary>
        string trophycountkey = "player/trophycount";
        string trophyCostKey = "trophy/cost";
        string previousTrophyKey = "trophy/previoustrophy";
        string randomStockTrophyKey = "trophy/RandomStock/";

        public TrophyModel modelTemp;
        public TrophyModel currentModel;
        public float minSwipeLength = 5f;
        public bool canSwipe = false;
        /// <summary>
        /// Set by Confirm and read by Buy to choose the gem reroll path over the ticket exchange.
        /// </summary>
        bool reroll = false;

        PlayerPersistence playerPersistence
        {
            get
            {
                return PlayerPersistence.Instance;
            }
        }

        Prize prize
        {
            get
            {
                return Prize.Instance;
            }
        }

        TrophyTablePresenter trophyTablePresenter
        {
            get
            {
                return TrophyTablePresenter.Instance;
            }
        }


        private FSM FSM
        {
            get
            {
                return Belvovia.FSM.Instance;
            }
        }

        public string GetID
        {
            get
            {
                return itemID;
            }
        }
        public string GetItemName
        {
            get { return itemName; }
        }
        public string GetItemDescription
        {
            get { return itemDescription; }
        }
        public CostType GetCostType
        {
            get { return cost; }
        }
        public double GetCostAmount
        {
            get { return costAmount; }
        }

        void OnEnable()
        {
            disposables = new CompositeDisposable();
            disposablesView = new CompositeDisposable();
        }

        void OnDisable()
        {
            // Either bag may already be disposed, so each is checked before disposing.
            if (!disposables.IsDisposed)
            {
                disposables.Dispose();
            }

            if (!disposablesView.IsDisposed)
            {
                disposablesView.Dispose();
            }
        }

        public void TrophyTempLoad()
        {
            // The temp/trophy key is written by Buy and deleted at the end of SaveTrophy, so
            // finding it means a drawn trophy was never saved; it is resaved with load true, which
            // restores the paid cost and skips the new-trophy display and unlock.
            if (Persistence.Exists("temp/trophy"))
            {
                var id = Persistence.LoadFromString<string>("temp/trophy");
                modelTemp = Array.Find(Database.Trophies.ToArray(), w => w.G2U_ID == id);
                SaveTrophy(true);
            }
        }

        public void Initialize()
        {
            trophycountkey = "player/trophycount";

            if (!Persistence.Exists(trophycountkey))
            {
                Persistence.SaveToString<int>(0, trophycountkey);
            }

            // The first database trophy supplies the shared exchange data: its teamID as item ID,
            // its ticketCost as the starting price and, in Buy and SaveTrophy, the reroll cost and
            // ticket multiplier.
            var trophy = Database.Trophies[0];

            itemName = LocalizationManager.GetTermTranslation("UI/MENU_TROPHY_TROPHYEXCHANGETITLE");
            itemID = trophy.teamID;
            itemDescription = LocalizationManager.GetTermTranslation("UI/MENU_TROPHY_TROPHYEXCHANGEDESCRIPTION");
            cost = CostType.GOLDEN_TICKET;

            // A persisted price overrides the base ticketCost, since each saved trophy raises it.
            if (Persistence.Exists(trophyCostKey))
            {
                costAmount = Utility.ObjectConversion<double>(Persistence.LoadObject(trophyCostKey));
            }
            else
            {
                costAmount = trophy.ticketCost;
            }

            // The notification tracks whether golden tickets cover the current price, updating on
            // each ticket change until this object is disabled.
            PlayerPersistence.Instance.goldenTicket.TakeUntilDisable(gameObject).Select(golden => golden >= costAmount).Subscribe(isEnough =>
            {
                TrophyNotifPresenter.Instance.checkNotif(isEnough);
            });

        }

        public void Open()
        {
        }

        public void Close()
        {
            if (disposables.Count > 0)
            {
                disposables.Clear();
            }
        }

        public void Confirm(bool reroll = false)
        {
            SoundEffect.Instance.PlaySound(trophyTablePresenter.ButtonClick);
            this.reroll = reroll;
            Buy();
        }

        public void AnimateTrophy()
        {
            animView.gameObject.SetActive(true);
            animView.SwipeBtn.animStart = false;

            animView.swipeup.gameObject.SetActive(true);
            animView.SwipeUpText.gameObject.SetActive(true);
            animView.jimi.AnimationState.SetAnimation(0, "idle", true);

            canSwipe = true;
        }

        public void FinishRewardAnim()
        {
            // Stops the coroutines tagged trophyAnim before hiding the reveal views.
            Timing.KillCoroutines("trophyAnim");
            animView.trophyAnimation.gameObject.SetActive(false);
            animView.idle.gameObject.SetActive(false);

            animView.FinishRewardButton.SetActive(false);
            animView.gameObject.SetActive(false);

            TrophyModel trophyModel;

            if (PerkPersistence.SavedTrophy.Count > 0)
            {
                for (var i = 0; i < PerkPersistence.SavedTrophy.Count; i++)
                {
                    if (PerkPersistence.SavedTrophy[i].G2U_ID == modelTemp.G2U_ID)
                    {
                        double perkAddition = modelTemp.perkAddition;
                        var tempPerk = new List<double>();
                        tempPerk.Add(modelTemp.perkAmount);

                        // Rebuilds the perk series up to the stored count: the first step
                        // subtracts 1 from the base amount, later steps add perkAddition, which is
                        // multiplied at each countMilestone. Example: perkAmount 1.1, perkAddition
                        // 0.05, count 2 gives 0.15 then 0.2, so the popup shows 0.2; with
                        // countMilestone 5, from j 5 the addition becomes 0.1.
                        for (int j = 1; j < PerkPersistence.SavedTrophy[i].count + 1; j++)
                        {
                            if (j % modelTemp.countMilestone == 0)
                            {
                                perkAddition = modelTemp.perkAddition * ((j / modelTemp.countMilestone) + 1);
                            }

                            double newPerk = 0;
                            if (j == 1)
                            {
                                newPerk = tempPerk.Last() - 1 + perkAddition;
                            }
                            else
                            {
                                newPerk = tempPerk.Last() + perkAddition;
                            }

                            tempPerk.Add(newPerk);
                        }

                        // Only the last term of the series goes to the popup, with the final
                        // argument true; a trophy not yet saved gets its base perkAmount and
                        // false.
                        trophyModel = new TrophyModel(modelTemp.perkType, tempPerk.Last(), modelTemp.G2U_ID, modelTemp.teamID, true);

                        FSM.PushState(FSM.statePopUpTrophy, TransitionType.PopUp, trophyModel);
                        return;
                    }
                }
            }

            trophyModel = new TrophyModel(modelTemp.perkType, modelTemp.perkAmount, modelTemp.G2U_ID, modelTemp.teamID, false);

            FSM.PushState(FSM.statePopUpTrophy, TransitionType.PopUp, trophyModel);
        }

        public void Buy()
        {
            double finalCost;
            // A reroll costs gems at the first trophy's rerollCost; an exchange costs golden
            // tickets at the current price. If UseCost returns false nothing is drawn or saved.
            if (reroll)
            {
                finalCost = Database.Trophies[0].rerollCost;

                GameAnalytics.NewDesignEvent("BUTTON:TROPHY:TROPHY_REROLL");

                if (!playerPersistence.UseCost(CostType.GEM, finalCost, ItemTypes.TROPHY, ItemID.RANDOMTROPHY))
                {
                    return;
                }
            }
            else
            {
                finalCost = GetCostAmount;

                GameAnalytics.NewDesignEvent("BUTTON:TROPHY:TROPHY_EXCHANGE");
                if (!playerPersistence.UseCost(CostType.GOLDEN_TICKET, finalCost, ItemTypes.TROPHY, ItemID.RANDOMTROPHY))
                {
                    return;
                }

            }

            modelTemp = RandomTrophy();

            // The draw and the price paid are persisted before the animation so TrophyTempLoad can
            // complete the save if temp/trophy is still present later.
            Persistence.SaveToString<string>(modelTemp.G2U_ID, "temp/trophy");
            Persistence.SaveToString<double>(Database.World.trophyStarReward, "temp/star");
            Persistence.SaveToString<double>(costAmount, "temp/trophycost");

            AnimateTrophy();
        }

        public void SaveTrophy(bool load = false)
        {
            bool alreadyHad = false;

            // Counts toward the trophy achievement on every save, including a resave from
            // TrophyTempLoad.
            AchievementPresenter.Instance.AddPoint(AchievementTypes.TROPHY, 1);

            if (load)
            {
                // On a resave the price paid at draw time is restored, so the increase below
                // starts from that price and not from the field.
                costAmount = Persistence.LoadFromString<double>("temp/trophycost");
                Persistence.Delete("temp/trophycost");
            }

            // The price grows by the first trophy's ticketMultiplier and is rounded, e.g. 10 with
            // multiplier 1.5 becomes 15; the result goes to the table presenter, this field and
            // the persisted cost key.
            trophyTablePresenter.costAmount = costAmount = Math.Round((float)(costAmount * Database.Trophies[0].ticketMultiplier));
            Persistence.SaveToString<double>(costAmount, trophyCostKey);

            var trophycount = 0;

            if (PerkPersistence.SavedTrophy.Count > 0)
            {
                for (var i = 0; i < PerkPersistence.SavedTrophy.Count; i++)
                {
                    if (PerkPersistence.SavedTrophy[i].G2U_ID == modelTemp.G2U_ID)
                    {
                        // Owned trophy: the count is raised and perkAmount is rebuilt as the sum
                        // of the series, base term included. Example: perkAmount 1.1, perkAddition
                        // 0.05, new count 3 gives terms 1.1, 0.15 and 0.2, so perkAmount becomes
                        // 1.45.
                        PerkPersistence.SavedTrophy[i].count += 1;
                        double perkAddition = modelTemp.perkAddition;
                        var tempPerk = new List<double>();
                        tempPerk.Add(modelTemp.perkAmount);

                        PerkPersistence.SavedTrophy[i].perkAmount = 0;

                        for (int j = 1; j < PerkPersistence.SavedTrophy[i].count; j++)
                        {
                            if (j % modelTemp.countMilestone == 0)
                            {
                                perkAddition = modelTemp.perkAddition * ((j / modelTemp.countMilestone) + 1);
                            }

                            double newPerk = 0;
                            if (j == 1)
                            {
                                newPerk = tempPerk.Last() - 1 + perkAddition;
                            }
                            else
                            {
                                newPerk = tempPerk.Last() + perkAddition;
                            }

                            tempPerk.Add(newPerk);
                        }

                        for (int k = 0; k < tempPerk.Count; k++)
                        {
                            PerkPersistence.SavedTrophy[i].perkAmount += tempPerk[k];
                        }

                        // The per-trophy count is persisted under trophy/ plus the ID, and the
                        // cloud exchange event is raised only for a repeat trophy.
                        Persistence.SaveToString<int>(PerkPersistence.SavedTrophy[i].count, "trophy/" + modelTemp.G2U_ID);
                        GlobalGameEvent.OnSendCloudExchangeTrophy();

                        currentModel = new TrophyModel(modelTemp.perkType, PerkPersistence.SavedTrophy[i].perkAmount, modelTemp.G2U_ID, modelTemp.teamID, false);
                        currentModel.count = PerkPersistence.SavedTrophy[i].count;

                        TrophyTablePresenter.Instance.DisplayTrophy(currentModel);
                        alreadyHad = true;
                        break;
                    }
                }
            }

            if (!alreadyHad)
            {
                // A first copy is stored with its base perkAmount and a persisted count of 1; the
                // new-trophy display is skipped on a resave.
                currentModel = new TrophyModel(modelTemp.perkType, modelTemp.perkAmount, modelTemp.G2U_ID, modelTemp.teamID, false);
                PerkPersistence.SavedTrophy.Add(currentModel);

                if (!load)
                {
                    TrophyTablePresenter.Instance.DisplayNewTrophy(currentModel);
                }
                Persistence.SaveToString<int>(1, "trophy/" + modelTemp.G2U_ID);
            }

            var index = Array.FindIndex(Database.Trophies.ToArray(), w => w.G2U_ID == modelTemp.G2U_ID);

            // The total is recounted from all saved trophies rather than incremented.
            for (int i = 0; i < PerkPersistence.SavedTrophy.Count; i++)
            {
                trophycount += PerkPersistence.SavedTrophy[i].count;
            }
            Persistence.SaveToString<int>(trophycount, trophycountkey);
            GameAnalytics.NewProgressionEvent(GAProgressionStatus.Complete, "TROPHY", LocalizationManager.GetTermTranslation("Trophies Name/" + modelTemp.G2U_ID));
            // A resave does not unlock the trophy slot or reinitialise perks.
            if (!load)
            {
                TrophyPresenter.Instance.UnlockNewTrophy(index);
                PerkPersistence.Instance.Initialize(null);
            }

            // Deleting temp/trophy last marks the draw as saved.
            Persistence.Delete("temp/trophy");
        }

        public TrophyModel RandomTrophy()
        {
            var trophies = Database.Trophies;
            TrophyModel trophy;

            var temp = new List<int>();

            // Collects indices of trophies with stock left. A trophy with no stock key is seeded
            // with its randomizerCount and counted as available in the same pass, before that
            // value is checked.
            for (int i = 0; i < trophies.Count; i++)
            {
                var stockKey = randomStockTrophyKey + trophies[i].G2U_ID;

                if (Persistence.Exists(stockKey))
                {
                    var randomStock = Persistence.LoadFromString<int>(stockKey);

                    if (randomStock <= 0)
                    {
                        continue;
                    }
                }
                else
                {
                    Persistence.SaveToString<int>(trophies[i].randomizerCount, stockKey);
                }

                temp.Add(i);
            }

            var index = 0;

            // When every stock is used up, all stocks are refilled and any trophy may be drawn
            // with equal chance.
            if (temp.Count > 0)
            {
                index = temp[UnityEngine.Random.Range(0, temp.Count)];
            }
            else
            {
                ResetRandomCount();
                index = UnityEngine.Random.Range(0, trophies.Count);
            }

            trophy = trophies[index];
            // The drawn trophy's stock drops by one, so a trophy with randomizerCount 3 is drawn
            // at most three times before a refill.
            var distQuantity = Persistence.LoadFromString<int>(randomStockTrophyKey + trophy.G2U_ID) - 1;
            Persistence.SaveToString<int>(distQuantity, randomStockTrophyKey + trophy.G2U_ID);

            return trophy;
        }

        void ResetRandomCount()
        {
            for (int i = 0; i < Database.Trophies.Count; i++)
            {
                Persistence.SaveToString<int>(Database.Trophies[i].randomizerCount, randomStockTrophyKey + Database.Trophies[i].G2U_ID);
            }
        }
    }
}
