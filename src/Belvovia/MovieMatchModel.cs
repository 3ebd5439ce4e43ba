/*
 * Serializable record linking matchLevel and matchTier to a double matchBonus.
 */
using System;

namespace Belvovia
{
    [System.Serializable]
    public class MovieMatchModel
    {
        public string G2U_ID;
        public int matchLevel;
        public double matchBonus;
        public int matchTier;
    }
}
