/*
 * Fills one perk row of a TV show's milestone list. Initialize picks one of three looks by
 * comparing the milestone index with how many perk entries the show already holds. It then always
 * writes the localized perk name and a description in which the perk amount appears as a signed
 * percentage. For single-target perks, the description also carries the target's name in purple
 * rich text.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

namespace Belvovia
{
	public class ShowPerkItemView : MonoBehaviour
	{
		public GameObject background_locked;
		public GameObject background_next;
		public GameObject lockedText;

		public Text level_locked;
		public Image iconImg_unlocked;
		public Text nameTxt;
		public Text infoTxt;

		/// <summary>
		/// order indexes Database.ShowMilestone, and showOrder picks the perk column inside that
		/// milestone. With show.perkModel.Count at 2, orders 0 and 1 show as unlocked with an icon.
		/// Order 2 shows as the next milestone with its levelCap, and 3 or more show as locked.
		/// </summary>
		public void Initialize(Show show, int order, int showOrder)
		{
			TVShowMilestoneModel perk = Database.ShowMilestone[order];
			if (order < show.perkModel.Count)
			{
				background_locked.SetActive(false);
				level_locked.transform.parent.gameObject.SetActive(false);
				iconImg_unlocked.gameObject.SetActive(true);
				nameTxt.gameObject.SetActive(true);
				infoTxt.gameObject.SetActive(true);
				lockedText.gameObject.SetActive(false);
				background_next.SetActive(false);
				iconImg_unlocked.sprite = Utility.GetIcon("Icon/Seasons/" + perk.perkTypes[showOrder]);
			}
			else if (order == show.perkModel.Count)
			{
				background_locked.SetActive(false);
				background_next.SetActive(true);
				level_locked.transform.parent.gameObject.SetActive(true);
				level_locked.text = Database.ShowMilestone[order].levelCap.ToString();
				lockedText.gameObject.SetActive(true);
				iconImg_unlocked.gameObject.SetActive(false);
				nameTxt.gameObject.SetActive(true);
				infoTxt.gameObject.SetActive(false);
			}
			else
			{
				background_locked.SetActive(true);
				background_next.SetActive(false);
				level_locked.transform.parent.gameObject.SetActive(true);
				iconImg_unlocked.gameObject.SetActive(false);
				lockedText.gameObject.SetActive(true);
                level_locked.text = Database.ShowMilestone[order].levelCap.ToString();
				nameTxt.gameObject.SetActive(false);
				infoTxt.gameObject.SetActive(false);
			}


			// The name text is written in every state, including the locked one where nameTxt is
			// hidden.
			nameTxt.text = LocalizationManager.GetTermTranslation("Abilities TV Show Name/" + perk.perkTypes[showOrder].ToString());
			
            // Amounts are multipliers around 1: 1.5 gives 50 and shows "+50%", while 0.75 gives
            // -25 and shows "-25%" with the sign coming from ToString. Exactly 1 shows "0%".
            double perkAmount = (perk.perkAmounts[showOrder] - 1) / 1 * 100d;


            string bonusValue = "";
            if (perkAmount > 0)
            {
                bonusValue = "+" + perkAmount.ToString("G15") + "%";
            }
            else
            {
                bonusValue = perkAmount.ToString("G15") + "%";
            }

            // Perks aimed at "all" or "none", and all-income perks, use the general "Abilities/"
            // term with only the percentage. The rest use the "Abilities Single/" term, whose
            // second placeholder receives the target's upper-cased name.
            if (perk.targetID[showOrder] == "all" || perk.perkTypes[showOrder] == PerkType.ALL_INCOME || perk.targetID[showOrder] == "none")
            {
                infoTxt.text = string.Format(LocalizationManager.GetTermTranslation("Abilities/" + perk.perkTypes[showOrder]), bonusValue);
            }
            else
            {
                if (perk.perkTypes[showOrder] == PerkType.TV_COST || perk.perkTypes[showOrder] == PerkType.TV_INCOME || perk.perkTypes[showOrder] == PerkType.TV_TIME)
                {
                    infoTxt.text = string.Format(LocalizationManager.GetTermTranslation("Abilities Single/" + perk.perkTypes[showOrder]),
                        bonusValue, "<color=purple>" + Array.Find(Database.TVShow.ToArray(), w => w.G2U_ID == perk.targetID[showOrder]).showName.ToUpper() + "</color>");
                }
                if (perk.perkTypes[showOrder] == PerkType.GENRE_MULT)
                {
                    infoTxt.text = string.Format(LocalizationManager.GetTermTranslation("Abilities Single/" + perk.perkTypes[showOrder]), bonusValue,
                         "<color=purple>" + Array.Find(Database.Genre.ToArray(), w => w.G2U_ID == perk.targetID[showOrder]).genreName.ToUpper() + "</color>");
                }
                if (perk.perkTypes[showOrder] == PerkType.TALENT_YIELD || perk.perkTypes[showOrder] == PerkType.TALENT_COST)
                {
                    
                    infoTxt.text = string.Format(LocalizationManager.GetTermTranslation("Abilities Single/" + perk.perkTypes[showOrder]),
                        bonusValue, "<color=purple>" + LocalizationManager.GetTermTranslation("Talent Class/" + perk.targetID[showOrder]).ToUpper() + "</color>");
                }
            }
		
		}
	}

}
