/*
 * Serializable bundle offer keyed by G2U_ID, with prices, a discount time and rewards. Rewards
 * arrive from JSON as enum names in _rewards and are exposed as BundleRewardType values through
 * the rewards property, which parses them lazily and writes both arrays when set.
 */
using System;
using Newtonsoft.Json;

namespace Belvovia
{
    [System.Serializable]
    public class BundleModel
    {
        public string G2U_ID;
        public string itemName;
        public double priceDollar;
        public double priceDiscount;
        public float timeDiscount;
        [JsonProperty("rewards")]
        public string[] _rewards;
        public BundleRewardType[] _rw;
        [JsonIgnore]
        public BundleRewardType[] rewards
        {
            get
            {
                // An empty _rewards gives an empty cache, so the parse is retried on each read. An
                // unknown or wrongly cased name makes Enum.Parse throw.
                if (_rw == null || _rw.Length == 0)
                {
                    _rw = new BundleRewardType[_rewards.Length];
                    for (int i = 0; i < _rw.Length; i++)
                    {
                        _rw[i] = (BundleRewardType)Enum.Parse(typeof(BundleRewardType), _rewards[i]);
                    }
                }

                return _rw;
            }
            set
            {
                _rw = value;
                _rewards = new string[_rw.Length];
                for (int i = 0; i < _rw.Length; i++)
                {
                    _rewards[i] = _rw[i].ToString();
                }
            }
        }
        public double[] rewardsAmount;
    }

}
