/*
 * Serializable talent definition: names, team, affinity array, RarityType difficulty, tier, three
 * integer requirements, evolution and devolution ids, perk data and starReward.
 */
using System;

namespace Belvovia
{
    [System.Serializable]
    public class TalentsModel
    {
        public string G2U_ID;
        public string codeName;
        public string talentName;
        public string talentTeam;
        public double[] affinity;
        public RarityType difficulty;
        public int tier;
        public int reqPHY;
        public int reqCHA;
        public int reqACT;
        public string[] evolutions;
        public string[] devolutions;
        public PerkType perkType;
        public double perkAmount;
        public string[] perkTargetID;
        public double starReward;

    }
}
