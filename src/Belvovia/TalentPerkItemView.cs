/*
 * Fills one row of a talent's milestone list. The row index order is compared with the number of
 * perks the talent has earned: earlier rows show the earned perk's icon and effect, the row equal
 * to that count is the next milestone and shows its level cap, and later rows stay locked with
 * only the cap. The next-milestone row also moves the list's parent. Names and effects come from
 * localization terms keyed by the milestone's perk type.
 */
using System;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Belvovia
{
	public class TalentPerkItemView : MonoBehaviour
	{
		public GameObject background_locked;
		public GameObject background_next;
		public GameObject lockedText;
		public Text level_locked;

		public Image iconImg_unlocked;
		public Text nameTxt;
		public Text infoTxt;
		


		public void Initialize(Talent talent,int order, float originalpos)
		{
			// order indexes Database.TalentMilestone directly, so it has to stay below that
			// table's count.
			var milestone = Database.TalentMilestone[order];
			if (order < talent.perkModelList.Count)
			{
				background_locked.SetActive(false);
				level_locked.transform.parent.gameObject.SetActive(false);
				iconImg_unlocked.gameObject.SetActive(true);
				nameTxt.gameObject.SetActive(true);
				infoTxt.gameObject.SetActive(true);
				lockedText.gameObject.SetActive(false);
				background_next.SetActive(false);
				iconImg_unlocked.sprite = Utility.GetIcon("Icon/Seasons/" + milestone.perkTypes);
			}
			else if (order == talent.perkModelList.Count)
			{
				// Moves the parent up by one row height for each row past the first. For example,
				// order 4 with 100-unit rows gives originalpos + 300; orders below 3 reset the
				// parent to originalpos.
				if (order >= 3)
				{
					transform.parent.localPosition = new Vector3(transform.parent.localPosition.x, originalpos + (order - 1) * this.gameObject.GetComponent<RectTransform>().rect.height, transform.parent.localPosition.z);
				}
				else
				{
					transform.parent.localPosition = new Vector3(transform.parent.localPosition.x, originalpos, transform.parent.localPosition.z);

				}
				background_locked.SetActive(false);
				background_next.SetActive(true);
				level_locked.transform.parent.gameObject.SetActive(true);
				level_locked.text = Database.TalentMilestone[order].levelCap.ToString();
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
				level_locked.text = Database.TalentMilestone[order].levelCap.ToString();
				nameTxt.gameObject.SetActive(false);
				infoTxt.gameObject.SetActive(false);
			}

			nameTxt.text = I2.Loc.LocalizationManager.GetTermTranslation("Abilities TV Show Name/" + milestone.perkTypes);
			// The percentage is (perkAmounts - 1) × 100, so an amount of 1.5 gives +50% and 0.9
			// gives -10%. Zero or negative values get no plus sign.
			var perkAmountValue = (milestone.perkAmounts - 1) / 1;

			var value = perkAmountValue * 100;
			string increment;
			if (value > 0)
			{
				increment = "+" + value.ToString("G15") + "%";
			}
			else
			{
				increment = value.ToString("G15") + "%";
			}

			// Only talent-yield and evo perks set infoTxt here; rows of any other type keep their
			// existing text.
			if (milestone.perkTypes == PerkType.TALENT_YIELD)
			{
				// Fills the localized template with the increment and the talent's own class name
				// in purple capitals.
				infoTxt.text = string.Format(I2.Loc.LocalizationManager.GetTermTranslation("Abilities Single/" + milestone.perkTypes), increment, "<color=" + "purple" + ">" + I2.Loc.LocalizationManager.GetTermTranslation("Talent Class/" + talent.model.G2U_ID).ToUpper() + "</color>");
			}
			else if (milestone.perkTypes == PerkType.EVO)
			{
				infoTxt.text = I2.Loc.LocalizationManager.GetTermTranslation("UI/MENU_ACADEMYPROFILE_EVOMILESTONE");
			}

		}
		
	}
}
