/*
 * Drives the research reward popup for one entry of a Booster's boosterArray, chosen by index.
 * Initialize localizes the fixed labels and leaves the view hidden at half scale. Open fills the
 * icon, name, rarity colour, level and perk lines, punches the panel to full size and starts the
 * PopUp coroutine, which reveals popupContent one element at a time. When sameModel is set for the
 * entry, the popup first shows the previous level and amounts and then animates them to the
 * model's values through animPerksChange; skip jumps straight to that end state. Coroutines run
 * under the "popup" tag, so skip can stop them together.
 */
using I2.Loc;
using MovementEffects;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Belvovia.PopUp;
using System;
using System.Collections.Generic;

namespace Belvovia.PopUp
{
    public class ResearchPopUpView : MonoBehaviour
    {
        /// <summary>
        /// Elements that PopUp reveals one by one and that BacktoNormal resets all at once.
        /// </summary>
        public GameObject[] popupContent;
        public GameObject[] upgradedBooster;
        public Image[] rarityBackground;
        public Text[] upgradedBoosterTxt;
        /// <summary>
        /// Perk multipliers currently on screen; animPerksChange steps these toward the model's
        /// values.
        /// </summary>
        public double[] boosterAmount;
        /// <summary>
        /// Multipliers the animation starts from, read from booster.previousAmount when the entry
        /// repeats an earlier model.
        /// </summary>
        public double[] previousAmount;

        public GameObject circleLevel;

        public Button claimBtn, skipBtn;

        public Text LootBoxItemTitle, boosterName, boosterRarity;
        public Text levelTitleTxt,
                    previousLevelTxt, nextLevelTxt, generalBoosterTitle, 
                    selfBoosterTitle, perksBoosterTitle, circleLevelTxt, claimBtnTxt;

        public Image nextLevel, iconSprite;

        public float PopUpDuration;

        public Booster booster;
        public BoosterModel model;

        /// <summary>
        /// Index into booster.boosterArray of the entry shown; skip and PopUp read it to check
        /// booster.sameModel.
        /// </summary>
        private int counter;

        public void Initialize()
        {
            BacktoNormal(false);
            LootBoxItemTitle.text = LocalizationManager.GetTermTranslation("UI/POPUP_RESEARCH_LOOTBOXITEMTITLE");
            levelTitleTxt.text = LocalizationManager.GetTermTranslation("UI/POPUP_RESEARCH_LOOTBOXITEMLEVEL");
            generalBoosterTitle.text = LocalizationManager.GetTermTranslation("UI/POPUP_RESEARCH_GENERALBOOSTER");
            selfBoosterTitle.text = LocalizationManager.GetTermTranslation("UI/POPUP_RESEARCH_SELFBOOSTER");
            perksBoosterTitle.text = LocalizationManager.GetTermTranslation("UI/POPUP_RESEARCH_PERKSBOOSTER");            
            claimBtnTxt.text = LocalizationManager.GetTermTranslation("Extra/CLAIM");
            // Starting scale for the grow-to-1.2-then-settle-at-1 tween played in Open.
            gameObject.transform.localScale = new Vector3(.5f, .5f, .5f);
            circleLevel.SetActive(false);
            for (int a = 0; a < upgradedBooster.Length; a++)
            {
                upgradedBooster[a].SetActive(false);
            }
            gameObject.SetActive(false);
        }

