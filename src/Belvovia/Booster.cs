/*
 * Opens a three-item booster lootbox. Buy copies every database booster and draws three distinct
 * entries using a rarity roll and a discovery roll over the opened talents. It merges each draw
 * into PerkPersistence.savedBooster, persists the counts and the running TotalBooster, and then
 * shows the opening animation. InitAwake must run first, because it loads the star and gem prices
 * that ResearchTablePresenter checks and restores TotalBooster. Each draw is reported to the table
 * through ResearchTablePresenter.DisplayBooster or DisplayNewBooster. finishReward later pushes
 * the research popup with this instance as its data, carrying the per-draw results held in
 * sameModel, boosterArray and previousAmount.
 */
using DG.Tweening;
using GameAnalyticsSDK;
using Belvovia.PopUp;
using MovementEffects;
using Parse;
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;

namespace Belvovia
{
    public class Booster : MonoBehaviour, InitializerAwake
    {
        /// <summary>
        /// One flag per draw of the last Buy: true when that draw matched a booster already in
        /// savedBooster and was merged into it.
        /// </summary>
        public bool[] sameModel = new bool[3];
        public GameObject Notif;
        private ResearchItemView view;
        public float minSwipeLength = 5;
        /// <summary>
        /// The three models from the last Buy, in draw order; a repeated draw holds the saved model
        /// rather than the fresh copy.
        /// </summary>
        public BoosterModel[] boosterArray = new BoosterModel[3];
        public int starCost;
        public double gemCost;
        private BoosterModel boosterGet;
        private string boosterKey = "research/";
        private string secondboosterKey = "research/secondBoost";
        public bool canSwipe;
        /// <summary>
        /// Rows are the three draws, columns the boost amounts a repeated booster had before
        /// merging; rows of new boosters stay zero, and the column count comes from the first
        /// database entry.
        /// </summary>
        public double[,] previousAmount;
        private string TotalBoosterKey = "player/TotalBooster";
        public Color[] RarityColor;
        public LootboxOpeningView animView;
        private List<BoosterModel> randomBoosterID;
        private List<BoosterModel> randomBoosterRarity;
        public AudioClip boxIdle;
        [HideInInspector]
        public int TotalBooster;

        private static Booster instance;
        public static Booster Instance
        {
            get
            {
                if (!instance)
                {
                    instance = FindObjectOfType<Booster>();
                }
                return instance;
            }
        }

