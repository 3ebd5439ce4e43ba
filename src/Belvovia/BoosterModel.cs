using System;
using Newtonsoft.Json;

namespace Belvovia
{
    [System.Serializable]
    public class BoosterModel
    {
        public string G2U_ID;
        public RarityType rarity;
        [JsonProperty("Boosters")]
        public string[] _boosters;
        PerkType[] _bst;
        [JsonIgnore]
        public PerkType[] Boosters
        {
            get
            {
                if (_bst == null || _bst.Length == 0)
                {
                    _bst = new PerkType[_boosters.Length];
                    for (int i = 0; i < _bst.Length; i++)
                    {
                        _bst[i] = (PerkType)Enum.Parse(typeof(PerkType), _boosters[i]);
                    }
                }

                return _bst;
            }
            set
            {
                _bst = value;
                _boosters = new string[_bst.Length];
                for (int i = 0; i < _bst.Length; i++)
                {
                    _boosters[i] = _bst[i].ToString();
                }
            }
        }
        public double[] boostersAmount;
        public string[] boosterTarget;
        public string talent;
        public string boosterTeam;
        public int count = 1;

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
