/*
 * Applies rewards and perk changes to the game's economy through a lazily found singleton. Saving
 * or removing a perk edits PerkPersistence.SavedPerk. It then recalculates only the values that
 * perk type affects: the tap effect, TV shows, talents or golden-ticket income. The private
 * recalculators share one rule for target IDs: an empty or "all" entry refreshes every item,
 * otherwise items are matched by their model's G2U_ID.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

namespace Belvovia {
    public class Prize : MonoBehaviour {
        #region Global

        private static Prize instance;
        public static Prize Instance {
            get {
                if (!instance) {
                    instance = FindObjectOfType<Prize>();
                }
                return instance;
            }
        }
        #endregion

        protected SelectStudioPresenter selectStudioPresenter {
            get {
                return SelectStudioPresenter.Instance;
            }
        }

        protected PlayerPersistence playerPersistence {
            get {
                return PlayerPersistence.Instance;
            }
        }

        /// <summary>
        /// Calls Skip on each studio whose status is PROGRESS; studios in any other status are left
        /// alone.
        /// </summary>
        public void FinishAllMovie() {
            for (int i = 0; i < selectStudioPresenter.studios.Count; i++) {
                Studio s = selectStudioPresenter.studios[i];
                if (s.status.Value == StudioStatus.PROGRESS) {
                    s.Skip();
                }
            }
        }

        public void ShowVideoAds() {

        }

        /// <summary>
        /// The list is changed before CheckPerk so the recalculation already counts the new perk.
        /// </summary>
        public void SavePerk(PerkModel perkModel) {
            PerkPersistence.SavedPerk.Add(perkModel);
            CheckPerk(perkModel);
        }

        /// <summary>
        /// Removal comes first so recalculation runs without the perk; CheckPerk is called whether
        /// or not the perk was in the list.
        /// </summary>
        public void RemovePerk(PerkModel perkModel) {
            PerkPersistence.SavedPerk.Remove(perkModel);
            CheckPerk(perkModel);
        }

        /// <summary>
        /// Perk types with no case here change nothing.
        /// </summary>
        public void CheckPerk(PerkModel perkModel) {
            switch (perkModel.type) {
                case PerkType.TAP_EFF:
                playerPersistence.CalculateTapEffect();
                break;

                case PerkType.TV_COST:
                RecalculateTVCost(perkModel.targetID);
                break;

                case PerkType.TV_YIELD:
                RecalculateTVYield(perkModel.targetID);
                break;

                case PerkType.TV_TIME:
                RecalculateTVTime(perkModel.targetID);
                break;

                case PerkType.TALENT_COST:
                RecalculateTalentCost(perkModel.targetID);
                break;

                case PerkType.TALENT_YIELD:
                RecalculateTalentYield(perkModel.targetID);
                break;

                case PerkType.ALL_INCOME:
                // For shows, ALL_INCOME refreshes every one through a single empty entry and
                // ignores targetID, while talents still use targetID.
                RecalculateTVYield(new string[] { string.Empty });
                RecalculateTalentYield(perkModel.targetID);
                break;
                
                case PerkType.GOLDEN_TICKET:
                TrophyTablePresenter.Instance.CalculateIncomeGoldenTicket();
                break;
            }
        }

        /// <summary>
        /// Walks the IDs in order; the first empty or "all" entry recalculates every show and ends
        /// the loop. Example: {"a", "all", "b"} updates show "a", then all shows, and never looks
        /// at "b". IDs with no matching show are skipped.
        /// </summary>
        void RecalculateTVCost(string[] id) {
            for (int i = 0; i < id.Length; i++) {
                if (id[i] == string.Empty || id[i] == "all") {
                    for (int x = 0; x < TVShowTablePresenter.Shows.Count; x++) {
                        TVShowTablePresenter.Shows[x].CalculateUpgradePrice();
                    }
                    break;
                }
                else {
                    Show target = Array.Find(TVShowTablePresenter.Shows.ToArray(), w => w.model.G2U_ID == id[i]);
                    if (target != null) {
                        target.CalculateUpgradePrice();
                    }
                }
            }
        }

        /// <summary>
        /// Same ID rule as RecalculateTVCost, here refreshing each matched show's yield.
        /// </summary>
        void RecalculateTVYield(string[] id) {
            for (int i = 0; i < id.Length; i++) {
                if (id[i] == string.Empty || id[i] == "all") {
                    for (int x = 0; x < TVShowTablePresenter.Shows.Count; x++) {
                        TVShowTablePresenter.Shows[x].CalculateYield();
                    }
                    break;
                }
                else {
                    Show target = Array.Find(TVShowTablePresenter.Instance.shows.ToArray(), w => w.model.G2U_ID == id[i]);
                    if (target != null) {
                        target.CalculateYield();
                    }
                }
            }
        }

        /// <summary>
        /// Same ID rule, refreshing each matched show's collect time.
        /// </summary>
        void RecalculateTVTime(string[] id)
        {
            for (int i = 0; i < id.Length; i++)
            {
                if (id[i] == string.Empty || id[i] == "all")
                {
                    for (int x = 0; x < TVShowTablePresenter.Shows.Count; x++)
                    {
                        TVShowTablePresenter.Shows[x].CalculateCollectTime();
                    }
                    break;
                }
                else
                {
                    Show target = Array.Find(TVShowTablePresenter.Instance.shows.ToArray(), w => w.model.G2U_ID == id[i]);
                    if (target != null)
                    {
                        target.CalculateCollectTime();
                    }
                }
            }
        }

        /// <summary>
        /// Same ID rule applied to talents, refreshing their upgrade prices.
        /// </summary>
        void RecalculateTalentCost(string[] id) {
            for (int i = 0; i < id.Length; i++) {
                if (id[i] == string.Empty || id[i] == "all") {
                    for (int x = 0; x < TalentTablePresenter.Talents.Count; x++) {
                        TalentTablePresenter.Talents[x].CalculateUpgradePrice();
                    }
                    break;
                }
                else {
                    Talent target = Array.Find(TalentTablePresenter.Instance.talents.ToArray(), w => w.model.G2U_ID == id[i]);
                    if (target != null) {
                        target.CalculateUpgradePrice();
                    }
                }
            }
        }

        /// <summary>
        /// Same ID rule for talents, recalculating their income; ALL_INCOME also routes through
        /// here.
        /// </summary>
        void RecalculateTalentYield(string[] id) {
            for (int i = 0; i < id.Length; i++) {
                if (id[i] == string.Empty || id[i] == "all") {
                    for (int x = 0; x < TalentTablePresenter.Talents.Count; x++) {
                        TalentTablePresenter.Talents[x].CalculateIncome();
                    }
                    break;
                }
                else {
                    Talent target = Array.Find(TalentTablePresenter.Instance.talents.ToArray(), w => w.model.G2U_ID == id[i]);
                    if (target != null) {
                        target.CalculateIncome();
                    }
                }
            }
        }
    }
}
