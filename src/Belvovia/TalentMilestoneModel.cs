/*
 * Serializable milestone record: levelCap, a single PerkType with its amount, and WaitingTime.
 */
using System;

namespace Belvovia
{
    [System.Serializable]
    public class TalentMilestoneModel
    {
        public string G2U_ID;
        public int levelCap;
        public PerkType perkTypes;
        public double perkAmounts;
        public float WaitingTime;
    }
}
