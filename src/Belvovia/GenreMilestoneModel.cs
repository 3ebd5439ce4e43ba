/*
 * Serializable record holding a G2U_ID and a single levelCap.
 */
using System;

namespace Belvovia
{
    [System.Serializable]
    public class GenreMilestoneModel {
        public string G2U_ID;
        public int levelCap;
    }
}
