using System;
using System.Collections.Generic;

namespace Belvovia
{
    [Serializable]
    public class UserProgressionData
    {
        public string buildVer;
        public double totalCoin;
        public double totalCoinSpend;
        public double totalGem;
        public double totalGemSpend;
        public double totalStarPoint;
        public double totalStarPointSpend;
        public double totalGoldenTicket;
        public double totalGoldenTicketSpend;
        public int highestPlayerLevel;
        public float averageTalentLevel;
        public int movieCreateCount;
        public int prestigeOrder;
        public Dictionary<string, int> tvshowLevel;

        public UserProgressionData()
        {
            buildVer = string.Empty;
            totalCoin = 0;
            totalCoinSpend = 0;
            totalGem = 0;
            totalGemSpend = 0;
            totalStarPoint = 0;
            totalStarPointSpend = 0;
            totalGoldenTicket = 0;
            totalGoldenTicketSpend = 0;
            highestPlayerLevel = 0;
            averageTalentLevel = 0;
            movieCreateCount = 0;
            prestigeOrder = 0;
            tvshowLevel = new Dictionary<string, int>();
        }

        public void SetBuildVer(string ver)
        {
            buildVer = ver;
            movieCreateCount = 0;
        }

        public void OnAddPrestigeOrder()
        {
            prestigeOrder++;
        }

        public void OnCreateMovie()
        {
            movieCreateCount++;
        }

        public void SetCoin(double coin, bool spend)
        {
            if (spend)
                totalCoinSpend += coin;
            else
                totalCoin += coin;
        }

        public void SetGem(double gem, bool spend)
        {
            if (spend)
                totalGemSpend += gem;
            else
                totalGem += gem;
        }

        public void SetStarPoint(double star, bool spend)
        {
            if (spend)
                totalStarPointSpend += star;
            else
                totalStarPoint += star;
        }

        public void SetGoldenTicket(double ticket, bool spend)
        {
            if (spend)
                totalGoldenTicketSpend += ticket;
            else
                totalGoldenTicket += ticket;
        }

        public void SetHighestLevel(int level)
        {
            if (highestPlayerLevel < level)
            {
                highestPlayerLevel = level;
            }
        }

        //รวมทุก talent
        public void SetAverageTalentLevel(int[] levels)
        {
            var n = levels.Length;
            float averageLevel = 0;
            for (int i = 0; i < n; i++)
            {
                averageLevel += levels[i];
            }

            averageTalentLevel = averageLevel / n;
        }

        public void SetUiTrack(UITrack track)
        {
        }

        public void SetTVShowLevel(string name, int level)
        {
            if (tvshowLevel.ContainsKey(name))
                tvshowLevel[name] = level;
            else
                tvshowLevel.Add(name, level);
        }
    }
}
