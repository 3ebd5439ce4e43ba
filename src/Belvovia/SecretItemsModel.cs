/*
 * Serializable secret item record: genres, three talent slots, and a perk type, amount and target
 * id.
 */
using System;

namespace Belvovia
{
    [System.Serializable]
    public class SecretItemsModel
    {
        public string G2U_ID;
        public string secretItems;
        public string[] genre;
        public string talents1;
        public string talents2;
        public string talents3;
        public PerkType perkType;
        public double perkAmount;
        public string perkTargetID;
    }
}
