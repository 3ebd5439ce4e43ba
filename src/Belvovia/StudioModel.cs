/*
 * Serializable record of a coin price and a gem price per G2U_ID.
 */
using System;

namespace Belvovia
{
    [System.Serializable]
    public class StudioModel
    {
        public string G2U_ID;
        public double coinPrice;
        public double gemPrice;
    }
}
