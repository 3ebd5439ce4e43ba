/*
 * Serializable secret movie record: genres, talents, starReward and an integer affinityBonus.
 */
using System;

namespace Belvovia
{
    [System.Serializable]
    public class SecretMovieModel
    {
        public string G2U_ID;
        public string secretMovie;
        public string[] genre;
        public string[] talents;
        public double starReward;
        public int affinityBonus;
    }
}
