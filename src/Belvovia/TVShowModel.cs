/*
 * Serializable TV show record: names, time divider, base price, yield and collect time, and price
 * and yield multipliers.
 */
using System;

namespace Belvovia
{
    [System.Serializable]
    public class TVShowModel
    {
        public string G2U_ID;
        public string codeName;
        public string showName;
        public double timeDivider;
        public double baseUpgradePrice;
        public double baseYieldPerSec;
        public double baseCollectTime;
        public double priceMultiplier;
        public double YieldMultiplier;
    }
}
