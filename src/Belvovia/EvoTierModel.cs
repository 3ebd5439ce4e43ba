/*
 * Serializable evolution tier record: tier, level cap, evolution price and an integer
 * tierMultiplier.
 */
using System;

namespace Belvovia
{
    [System.Serializable]
    public class EvoTierModel
    {
        public string G2U_ID;
        public int tier;
        public int levelCap;
        public double evoPrice;
        public int tierMultiplier;
    }
}
