/*
 * Serializable record giving a float WaitingTime for each Tier.
 */
using System;

namespace Belvovia
{
    [System.Serializable]
    public class TalentWaitingModel
    {
        public string G2U_ID;
        public int Tier;
        public float WaitingTime;
    }
}
