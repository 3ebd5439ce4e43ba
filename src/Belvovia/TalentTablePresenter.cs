/*
 * Owns the list of talents shown in the academy table and keeps it in step with saved data.
 * InitAwake counts evolution tiers, gathers name terms for random names, and calls Initialize.
 * Initialize rebuilds one talent per saved index, appends an empty slot while under the cap, and
 * refreshes prices, income and the highest level reached. Hiring fills the trailing empty slot and
 * adds a new one, and CheckSlot shows the lock panel when the list reaches the cap. On additive
 * transitions, the FSM enter and exit calls open and close the view and every talent.
 */
using Bedivere.FSM;
using DG.Tweening;
using GameAnalyticsSDK;
using Belvovia;
using I2.Loc;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;

namespace Belvovia
{
    public class TalentTablePresenter : MonoBehaviour , IBFSMState, InitializerStart, InitializerAwake
    {
        public List<Talent> talents;
        public SelectStudioView studioView;
        public TalentTableView view;
        public List<string> randomizeFrontName = new List<string>();
        public List<string> randomizeBackName = new List<string>();
        public AudioClip ButtonClick;

        private CloudSavePersistence cloudSave;
        private string maxTalentKey = "player/maxTalent";

        /// <summary>
        /// maxTier is the number of talent milestones of type EVO, counted in InitAwake.
        /// </summary>
        [HideInInspector]
        public int maxTier;
        public EvolveTutorialPresenter evoTutor;
        /// <summary>
        /// Set by checkOpenMenu; it is false only while the fingerofTime flag is on and some talent
        /// is evolving.
        /// </summary>
        public bool canOpenMenu = true;
        /// <summary>
        /// The highest talent level seen. The subscription in Initialize saves each change under
        /// talent/highlevel.
        /// </summary>
        public IntReactiveProperty talentHighestLevel = new IntReactiveProperty(0);

        private static TalentTablePresenter instance;
        public static TalentTablePresenter Instance
        {
            get
            {
                if (!instance)
                {
                    instance = FindObjectOfType<TalentTablePresenter>();
                }
                return instance;
            }
        }
        TalentPersistence talentPersistence
        {
            get
            {
                return TalentPersistence.Instance;
            }
        }

        public static List<Talent> Talents
        {
            get
            {
                return Instance.talents;
            }
        }
        public List<EvoTierModel> evoTierModels
        {
            get
            {
                return Database.EvoTier;
            }
        }
        public List<TalentsModel> talentModels
        {
            get
            {
                return Database.Talents;
            }
        }
        public void InitAwake(System.Action callback)
        {
            // The talent cap is set to 5 on every awake, before Initialize compares the list
            // against it.
            PlayerPersistence.Instance.maxTalent = 5;
            cloudSave = CloudSavePersistence.Instance;

            string[] terms = LocalizationManager.GetTermsList().ToArray();
            maxTier = 0;
            for (int i = 0; i < Database.TalentMilestone.Count; i++)
            {
                if (Database.TalentMilestone[i].perkTypes == PerkType.EVO)
                {
                    maxTier++;
                }
            }
            for (int i = 0; i < terms.Length; i++)
            {
                // The length checks keep Substring from throwing on short terms. Terms that begin
                // with the two name prefixes fill the random name pools.
                if (terms[i].Length >= 10 && terms[i].Substring(0, 10) == "First Name")
                {
                    randomizeFrontName.Add(terms[i]);
                }
                if (terms[i].Length >= 9 && terms[i].Substring(0, 9) == "Last Name")
                {
                    randomizeBackName.Add(terms[i]);
                }
            }

            // Initialize calls Clear on this list, so the list must be created first.
            talents = new List<Talent>();
            view.Initialize();
            Initialize(callback);
        }
        public void InitStart(System.Action callback)
        {
            checkOpenMenu();
            if (callback != null)
            {
                callback.Invoke();
            }
        }

        /// <summary>
        /// With the fingerofTime flag on, any talent in EVOLVING status blocks the menu; otherwise
        /// the menu is allowed.
        /// </summary>
        public void checkOpenMenu()
        {
            if(StoreTablePresenter.Instance.fingerofTime)
            {
                for(int i=0; i< talents.Count;i++)
                {
                    if(talents[i].status.Value == TalentStatus.EVOLVING)
                    {
                        canOpenMenu = false;
                        return;
                    }
                }
            }
            canOpenMenu = true;
        }

        public void OnEnter(IBFSMState previous, object customData, TransitionCause cause, TransitionType type)
        {
            if (type == TransitionType.Additive)
            {
                view.Open();
                for (int i = 0; i < talents.Count; i++)
                {
                    talents[i].Open();
                }
            }
            // Runs on every enter, not only additive ones, so the lock panel matches the current
            // talent count.
            CheckSlot ();
        }

        public void OnExit(TransitionCause cause, TransitionType type)
        {
            if (type == TransitionType.Additive)
            {
                // A push hides the table under the next menu and a pop reopens the view; talents
                // close in both cases.
                if (cause == TransitionCause.Push)
                {
                    view.Close();
                }
                else if (cause == TransitionCause.Pop)
                {
                    view.Open();
                }
                for (int i = 0; i < talents.Count; i++)
                {
                    talents[i].Close();
                }
            }
        }

