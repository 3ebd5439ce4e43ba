/*
 * Serializable achievement record: an id, a name, numeric requirements, related ids and an
 * AchievementTypes value.
 */
using System;

namespace Belvovia
{
    [System.Serializable]
    public class AchievementModel
    {
        public string G2U_ID;
        public string achievement;
        public double[] requirements;
        public string[] idAchievement;
        public AchievementTypes achType;
    }
}
