/*
 * Draws one cast entry in one of two layouts, selectable or used. SelectCastView.AddView assigns
 * cast and talent before any Open. OpenAvailable fills in the talent's icon, name, class, level
 * and income and resets the check marks. OpenUsed explains why the talent cannot be cast: in
 * production at a numbered studio, or evolving or training. ChangeCheck animates the checklist
 * fill with DOTween and swaps the chosen and unchosen markers. RefreshOrder writes the pick
 * number.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace Belvovia
{
    public class CastItemView : MonoBehaviour
    {
        public Cast cast;
        public Talent talent;

        [Header("----------------Available----------------")]
        public GameObject available;
        [Header("----------------Available----------------")]
        public GameObject castChosen;

        public Image      iconImg_available;
        public Image      checklist;
        public Text       nameTxt_available;
        public Text       clasTxt_available;
        public Text       levelTxt_available;
        public Text       physicalTxt_available;
        public Text       charismaTxt_available;
        public Text       actingTxt_available;
        public Text       incomeTxt_available;
        public Text       orderTxt_available;
        public GameObject checklist_available;
        public GameObject unchecklist_available;
        public GameObject handMakeMovie;
        public Button     chooseBtn_available;

        [Header("-------------------Used------------------")]
        public GameObject used;
        public Image      iconImg_used;
        public Image      iconCover_used;
        public Sprite     OnProduction;
        public Sprite     OnEvolving;
        public Text       nameTxt_used;
        public Text       levelTxt_used;
        public Text       clasTxt_Used;
        public Text       usedTxt_used;
        public Text       usedTxt_info;

        /// <summary>
        /// Running fill animation. It is kept so that a new toggle can kill it before starting
        /// another one or before resetting the fill.
        /// </summary>
        Tween             tween;

        /// <summary>
        /// Needs talent to be assigned, since every text and the icon are read from it.
        /// </summary>
        public void OpenAvailable()
        {
            gameObject.SetActive(true);
            available.SetActive(true);
            used.SetActive(false);

            iconImg_available.sprite      = talent.icon.Value;

            nameTxt_available.text        = talent.name.Value;
            clasTxt_available.text        = talent.clas.Value;
            levelTxt_available.text       = talent.level.Value.ToString();

            // Incomes below 1 are written with one decimal, for example 0.7 gives "0.7". Larger
            // values are formatted by Utility.ToAbbreviation.
            if (talent.income.Value < 1)
            {
                incomeTxt_available.text = talent.income.Value.ToString("F1");
            }
            else
            {
                incomeTxt_available.text = Utility.ToAbbreviation(talent.income.Value, false);
            }


            // Resets the visuals to unchecked on every open, whatever state the entry was in
            // before.
            checklist.fillAmount              = 0;
            checklist_available.SetActive(false);
            castChosen.SetActive(false);
            unchecklist_available.SetActive(true);
        }
        public void OpenUsed()
        {
            gameObject.SetActive(true);
            available.SetActive(false);
            used.SetActive(true);

            iconImg_used.sprite      = talent.icon.Value;

            nameTxt_used.text        = talent.name.Value;
            clasTxt_Used.text        = talent.clas.Value;
            levelTxt_used.text       = talent.level.Value.ToString();

            // A hired talent reaches this layout only while it is attached to a studio, so studio
            // is non-null here. studioNumber 0 is shown as "1".
            if (talent.status.Value == TalentStatus.HIRED)
            {
                usedTxt_info.text	 = I2.Loc.LocalizationManager.GetTermTranslation("UI/MENU_STUDIO_CAST_UNLOCKED_USEDCASTINFO");
                usedTxt_used.text    = (talent.studio.Value.studioNumber + 1).ToString();
                iconCover_used.sprite = OnProduction;
            }
            else
            {
                // For a talent that is not hired, the milestone at index perkModelList.Count
                // decides between the evolve message and the train message.
                if (Database.TalentMilestone[talent.perkModelList.Count].perkTypes == PerkType.EVO)
                {
                    usedTxt_info.text    = I2.Loc.LocalizationManager.GetTermTranslation("UI/MENU_STUDIO_CAST_UNLOCKED_EVOLVECASTINFO");
                }
                else
                {
                    usedTxt_info.text    = I2.Loc.LocalizationManager.GetTermTranslation("UI/MENU_STUDIO_CAST_UNLOCKED_TRAINCASTINFO");
                }

                usedTxt_used.text     = string.Empty;
                iconCover_used.sprite = OnEvolving;
            }
        }
        /// <summary>
        /// Hides only the tutorial hand; the entry's own object stays active.
        /// </summary>
        public void Close()
        {
            handMakeMovie.SetActive(false);
        }

        /// <summary>
        /// Used only through the isChecked subscription in Cast.Open.
        /// </summary>
        public void ChangeCheck(bool isChecked)
        {
            if (isChecked)
            {
                checklist_available.SetActive(isChecked);

                if (tween != null)
                {
                    tween.Kill();
                }
                // The fill goes from its current value to 1 over 0.4 seconds. The order number
                // appears only when the tween completes.
                tween = checklist.DOFillAmount(1, 0.4f)
                    .OnComplete(() =>
                    {
                        orderTxt_available.gameObject.SetActive(true);
                    });
            }
            else
            {
                // Killing the tween stops its OnComplete from firing, and the fill then drops
                // straight to 0.
                if (tween != null)
                {
                    tween.Kill();
                }
                checklist.fillAmount = 0;
                checklist_available.SetActive(isChecked);
            }

            castChosen.SetActive(isChecked);
            unchecklist_available.SetActive(!isChecked);
        }

        /// <summary>
        /// Takes the 1-based position computed by Cast.RefreshOrder.
        /// </summary>
        public void RefreshOrder(int order)
        {
            orderTxt_available.text = order.ToString();
        }
    }
}
