/*
 * Serializable milestone record keyed by G2U_ID with a levelCap and perk data. Perk kinds come
 * from JSON as enum names in _perkTypes and are read as PerkType through perkTypes. The getter
 * parses them once and caches the result, and the setter writes both arrays.
 */
using System;
using Newtonsoft.Json;

namespace Belvovia
{
    [System.Serializable]
    public class TVShowMilestoneModel
    {
        public string G2U_ID;
        public int levelCap;
        [JsonProperty("perkTypes")]
        public string[] _perkTypes;
        PerkType[] _pt;
        [JsonIgnore]
        public PerkType[] perkTypes
        {
            get
            {
                // Parses only when the cache is null or empty. Enum.Parse throws on any name that
                // is not an exact PerkType member, and a null _perkTypes throws when Length is
                // read.
                if (_pt == null || _pt.Length == 0)
                {
                    _pt = new PerkType[_perkTypes.Length];
                    for (int i = 0; i < _pt.Length; i++)
                    {
                        _pt[i] = (PerkType)Enum.Parse(typeof(PerkType), _perkTypes[i]);
                    }
                }

                return _pt;
            }
            set
            {
                _pt = value;
                _perkTypes = new string[_pt.Length];
                for (int i = 0; i < _pt.Length; i++)
                {
                    _perkTypes[i] = _pt[i].ToString();
                }
            }
        }
        public double[] perkAmounts;
        public string[] targetID;
    }
}
