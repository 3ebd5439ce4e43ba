/*
 * Serializable record of four prestige tuning numbers, with no G2U_ID and no behaviour.
 */
using System;

namespace Belvovia
{
    [System.Serializable]
    public class PrestigeModel
    {
        public double ticketPerLevel;
        public int bonusLevelMilestone;
        public double milestoneMultiplier;
        public double coinPerProminence;
    }
}
