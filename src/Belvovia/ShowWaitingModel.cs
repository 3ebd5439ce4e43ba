/*
 * Serializable record pairing a Season number with a float WaitingTime.
 */
using System;

namespace Belvovia
{
    [System.Serializable]
    public class ShowWaitingModel
    {
        public string G2U_ID;
        public int Season;
        public float WaitingTime;
    }
}
