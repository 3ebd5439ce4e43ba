/*
 * Serializable record naming a trophy team and its PerkType.
 */
using System;

namespace Belvovia
{
    [System.Serializable]
    public class TrophiesTeamModel
    {
        public string G2U_ID;
        public PerkType perkType;
        public string name;
    }
}
