/*
 * Serializable record giving a float gemPrice for each Tier.
 */
using System;

namespace Belvovia
{
    [System.Serializable]
    public class TalentRollbackModel
    {
        public string G2U_ID;
        public int Tier;
        public float gemPrice;
    }
}
