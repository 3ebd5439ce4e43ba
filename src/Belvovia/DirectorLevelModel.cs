/*
 * Serializable director level record: level, experience, reward, unlock type, multiplier and
 * starReward values, keyed by G2U_ID.
 */
using System;

namespace Belvovia
{
    [System.Serializable]
    public class DirectorLevelModel
    {
        public string G2U_ID;
        public int level;
        public string unlocks;
        public double exp;
        public RewardTypes RewardType;
        public double amount;
        public UnlockTypes UnlockType;
        public double expMultiplier;
        public double starReward;
    }
}
