/*
 * Serializable record of a codename and its double affinity array.
 */
using System;

namespace Belvovia
{
    [System.Serializable]
    public class TalentAffinityModel
    {
        public string G2U_ID;
        public string codename;
        public double[] affinity;
    }
}
