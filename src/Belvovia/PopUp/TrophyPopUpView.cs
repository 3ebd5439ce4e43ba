/*
 * Displays an earned trophy with its icon, name, announcer comment, perk bonus, reroll cost and
 * star reward, then reveals popupContent one element at a time. Open fills the texts, punches the
 * panel in and starts the PopUp coroutine under the "popup" tag; skip kills that coroutine to show
 * everything at once. While the tutorial presenter's BuyTrophyDone is set, the skip button stays
 * hidden and the reveal stops before the last element, handing PopUpLast to the tutorial to show
 * that element later.
 */
using I2.Loc;
using DG.Tweening;
using MovementEffects;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace Belvovia.PopUp
{
    public class TrophyPopUpView : MonoBehaviour
    {
        public GameObject[] popupContent;
        [HideInInspector]
        public ProminenceTutorialPresenter tutorialPres;

        public float PopUpDuration;
        public Image TrophyIcon;
        public Text InfoTxt;
        public Text AwardTxt;
        public Text AnnouncerComment;
        public Text rerollCost;
        public Text announcerName;
        public Text claimText;
        public Text starRewardText;
        public Text starRewardAmount;

        public Button skipBtn, Reroll;
        public Button Confirm;
        public Text titleText;
        public Text rerollBtnTitle;

        public AudioClip ImportantClaim;

        private TrophyModel model;

        public void Initialize()
        {
            BacktoNormal(false);
            titleText.text = LocalizationManager.GetTermTranslation("UI/POPUP_TROPHY_TITLE");
            rerollBtnTitle.text = LocalizationManager.GetTermTranslation("UI/POPUP_TROPHY_REROLLBUTTON_INFO");
            // Starting scale for the punch tween in Open.
            gameObject.transform.localScale = new Vector3(.5f, .5f, .5f);
            gameObject.SetActive(false);
        }

        public void Open(TrophyModel trophy, ProminenceTutorialPresenter tutorialPres)
        {
            model = trophy;
            this.tutorialPres = tutorialPres;
            TrophyIcon.sprite = Utility.GetIcon("Trophy Display/" + trophy.teamID);

            AwardTxt.text = LocalizationManager.GetTermTranslation("Trophies Name/" + trophy.G2U_ID);
            AnnouncerComment.text = LocalizationManager.GetTermTranslation("Trophies Commentary/" + trophy.G2U_ID);
            announcerName.text = LocalizationManager.GetTermTranslation("Extra/ANNOUNCER");
            claimText.text =LocalizationManager.GetTermTranslation("Extra/CLAIM");
            RenderStarPoint();
            // A repeated trophy treats perkAmount as the increase itself, so 0.05 gives +5%; a new
            // trophy treats it as a multiplier, so 1.05 gives +5%.
            double modelPercentageAmount = trophy.perkAmount * 100;
            if (!trophy.sameTrophy)
            {
                modelPercentageAmount = (trophy.perkAmount - 1) * 100;
            }

            // The plus sign is added whatever the value's sign, and G15 prints up to 15
            // significant digits.
            string percentage = "+" + modelPercentageAmount.ToString("G15") + "%";
            InfoTxt.text = string.Format(LocalizationManager.GetTermTranslation("Abilities Trophy/" + trophy.perkType), percentage);
            // The cost comes from the first trophy entry in the database, not from the trophy
            // shown, and is printed in abbreviated form.
            rerollCost.text = (Utility.ToAbbreviation(Database.Trophies[0].rerollCost)).ToString();
            gameObject.SetActive(true);
            transform.DOScale(1.2f, .1f).OnComplete(() =>
            {
                transform.DOScale(1f, .1f).OnComplete(() =>
                {
                    // Skipping is offered only when BuyTrophyDone is false.
                    if (!tutorialPres.BuyTrophyDone)
                    {
                        skipBtn.gameObject.SetActive(true);
                    }
                    Timing.RunCoroutine(PopUp(), "popup");
                });
            });
        }

        public void Close()
        {
            BacktoNormal(false);
            gameObject.SetActive(false);
        }

        public void skip()
        {
            Timing.KillCoroutines("popup");
            skipBtn.gameObject.SetActive(false);
            BacktoNormal(true);
        }

        public void BacktoNormal(bool active)
        {
            for (int a = 0; a < popupContent.Length; a++)
            {
                popupContent[a].transform.localScale = new Vector3(1, 1, 1);
                popupContent[a].SetActive(active);
            }
        }

        private void RenderStarPoint()
        {
            var title = LocalizationManager.GetTermTranslation("UI/POPUP_TROPHY_BONUS_TITLE");
            var amount = Database.World.trophyStarReward.ToString();
            starRewardText.text = title;
            starRewardAmount.text = "+" + amount;
        }

        IEnumerator<float> PopUp()
        {
            // Each element gets PopUpDuration divided by the element count, and its grow and
            // shrink tweens each take 0.4 of that.
            float delay = PopUpDuration / popupContent.Length;
            yield return Timing.WaitForSeconds(delay);
            for (int i = 0; i < popupContent.Length; i++)
            {
                popupContent[i].SetActive(true);
                popupContent[i].transform.
                    DOScale(1.25f, delay * .4f).
                    OnComplete(() =>
                { popupContent[i].transform.DOScale(1f, delay * .4f); });

                // With BuyTrophyDone set and five elements, elements 0 to 3 appear. At i = 3 the
                // tutorial receives PopUpLast and the loop ends without revealing element 4.
                if (i == popupContent.Length - 2 && tutorialPres.BuyTrophyDone)
                {
                    tutorialPres.PopUPTutorial(PopUpLast);
                    break;
                }
                yield return Timing.WaitForSeconds(delay);
            }

            // Only this path settles all elements; when BuyTrophyDone is set, the last element
            // stays hidden until PopUpLast runs.
            if (!tutorialPres.BuyTrophyDone)
            {
                BacktoNormal(true);
                skipBtn.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Reveals only the final element, with the same timing PopUp uses, and is handed to the
        /// tutorial presenter as its callback.
        /// </summary>
        public void PopUpLast()
        {
            float delay = PopUpDuration / popupContent.Length;
            int i = popupContent.Length - 1;

            popupContent[i].SetActive(true);
            popupContent[i].transform.
                DOScale(1.25f, delay * .4f).
                OnComplete(() =>
                { popupContent[i].transform.DOScale(1f, delay * .4f); });
        }
    }
}