        /// <summary>
        /// The star-point stream re-checks affordability against the current starCost on each
        /// balance change and stops when this GameObject is disabled; TotalBooster stays zero when
        /// nothing was saved under its key.
        /// </summary>
        public void InitAwake(Action callback)
        {
            starCost = Database.Lootbox.starCost;
            gemCost = Database.Lootbox.gemCost;
            PlayerPersistence.Instance.starPoint.TakeUntilDisable(this.gameObject).Select(star => star >= starCost).Subscribe(isEnough =>
            {
                ResearchNotifPresenter.Instance.checkNotif(isEnough);
            });
            if (Persistence.Exists(TotalBoosterKey))
            {
                TotalBooster = Persistence.LoadFromString<int>(TotalBoosterKey);
            }

            if (callback != null) callback();
        }
        /// <summary>
        /// tutorial limits only the first draw to boosters of opened talents and to tiers that have
        /// such a booster; store forces the rarities to epic, epic, legendary whatever the rolls.
        /// </summary>
        public void Buy(bool tutorial = false, bool store = false)
        {
            RarityType rarity = RarityType.COMMON;
            randomBoosterID = new List<BoosterModel>();
            randomBoosterRarity = new List<BoosterModel>();
            // Each purchase starts from fresh result arrays, so results of the previous Buy are
            // replaced.
            previousAmount = new double[3, Database.Booster[0].boostersAmount.Length];
            boosterArray = new BoosterModel[3];
            sameModel = new bool[3];
            bool legendary = false, epic = false, rare = false;
            for (int i = 0; i < Database.Booster.Count; i++)
            {
                randomBoosterID.Add(new BoosterModel(Database.Booster[i].G2U_ID, Database.Booster[i].rarity, Database.Booster[i].Boosters, Database.Booster[i].boosterTarget,
                    Database.Booster[i].talent, Database.Booster[i].boosterTeam));
                // The amounts array is copied per entry, so adding amounts to a drawn model leaves
                // the database's amount arrays unchanged.
                randomBoosterID.Last().boostersAmount = new double[Database.Booster[i].boostersAmount.Length];
                for (int f = 0; f < Database.Booster[i].boostersAmount.Length; f++)
                    randomBoosterID.Last().boostersAmount[f] = Database.Booster[i].boostersAmount[f];


                // Once all three tiers are allowed, remaining entries are still copied but no
                // longer checked.
                if (epic && rare && legendary)
                    continue;
                // In tutorial mode a tier becomes allowed only if some booster of that rarity
                // belongs to a talent in OpenedTalentId.
                if (tutorial)
                    if (Array.Exists(TalentPersistence.Instance.OpenedTalentId.ToArray(), w => w == Database.Booster[i].talent))
                    {
                        if (Database.Booster[i].rarity == RarityType.EPIC && !epic)
                            epic = true;
                        else if (Database.Booster[i].rarity == RarityType.RARE && !rare)
                            rare = true;
                        else if (Database.Booster[i].rarity == RarityType.LEGENDARY && !legendary)
                            legendary = true;
                    }
            }

            for (int i = 0; i < 3; i++)
            {
                // Outside the tutorial every tier is allowed; since tutorial is cleared at the end
                // of each iteration, draws two and three of a tutorial purchase also get every
                // tier.
                if (!tutorial)
                {
                    legendary = epic = rare = true;
                }

                // The roll is 0 to 99 and thresholds are checked from legendary down, so they act
                // cumulatively: with legendary 5, epic 20, rare 50, a roll of 3 gives legendary,
                // 15 epic, 40 rare, 70 common; a disallowed tier falls through to the next.
                int RandRarity = UnityEngine.Random.Range(0, 100);

                //legendary
                if (RandRarity <= Database.Lootbox.legendaryRarity && legendary)
                    rarity = RarityType.LEGENDARY;
                //epic
                else if (RandRarity <= Database.Lootbox.epicRarity && epic)
                    rarity = RarityType.EPIC;
                //rare
                else if (RandRarity <= Database.Lootbox.rareRarity && rare)
                    rarity = RarityType.RARE;
                //common
                else
                    rarity = RarityType.COMMON;

                // The second draw is forced to epic only while the flag is absent from
                // Persistence; saving it at once limits this to a single purchase.
                if (!Persistence.Exists(secondboosterKey) && i == 1)
                {
                    rarity = RarityType.EPIC;
                    Persistence.SaveToString(true, secondboosterKey);
                }
                // A store purchase overrides both the roll and the forced epic.
                if (store)
                {
                    if (i == 0 || i == 1)
                    {
                        rarity = RarityType.EPIC;
                    }
                    else
                    {
                        rarity = RarityType.LEGENDARY;
                    }
                }
                GameAnalytics.NewProgressionEvent(GAProgressionStatus.Complete, "BOOSTER", rarity.ToString());

                //discovery
                bool IsUnlockedBooster = true;
                // A discovery result at or below 100 minus discoveryRarity clears
                // IsUnlockedBooster, steering the pick to boosters of unopened talents; with
                // discoveryRarity 30, rolls 0 to 70 do so and 71 to 99 keep opened talents.
                int Randomizer;
                Randomizer = UnityEngine.Random.Range(0, 100);
                if (Randomizer <= (100 - Database.Lootbox.discoveryRarity))
                {
                    IsUnlockedBooster = false;
                }

                // The tutorial draw ignores the discovery roll and keeps only boosters of opened
                // talents.
                for (int j = 0; j < randomBoosterID.Count; j++)
                {
                    if (randomBoosterID[j].rarity == rarity)
                    {
                        if (tutorial)
                        {
                            if (Array.Exists(TalentPersistence.Instance.OpenedTalentId.ToArray(), w => w == randomBoosterID[j].talent))
                            {
                                randomBoosterRarity.Add(randomBoosterID[j]);
                            }
                        }
                        else
                        {
                            if (IsUnlockedBooster)
                            {
                                if (Array.Exists(TalentPersistence.Instance.OpenedTalentId.ToArray(), w => w == randomBoosterID[j].talent))
                                {
                                    randomBoosterRarity.Add(randomBoosterID[j]);
                                }
                            }
                            else
                            {
                                if (!Array.Exists(TalentPersistence.Instance.OpenedTalentId.ToArray(), w => w == randomBoosterID[j].talent))
                                {
                                    randomBoosterRarity.Add(randomBoosterID[j]);
                                }
                            }
                        }
                    }
                }

                // When the pool is empty it widens step by step: unopened talents of the rarity,
                // then any booster of the rarity, then every remaining booster.
                if (randomBoosterRarity.Count == 0)
                    for (int j = 0; j < randomBoosterID.Count; j++)
                    {
                        if (randomBoosterID[j].rarity == rarity)
                        {
                            if (!Array.Exists(TalentPersistence.Instance.OpenedTalentId.ToArray(), w => w == randomBoosterID[j].talent))
                                randomBoosterRarity.Add(randomBoosterID[j]);
                        }
                    }

                if (randomBoosterRarity.Count == 0)
                    randomBoosterRarity.AddRange(randomBoosterID.Where(w => w.rarity == rarity));
                if (randomBoosterRarity.Count == 0)
                    randomBoosterRarity.AddRange(randomBoosterID);

                // RandRarity is reused as the candidate index; the int overload of Range excludes
                // its upper bound, so the index stays below Count.
                if (randomBoosterRarity.Count == 1)
                {
                    RandRarity = 0;
                }
                else
                {
                    RandRarity = UnityEngine.Random.Range(0, randomBoosterRarity.Count);
                }
                boosterGet = randomBoosterRarity[RandRarity];
                // Removing the pick from the pool keeps later draws of this purchase from
                // returning the same G2U_ID.
                int ID_Index = Array.FindIndex(randomBoosterID.ToArray(), w => w.G2U_ID == boosterGet.G2U_ID);
                randomBoosterID.RemoveAt(ID_Index);
                randomBoosterRarity.Clear();
                GlobalGameEvent.OnGetBooster(rarity.ToString(), boosterGet.G2U_ID);

                sameModel[i] = false;
                // A repeat raises the saved count and adds the drawn amounts minus one to the
                // saved ones, e.g. saved 1.5 with drawn 1.2 becomes 1.7; the old values go to
                // previousAmount first.
                if (PerkPersistence.Instance.savedBooster.Count > 0 && PerkPersistence.Instance.savedBooster.Exists(w => w.G2U_ID == boosterGet.G2U_ID))
                {
                    boosterArray[i] = PerkPersistence.Instance.savedBooster.Find(w => w.G2U_ID == boosterGet.G2U_ID);
                    boosterArray[i].count++;

                    for (int j = 0; j < boosterArray[i].boostersAmount.Length; j++)
                    {
                        previousAmount[i, j] = boosterArray[i].boostersAmount[j];
                    }

                    for (int j = 0; j < boosterArray[i].boostersAmount.Length; j++)
                    {
                        boosterArray[i].boostersAmount[j] = boosterArray[i].boostersAmount[j] + boosterGet.boostersAmount[j] - 1;
                    }
                    
                    sameModel[i] = true;
                    ResearchTablePresenter.Instance.DisplayBooster(boosterArray[i]);
                    Debug.LogFormat("<color=orange>Get Updated Booster: {0}</color>", boosterArray[i].G2U_ID);
                    TotalBooster++;
                }
                // A new booster keeps the drawn copy itself with count 1, appends it to
                // savedBooster and adds an item view.
                if (!sameModel[i])
                {
                    boosterArray[i] = boosterGet;
                    boosterArray[i].count = 1;

                    ResearchTablePresenter.Instance.DisplayNewBooster(boosterArray[i]);
                    PerkPersistence.Instance.savedBooster.Add(boosterArray[i]);
                    Debug.LogFormat("<color=orange>Get New Booster: {0}</color>", boosterArray[i].G2U_ID);
                    TotalBooster++;
                }

                // The count is saved under the research prefix plus the booster ID after every
                // draw, new or repeated.
                Persistence.SaveToString(boosterArray[i].count, boosterKey + boosterArray[i].G2U_ID);
                tutorial = false;
            }
            Debug.LogFormat("<color=orange>Total Booster After Buy: {0}</color>", TotalBooster);
            // TotalBooster is persisted once after all three draws, and PerkPersistence is
            // re-initialized before the opening animation starts.
            Persistence.SaveToString(TotalBooster, TotalBoosterKey);
            GlobalGameEvent.OnSendCloudUnlockBooster();
            PerkPersistence.Instance.Initialize(null);
            AnimateLootbox();
        }