        public void Open(Booster booster, int counter)
        {
            this.booster = booster;
            // counter must be a valid index into boosterArray, sameModel and the first dimension
            // of booster.previousAmount.
            model = booster.boosterArray[counter];
            this.counter = counter;
            // Both fields start on one array sized to the model's perk count; the branches below
            // fill it or replace boosterAmount.
            previousAmount = boosterAmount = new double[model.boostersAmount.Length];
            // Any entry before the last gets the "next" label and the last gets "claim"; with
            // three entries, indices 0 and 1 read next and index 2 reads claim.
            if (counter < booster.boosterArray.Length - 1)
            {
                claimBtnTxt.text = LocalizationManager.GetTermTranslation("UI/POPUP_RESEARCH_NEXTBUTTON_INFO");
            }
            else
            {
                claimBtnTxt.text = LocalizationManager.GetTermTranslation("Extra/CLAIM");
            }


            nextLevelTxt.gameObject.SetActive(false);
            nextLevel.gameObject.SetActive(false);
            // A zero-duration fade makes the next-level image fully transparent at once, so the
            // 0.7 s fade in PopUp starts from invisible.
            nextLevel.DOFade(0, 0);
            iconSprite.sprite = Utility.GetIcon("Item Display/" + booster.boosterArray[counter].boosterTeam);
            boosterName.text = LocalizationManager.GetTermTranslation("LootboxItemTitle/" + booster.boosterArray[counter].boosterTeam);
            boosterRarity.text = booster.boosterArray[counter].rarity.ToString();
            // The rarity enum value indexes RarityColor, so that array needs an entry for every
            // rarity.
            boosterRarity.color = booster.RarityColor[(int)booster.boosterArray[counter].rarity];
            for (int a = 0; a < rarityBackground.Length; a++)
            {
                rarityBackground[a].color = boosterRarity.color;
            }
            previousLevelTxt.text = booster.boosterArray[counter].count.ToString();
            circleLevelTxt.text = booster.boosterArray[counter].count.ToString();
            // A repeated model opens at the old level and amounts: with count 5, both level texts
            // show 4 and the hidden next-level text holds 5 until PopUp or skip reveals it.
            if (booster.sameModel[counter])
            {
                nextLevelTxt.text = booster.boosterArray[counter].count.ToString();
                for (int a = 0; a < previousAmount.Length; a++)
                {
                    previousAmount[a] = booster.previousAmount[counter, a];
                }
                displayBoosterPerks(previousAmount);
                previousLevelTxt.text = circleLevelTxt.text = (booster.boosterArray[counter].count - 1).ToString();
            }
            else
            {
                // A new model skips the animation and shows its final amounts directly.
                boosterAmount = booster.boosterArray[counter].boostersAmount;
                displayBoosterPerks(boosterAmount);
            }


            gameObject.SetActive(true);
            skipBtn.gameObject.SetActive(false);
            // Scales from the current size to 1.2 and back to 1 over 0.1 s each; only after both
            // tweens finish does the skip button appear and the reveal coroutine start.
            gameObject.transform.DOScale(1.2f, .1f).OnComplete(() =>
            {
                gameObject.transform.DOScale(1f, .1f).OnComplete(() =>
                {
                    skipBtn.gameObject.SetActive(true);
                    Timing.RunCoroutine(PopUp(), "popup");
                });               
            });
        }

        /// <summary>
        /// Writes one localized line per perk slot; boosterAmounts, model.Boosters and
        /// model.boosterTarget must each hold at least upgradedBoosterTxt.Length entries.
        /// </summary>
        public void displayBoosterPerks(double[] boosterAmounts)
        {
            for (int a = 0; a < upgradedBoosterTxt.Length; a++)
            {
                // Turns a multiplier into a percent change: 1.25 gives 25 and prints "+25%", while
                // 0.9 gives -10 and prints "-10%". F0 rounds to whole numbers, and 1.0 prints "0%"
                // with no sign.
                double modelPercentageAmount = ((boosterAmounts[a] - 1) / 1 * 100);
                string percentage;
                if (modelPercentageAmount > 0)
                {
                    percentage = "+" + modelPercentageAmount.ToString("F0") + "%";
                }
                else
                {
                    percentage = modelPercentageAmount.ToString("F0") + "%";
                }

                upgradedBoosterTxt[a].text = string.Empty;
                string id = string.Empty;
                // An empty target, the ALL_INCOME type or the target "all" uses the untargeted
                // "Abilities/" term, with the percentage as its only argument.
                if (model.boosterTarget[a] == string.Empty || model.Boosters[a] == PerkType.ALL_INCOME || model.boosterTarget[a] == "all")
                {
                    upgradedBoosterTxt[a].text = string.Format(LocalizationManager.GetTermTranslation("Abilities/" + model.Boosters[a]), percentage);
                }
                else
                {
                    if (model.Boosters[a] == PerkType.TV_COST || model.Boosters[a] == PerkType.PROD_USER_FEEDBACK || model.Boosters[a] == PerkType.TV_TIME)
                    {
                        // Takes the first TV show whose G2U_ID equals the target and uses its
                        // name.
                        id = Array.Find(Database.TVShow.ToArray(), w => w.G2U_ID == model.boosterTarget[a]).showName;
                    }
                    else if (model.Boosters[a] == PerkType.GENRE_MULT)
                    {
                        id = Array.Find(Database.Genre.ToArray(), w => w.G2U_ID == model.boosterTarget[a]).genreName;
                    }
                    else if (model.Boosters[a] == PerkType.TALENT_YIELD  || model.Boosters[a] == PerkType.TALENT_COST
                            || model.Boosters[a] == PerkType.PERKS_MULTIPLIER)
                    {
                        id = LocalizationManager.GetTermTranslation("Talent Class/" + model.boosterTarget[a]);
                    }
                    // The targeted term gets the percentage as {0} and the upper-cased target
                    // name, wrapped in a purple rich-text tag, as {1}. A type that matched none of
                    // the branches above passes an empty name.
                    upgradedBoosterTxt[a].text += string.Format(LocalizationManager.GetTermTranslation("Abilities Single/" + model.Boosters[a]), percentage, "<color=purple>" + id.ToUpper() + "</color>");
                }

            }
        }


