/*
 * Serializable set of global tuning values with no id and no behaviour. The fields mix double,
 * float and int types, so each value must fit its declared type: int fields such as baseCoins hold
 * no fractions. achievementRewards is the only array.
 */
using System;

namespace Belvovia
{
    [Serializable]
    public class WorldParameters
    {
        public double primaryStatEvo;
        public double secondaryStatEvo;
        public double primaryStatEvoSingle;
        public int maxTrophy;
        public int maxTalent;
        public double evoCostMultiplier;
        public double tvShowSeasonMultiplier;
        public double directorLvExponent;
        public double worthCoinsMultiplier;
        public int offlineCoinsMaxSecond;
        public int baseCoins;
        public int rateUsMultiplier;
        public int gemsMaxCut;
        public int gemsDivider;
        public double tutorialBonus;
        public double tutorialEvolveBonus;
        public float MentorClaim;
        public float MentorExpiry;
        public double rebirthStarReward;
        public int[] achievementRewards;
        public double tutorialTvShowBonus;
        public int videoAdsCutTime;
        public double trophyStarReward;
        public int openStudioTutorial;
        public int compensationReward;
    }
}
