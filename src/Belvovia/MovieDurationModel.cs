/*
 * Serializable record of per-level duration, maximum duration and a duration multiplier.
 */
using System;

namespace Belvovia
{
    [System.Serializable]
    public class MovieDurationModel
    {
        public string G2U_ID;
        public int level;
        public float duration;
        public float maxDuration;
        public float durationMultiplier;
    }
}