        /// <summary>
        /// Resets and hides every animated part, then deactivates the whole view.
        /// </summary>
        public void Close()
        {
            BacktoNormal(false);
            circleLevel.SetActive(false);
            for (int a = 0; a < upgradedBooster.Length; a++)
            {
                upgradedBooster[a].SetActive(false);
            }
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Does the same reset as Close but leaves the view itself active.
        /// </summary>
        public void nextBooster()
        {
            BacktoNormal(false);
            circleLevel.SetActive(false);
            for (int a = 0; a < upgradedBooster.Length; a++)
            {
                upgradedBooster[a].SetActive(false);
            }
        }

        /// <summary>
        /// Puts each content element back to scale 1, so a tween cut off mid-pop does not leave it
        /// enlarged, then shows or hides it.
        /// </summary>
        public void BacktoNormal(bool active)
        {
            for (int a = 0; a < popupContent.Length; a++)
            {
                popupContent[a].transform.localScale = new Vector3(1, 1, 1);
                popupContent[a].SetActive(active);
            }
        }

        private void AnimPerksChange()
        {
            // Uses the "popup" tag, so the KillCoroutines call in skip also stops a perk animation
            // that is already running.
            Timing.RunCoroutine(animPerksChange(), "popup");
        }

        /// <summary>
        /// Stops the staged reveal and shows all content at once. For a repeated model it also
        /// jumps the level and perk displays to their new values, with the next-level image fully
        /// opaque.
        /// </summary>
        public void skip()
        {
            Timing.KillCoroutines("popup");
            skipBtn.gameObject.SetActive(false);
            BacktoNormal(true);
            if (booster.sameModel[counter])
            {
                for (int a = 0; a < upgradedBooster.Length; a++)
                {
                    upgradedBooster[a].SetActive(true);
                }
                nextLevel.gameObject.SetActive(true);
                nextLevel.DOFade(1, 0);
                AnimPerksChange();
                nextLevelTxt.text = model.count.ToString();
                nextLevelTxt.gameObject.SetActive(true);
                circleLevelTxt.text = model.count.ToString();
                circleLevel.SetActive(false);
                displayBoosterPerks(model.boostersAmount);
            }
        }

        IEnumerator<float> animPerksChange()
        {
            // About 1/30 s between frames, so the 29 steps take just under one second.
            float delay = 0.033333335f;
            for (int i = 0; i < 29; i++)
            {
                yield return Timing.WaitForSeconds(delay);

                for (int a = 0; a < boosterAmount.Length; a++)
                {
                    // Each step adds a 28th of the total change; with a start of 1.0 and a target
                    // of 1.28 that is 0.01 per step.
                    boosterAmount[a] += ((model.boostersAmount[a] - previousAmount[a]) / (29 - 1));
                }
                displayBoosterPerks(boosterAmount);
            }
            // Sets the model's values directly, so the last display shows them exactly.
            boosterAmount = model.boostersAmount;
            yield return Timing.WaitForSeconds(delay);
            displayBoosterPerks(boosterAmount);
        }

        IEnumerator<float> PopUp()
        {
            // Spreads PopUpDuration evenly over the elements. A 2 s duration with four elements
            // gives 0.5 s per element, and each pop grows to 1.25 and shrinks back over 0.2 s
            // apiece.
            float delay = PopUpDuration / popupContent.Length;
            yield return Timing.WaitForSeconds(delay);
            for (int i = 0; i < popupContent.Length; i++)
            {
                popupContent[i].SetActive(true);
                popupContent[i].transform.DOScale(1.25f, delay * .4f).OnComplete(() =>
                {
                    // Reads the loop variable i when the grow tween ends. It still names this
                    // element because that tween takes 0.4 of the delay, while the loop waits a
                    // full delay before advancing i.
                    popupContent[i].transform.DOScale(1f, delay * .4f);
                });
                yield return Timing.WaitForSeconds(delay);
            }
            // After the last element, every element settles at scale 1 and skipping is no longer
            // offered.
            BacktoNormal(true);
            skipBtn.gameObject.SetActive(false);
            if (booster.sameModel[counter])
            {
                circleLevel.SetActive(true);
                for (int a = 0; a < upgradedBooster.Length; a++)
                {
                    upgradedBooster[a].SetActive(true);
                }
                nextLevel.gameObject.SetActive(true);
                nextLevel.DOFade(1, .7f).OnComplete(() =>
                {
                    nextLevelTxt.gameObject.SetActive(true);
                });
                AnimPerksChange();
                // A short pause lets the circle show the old level briefly before it switches to
                // the new count.
                yield return Timing.WaitForSeconds(.07f);
                circleLevelTxt.text = model.count.ToString();
            }
        }
    }
}
