/*
 * Fills the research profile panel for one booster: its localized name, rarity text and colour,
 * icon, level, and one line per booster effect. Each effect value is a multiplier shown as a
 * signed percentage. A line uses a general template, or a single-target template with the target's
 * name when the effect targets one show, genre or talent class.
 */
using Belvovia;
using I2.Loc;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using System;

namespace Belvovia
{
    /// <summary>
    /// View pada Research Profile menu.
    /// </summary>
    public class ResearchProfileView : SubMenuView
    {
        public Text TitleText;
        public Text levelTitle;
        public Text boosterTitle;
        public Text profileTitleText;
        public Text boosterName;
        public Text rarityTxt;
        public Text levelTitleText;
        public Text levelTxt;
        public Text levelinIconTxt;
        public Text boosterTitleText;
        public Text generalBoostTxt;
        public Text selfBoostTxt;
        public Text perkboostTxt;
        public Image iconSprite;
        public Image[] RarityColor;
        public Text[] boostersText;
        public Button previousBtn;



        public override void Initialize()
        {
            base.Initialize();
            // The static headings are localized once, at initialization.
            TitleText.text = LocalizationManager.GetTermTranslation("UI/MENU_RESEARCHPROFILE_TITLE");
            levelTitle.text = LocalizationManager.GetTermTranslation("UI/MENU_RESEARCHPROFILE_LEVEL"); 
            boosterTitle.text = LocalizationManager.GetTermTranslation("UI/MENU_RESEARCHPROFILE_BOOSTER");
        }

        public override void Open()
        {
            base.Open();
        }

        public override void Close()
        {
            base.Close();
        }

        /// <summary>
        /// Change Data Booster Intro Profile
        /// </summary>
        public void ChangeShow(BoosterModel booster)
        {
            boosterName.text = LocalizationManager.GetTermTranslation("LootboxItemTitle/" + booster.boosterTeam);
            rarityTxt.text = booster.rarity.ToString();
            // The rarity enum value indexes the shared colour table, and the same colour is then
            // copied to every RarityColor image.
            rarityTxt.color =Booster.Instance.RarityColor[(int)booster.rarity];
            iconSprite.sprite = Utility.GetIcon("Item Display/" + booster.boosterTeam);
            // The level appears both in the detail text and on the icon.
            levelinIconTxt.text = levelTxt.text = booster.count.ToString();

            for (int i = 0; i < RarityColor.Length; i++)
            {
                RarityColor[i].color = rarityTxt.color;
            }

            // The loop runs over boostersText, so the booster's boostersAmount, boosterTarget and
            // Boosters need at least as many entries as there are text fields.
            for (int i = 0; i < boostersText.Length; i++)
            {
                // Converts a multiplier to a percent change: 1.25 gives 25 and "+25%", 0.9 gives
                // -10 and "-10%", and 1.0 gives "0%" with no sign.
                double temp = (booster.boostersAmount[i] - 1d) / 1d * 100d;
                string temp2;
                if (temp > 0)
                {
                    temp2 = "+" + temp.ToString("F0") + "%";
                }
                else
                {
                    temp2 = temp.ToString("F0") + "%";
                }
                boostersText[i].text = string.Empty;
                string team = string.Empty;
                //General Boost
                if (booster.boosterTarget[i] == string.Empty || booster.Boosters[i] == PerkType.ALL_INCOME || booster.boosterTarget[i] == "all")
                {
                    // An empty target, a target of "all", or the ALL_INCOME perk counts as
                    // general; the term's {0} receives the percentage.
                    boostersText[i].text = string.Format(LocalizationManager.GetTermTranslation("Abilities/" + booster.Boosters[i]), temp2);
                }

                //Self Boost
                else
                {
                    // team stays empty for perk types not listed here, so the template gets an
                    // empty purple tag.
                    if(booster.Boosters[i] ==PerkType.TV_COST || booster.Boosters[i]==PerkType.TV_BACKUP || booster.Boosters[i]==PerkType.TV_TIME)
                    {
                        // Show and genre names are looked up by G2U_ID in the database, while
                        // talent classes come from localization terms.
                        team = Array.Find(Database.TVShow.ToArray(), w => w.G2U_ID == booster.boosterTarget[i]).showName.ToUpper();
                    }
                    else if (booster.Boosters[i] == PerkType.GENRE_MULT)
                    {
                        team = Array.Find(Database.Genre.ToArray(), w => w.G2U_ID == booster.boosterTarget[i]).genreName.ToUpper();
                    }
                    else if (booster.Boosters[i] == PerkType.TALENT_YIELD || booster.Boosters[i] == PerkType.TALENT_COST || booster.Boosters[i] == PerkType.PERKS_MULTIPLIER)
                    {
                        team = LocalizationManager.GetTermTranslation("Talent Class/" + booster.boosterTarget[i]).ToUpper();
                    }

                    // {0} is the percentage and {1} is the target name inside a purple rich-text
                    // tag. The text was emptied above, so += yields just this line.
                    boostersText[i].text += string.Format(LocalizationManager.GetTermTranslation("Abilities Single/" + booster.Boosters[i]), temp2, "<color=purple>" + team + "</color>");
                }
            }
        }
    }
}
