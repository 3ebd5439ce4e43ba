/*
 * Serializable booster definition keyed by G2U_ID. Its booster kinds are stored in JSON as enum
 * names in _boosters and read as PerkType values through Boosters. The getter parses and caches
 * the names on first read, and the setter rewrites both the typed cache and the string array, so
 * the two stay in step.
 */
using System;
using Newtonsoft.Json;

namespace Belvovia
{
    [System.Serializable]
    public class BoosterModel
    {
        public string G2U_ID;
        public RarityType rarity;
        /// <summary>
        /// Json.NET reads and writes the "Boosters" key into this string array, so the names
        /// round-trip as text while the typed property is skipped.
        /// </summary>
        [JsonProperty("Boosters")]
        public string[] _boosters;
        PerkType[] _boosterTypes;
        [JsonIgnore]
        public PerkType[] Boosters
        {
            get
            {
                // Parses only when the cache is null or empty, so edits to _boosters after a
                // non-empty read are not seen. Enum.Parse is case-sensitive and throws on any name
                // that is not a PerkType member.
                if (_boosterTypes == null || _boosterTypes.Length == 0)
                {
                    _boosterTypes = new PerkType[_boosters.Length];
                    for (int i = 0; i < _boosterTypes.Length; i++)
                    {
                        _boosterTypes[i] = (PerkType)Enum.Parse(typeof(PerkType), _boosters[i]);
                    }
                }

                return _boosterTypes;
            }
            set
            {
                _boosterTypes = value;
                _boosters = new string[_boosterTypes.Length];
                for (int i = 0; i < _boosterTypes.Length; i++)
                {
                    _boosters[i] = _boosterTypes[i].ToString();
                }
            }
        }
        public double[] boostersAmount;
        public string[] boosterTarget;
        public string talent;
        public string boosterTeam;
        /// <summary>
        /// Defaults to 1 for both the constructor path and the parameterless path.
        /// </summary>
        public int count = 1;

        /// <summary>
        /// Assigns Boosters through the property, so _boosters also receives the matching string
        /// names. boostersAmount is left unset and count stays 1.
        /// </summary>
        public BoosterModel(string G2U_ID, RarityType rarity, PerkType[] Boosters, string[] boosterTarget, string talent, string boosterTeam)
        {
            this.rarity = rarity;
            this.Boosters = Boosters;
            this.G2U_ID = G2U_ID;
            this.boosterTarget = boosterTarget;
            this.talent = talent;
            this.boosterTeam = boosterTeam;
        }

        public BoosterModel()
        {
        }
    }
}
