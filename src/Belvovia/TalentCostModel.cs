/*
 * Serializable record holding one talentCost per G2U_ID.
 */
using System;

namespace Belvovia
{
    [System.Serializable]
    public class TalentCostModel
    {
        public string G2U_ID;
        public double talentCost;
    }
}
