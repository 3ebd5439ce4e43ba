/*
 * Serializable record pairing a G2U_ID with an array of AbbrType strings.
 */
using System;

namespace Belvovia
{
    [System.Serializable]
    public class AbbreviationCurrencyModel
    {
        public string G2U_ID;
        public string[] AbbrType;
    }
}
