/*
 * Serializable lootbox record: item count, four rarity weights, star and gem costs, and
 * discoveryRarity.
 */
using System;

namespace Belvovia
{
    [System.Serializable]
    public class LootboxModel
    {
        public string G2U_ID;
        public int itemAmount;
        public double commonRarity;
        public double rareRarity;
        public double epicRarity;
        public double legendaryRarity;
        public int starCost;
        public int discoveryRarity;
        public double gemCost;
    }
}
