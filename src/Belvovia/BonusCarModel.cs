/*
 * Serializable record of bonus settings keyed by G2U_ID. It holds only plain float and double
 * values, with no calculation, so any logic that uses them lives in other code.
 */
using System;

namespace Belvovia
{
    [System.Serializable]
    public class BonusCarModel
    {
        public string G2U_ID;
        public float bonusCarMin;
        public float bonusCarMax;
        public float freeBonusChance;
        public float videoBonusChange;
        public double freeGemBonus;
        public float freeCoinBonus;
        public float freeTapBonus;
        public float freeTapBonusSecond;
        public double videoCoinBonus;
        public double showProductionBonus;
        public float showProductionSecond;
        public float videoCutMovieBonus;
    }
}
