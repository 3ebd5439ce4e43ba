/*
 * Serializable trophy record with perk, team, cost, milestone and reroll values. Its only
 * constructor takes the perk, amount, id and team, so the remaining numbers start at their
 * defaults.
 */
using System;

namespace Belvovia
{
    [System.Serializable]
    public class TrophyModel
    {
        public string G2U_ID;
        public PerkType perkType;
        public string teamID;

        public string itemName;
        public string itemDescription;
        public double perkAmount;
        public double ticketCost;
        public int countMilestone;
        public double perkAddition;

        public double ticketMultiplier;
        public bool sameTrophy = false;
        public double rerollCost;
        public int randomizerCount;
        public int count = 1;

        /// <summary>
        /// Sets only perkType, perkAmount, G2U_ID, teamID and sameTrophy. Costs and multipliers
        /// stay 0 and count stays 1 until assigned.
        /// </summary>
        public TrophyModel(PerkType type, double amount, string id, string teamName, bool sameTrophy = false)
        {
            perkType = type;
            perkAmount = amount;
            G2U_ID = id;
            teamID = teamName;
            this.sameTrophy = sameTrophy;
        }
    }
}
