/*
 * Serializable store item: storeType, gem price, name, float itemNumber and chance.
 */
using System;

namespace Belvovia
{
    [System.Serializable]
    public class StoreModel
    {
        public string G2U_ID;
        public StoreTypes storeType;
        public double gemPrice;
        public string itemName;
        public float itemNumber;
        public float chance;
    }
}