        /// <summary>
        /// Resets the opening view to its idle, swipe-ready look, starts the looping idle sound and
        /// sets canSwipe.
        /// </summary>
        public void AnimateLootbox()
        {
            animView.swipeUpEffect.SetActive(true);
            animView.SwipeBtn.animStart = false;
            animView.SwipeUpText.gameObject.SetActive(true);
            animView.lootBoxOpening.Play("idle");
            SoundEffect.Instance.PlayLoopSound(boxIdle);
            animView.gameObject.SetActive(true);
            canSwipe = true;
            Debug.Log("<color=orange>animate lootbox</color>");
        }
        /// <summary>
        /// Stops coroutines tagged boosterAnim, restores the idle look for the next opening, hides
        /// the view and pushes the research popup with this Booster as data.
        /// </summary>
        public void finishReward()
        {
            Timing.KillCoroutines("boosterAnim");
            animView.swipeUpEffect.SetActive(true);
            animView.SwipeUpText.gameObject.SetActive(true);
            animView.lootBoxOpening.Play("idle");
            animView.finishAnimBtn.gameObject.SetActive(false);
            animView.gameObject.SetActive(false);
            FSM.Instance.PushState(FSM.Instance.statePopUpResearch, TransitionType.PopUp, this);
        }
    }
}
