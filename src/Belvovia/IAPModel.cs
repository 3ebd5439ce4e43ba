/*
 * Serializable purchase record: iapID, dollar price, reward type, base and bonus amounts, and
 * claim type, keyed by G2U_ID.
 */
using System;
using Newtonsoft.Json;

namespace Belvovia
{
    [System.Serializable]
    public class IAPModel
    {
        public string G2U_ID;
        public string itemName;
        public string iapID;
        public double priceDollar;
        public RewardTypes rewardType;
        public int rewardBase;
        public double rewardBonus;
        public RewardTypes claimType;
    }
}