        public void Initialize(System.Action callback = null)
        {
            // Saved talents are read at consecutive indices from 0, and the first missing G2U_ID
            // key ends the scan.
            talents.Clear();

            // Refresh talents from db
            int id = 0;
            string key = "talent/" + id + "/G2U_ID";
            while (Persistence.Exists(key))
            {
                // Instantiate new ItemView
                TalentItemView itemView = Utility.InstantiateItemView<TalentItemView>("Talent");

                // Instantiate new Talent
                Talent talent = Utility.InstantiateTalent(null, itemView, transform, TalentStatus.EMPTY);
                talents.Add(talent);

                // Add view and talent into list
                view.AddView(itemView, talent);

                // FreeHire talent
                talent.FreeHire(talents.Count -1);
                itemView.Open();

                // Get next talent
                id++;
                key = "talent/" + id + "/G2U_ID";
            }
            // With no saved talents, one empty talent is created and FreeHire runs without an
            // index. Otherwise an empty slot is appended while under the cap. Example: with a cap
            // of 5, three saved talents give 4 entries, and five saved talents give 5 entries with
            // no slot.
            if (talents.Count <= 0)
            {
                // Instantiate new ItemView
                TalentItemView itemView = Utility.InstantiateItemView<TalentItemView>("Talent");

                // Instantiate new Talent
                Talent talent = Utility.InstantiateTalent(null, itemView, transform, TalentStatus.EMPTY);
                talents.Add(talent);

                // Add view and talent into list
                view.AddView(itemView, talent);
                talents.Last().FreeHire();
            }
            else
            {
                AddEmptySlot();
            }
            // The saved highest level is loaded first and then raised to the top current talent
            // level; this code only raises it.
            loadHighestLevel();
            for (int i = 0; i < talents.Count; i++)
            {
                if (talents[i].level.Value > talentHighestLevel.Value)
                    talentHighestLevel.Value = talents[i].level.Value;
            }
            // UniRx reactive properties push their current value on subscribe, so the level is
            // saved at once and again on each change until the object is disabled.
            talentHighestLevel.TakeUntilDisable(gameObject).Subscribe(highestLevel =>
            {
                saveHighestLevel();

            });

            TalentNotificationPresenter.Instance.CheckNotif();

            // Indexes are reassigned after the empty slot is added, and then each talent
            // recomputes its upgrade price and income.
            for (int i=0; i< talents.Count; i++)
            {
                talents[i].talentCount = i;
                talents[i].CalculateUpgradePrice();
                talents[i].CalculateIncome();
            }

            studioView.WriteFeature();

            if (callback != null)
            {
                callback.Invoke();
            }

            
        }

        // Clear all talents
        public void Clear()
        {
            // Only the G2U_ID keys are removed, at consecutive indices. With none left, Initialize
            // rebuilds a single empty talent.
            talents.Clear();

            int id = 0;
            string key = "talent/" + id + "/G2U_ID";
            while (Persistence.Exists(key))
            {
                Persistence.Delete(key);
                // Get next talent
                id++;
                key = "talent/" + id + "/G2U_ID";
            }

            // Refresh view
            Initialize();
        }

        public double GetWorthCoin(float second)
        {
            double totalValue = 0;
            double income = 0;
            for (int i = 0; i < talents.Count; ++i)
            {
                income += talents[i].income.Value;
            }
            // Base coins times the seconds, plus the summed talent income times the worth
            // multiplier. Example: base 2, 10 s, incomes 3 and 5, and multiplier 4 give 20 + 32 =
            // 52.
            totalValue = Database.World.baseCoins * second + income * Database.World.worthCoinsMultiplier;
            return totalValue;
        }

        public void HireNewTalent()
        {
            // Turns the last entry, the empty slot, into a hired talent using the first talent
            // model, then appends a fresh slot.
            talents.Last().Initialize(TalentStatus.HIRED, talentModels[0]);
            AddEmptySlot();
        }

        public void AddEmptySlot()
        {
            // No slot is added at the cap, but CheckSlot still runs so that the lock panel
            // appears.
            if (talents.Count < PlayerPersistence.Instance.maxTalent)
            {
                // Instantiate new ItemView
                TalentItemView itemView = Utility.InstantiateItemView<TalentItemView>("Talent");

                // Instantiate new Talent
                Talent talent = Utility.InstantiateTalent(null, itemView, transform, TalentStatus.EMPTY);
                talents.Add(talent);
                // Whenever a slot is added, each talent's talentCount is reset to its list index
                // and its upgrade price is recomputed.
                for(int i=0; i<talents.Count; i++)
                {
                    talents[i].talentCount = i;
                    talents[i].CalculateUpgradePrice();
                }

                // Add view and talent into list
                view.AddView(itemView, talent);
                talent.id = talents.Count - 1;
                talent.Open();

                itemView.Open();
            }
            CheckSlot();
        }

        public void CheckSlot()
        {
            // Acts only when the list is exactly at the cap. It shows, as the requirement, the
            // first director level with an Academy Slot unlock that is above the player's total
            // director level. If no such level is higher, the panel is left as it was.
            if (talents.Count == PlayerPersistence.Instance.maxTalent)
            {
                for (int i = 0; i < Database.DirectorLevel.Count; i++)
                {
                    if (Database.DirectorLevel[i].unlocks.Contains("Academy Slot") && Database.DirectorLevel[i].level > PlayerPersistence.Instance.TotalDirector.Value)
                    {
                        view.LockSlot(Database.DirectorLevel[i].level.ToString());
                        break;
                    }
                }
            }
            else
            {
                view.UnlockSlot();
            }
        }

        public void PerkLimiter()
        {
        }

        void saveHighestLevel()
        {
            // Stored as a string under talent/highlevel and read back by loadHighestLevel.
            Persistence.SaveToString(talentHighestLevel.Value, "talent/highlevel");
        }

        void loadHighestLevel()
        {
            if (Persistence.Exists("talent/highlevel"))
                talentHighestLevel.Value = Persistence.LoadObject("talent/highlevel").ObjectConversion<int>();
        }


    }
}
