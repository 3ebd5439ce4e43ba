/*
 * Drives the movie-launch result popup. Open fills in the title, logo and talent icons, sorts the
 * talents by affinity and starts a chain of MEC coroutines tagged "Launching". In each step,
 * checkFeaturing hands off to animateBar, or to AnimateBonusBar for a secret-movie bonus; these
 * use DOTween to move the match-meter bar and one talent icon while a "Potato" coroutine counts
 * the percentage, and the tween's completion callback starts the next step. After the last step,
 * skipText shows the clamped total, match tier, Spine skin, sound, achievements and income
 * figures, and PopUp then reveals the result panels one by one, possibly handing off to a tutorial
 * that later calls popUpLast. Skip kills both coroutine tags and rebuilds the same result
 * instantly from the shared progress fields, which Open resets before each run.
 */
using I2.Loc;
using Spine.Unity;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using DG.Tweening;
using MovementEffects;

namespace Belvovia.PopUp
{
    /// <summary>
    /// Initialize has to run before Open, because the animation callbacks and skipText look up
    /// clips in the AudioHash that Initialize builds.
    /// </summary>
    public class LaunchingView : MonoBehaviour
    {
        public Button shareBtn;
        public Text titleTxt;
        public Image logoImg;
        public Text[] featuringTxt;
        public Button claimBtn;
        public Button skipBtn;
        public Text movieLaunchingTitle;
        public Text talentIncomeTitle;
        public Text potatoMultiplierTitle;
        public Text productionTimeTitle;
        /// <summary>
        /// Set once the tier sound has played in skipText and cleared by Open, so a launch plays
        /// that sound at most once even when skipText runs a second time after Skip.
        /// </summary>
        private bool sound;
        public GameObject texts;
        public Image masking;
        public Text matchMeterTitleTxt;
        public Text talentIncomeTxt;
        public Text matchMeterTxt;
        public Text incomeTotalTxt;
        public Text potatoMeterText;
        public Text productionTimeText;
        public Text potatoMeterTitleText;

        public Transform matchMeter;
        public Image matchMeterImg;
        public Image potatoMeterImg;
        public Image[] upperTalent;
        public Image[] bottomTalent;
        public SkeletonAnimation resultMatchMeter;
        public Sprite[] potatoIconSprite;
        public RectTransform[] pointBar;
        /// <summary>
        /// Current bar fill from 0 to 1, a running sum of affinity / 10 clamped at every step. Bar
        /// width is fillAmount × 735 and marker x is fillAmount × 726.6 + 75.3.
        /// </summary>
        private double fillAmount;
        /// <summary>
        /// Fill before the current step. Comparing it with fillAmount picks the icon row, the sound
        /// and the direction of the percentage count.
        /// </summary>
        private double fillTemp;
        /// <summary>
        /// Running affinity sum, clamped to 0..10 after each addition; times 10 it gives the
        /// percentage written when a step finishes.
        /// </summary>
        private double affinityTemp;
        /// <summary>
        /// Fill recorded after each talent slot, used to find slots that land on the same point so
        /// their icons can be spread apart. It has four entries, which bounds the pointBar loop in
        /// Open.
        /// </summary>
        private double[] fillAmountTemp = new double[4];
        /// <summary>
        /// Per-talent affinity taken from the studio in Open and reordered by the sort there; each
        /// value is divided by 10 for the bar.
        /// </summary>
        private double[] affinity = new double[3];
        /// <summary>
        /// Percentage shown while a count runs; set to the step's target when the step completes.
        /// </summary>
        private double potatoMeter;
        private IEnumerator checkFeaturingTemp;
        private IEnumerator animateBarTemp;
        /// <summary>
        /// Clip lookup filled in Initialize and keyed by tier names, slot indexes as strings, and
        /// "bonus".
        /// </summary>
        private Hashtable AudioHash;

        /// <summary>
        /// Candidate localization terms for a random movie title, rebuilt on every non-secret Open.
        /// </summary>
        public List<string> randomizeName = new List<string>();
        public Font[] genreFont;
        public float PopUpDuration;
        private float iconGap;
        /// <summary>
        /// Clamped total saved by skipText; PopUp reads it to decide whether the first-match
        /// tutorial applies.
        /// </summary>
        private int tutorialAffinityTemp;

        /// <summary>
        /// Result panels that PopUp reveals in order; when a tutorial takes over, popUpLast reveals
        /// the last one.
        /// </summary>
        public GameObject[] popupContent;
        public MakeMovieTutorialPresenter makeMovieTutor;
        public FirstMatchingTutorialPresenter firstmatchTutor;
        /// <summary>
        /// Colors restored by popUpLast: index 0 for the potato title, 1 for values, 2 for labels
        /// and the potato icon.
        /// </summary>
        public Color[] defaultColor;

        /// <summary>
        /// True when Open was given a secret poster. It adds a bonus step after the talents, using
        /// the icon slot whose index equals the talent count.
        /// </summary>
        private bool secretPoster;
        private SecretMovieModel secretMovieModel;
        [Header("Audio Clip")]
        public AudioClip fine, great, superb, spectacular, phenomenal, masterpiece;
        public AudioClip matchmeterUp, matchmeterDown, Talent1, Talent2, Talent3;

        private Studio studio;
        [Header("Title Text")]
        public Text talentincomeTitleText;
        [Header("Title Text")]
        public Text productionTimeMultiplierText;
        [Header("Title Text")]
        public Text matchMeterMultiplierText;

        /// <summary>
        /// Handles kept so Skip and BacktoNormal can kill running tweens. Each handle holds only
        /// the most recent tween assigned to it.
        /// </summary>
        Tween matchmeterImgtween, pointbarTween, upperTalentTween, bottomtalentTween, potatometerTextTween, popUpTween;
        public void Initialize()
        {
            // animateBar looks up keys "0" to "2" by slot index, AnimateBonusBar looks up "bonus",
            // and skipText matches the tier names against the lowercased tier text.
            AudioHash = new Hashtable()
            {
                { "fine",fine },
                { "great" , great },
                {"superb" , superb },
                { "spectacular" , spectacular },
                { "phenomenal" , phenomenal },
                { "masterpiece" , masterpiece },
                { "0",Talent1 },
                { "1",Talent2 },
                { "2",Talent3 },
                { "bonus",Talent3 },
            };
            // Puts every panel back to scale 1 and hides it without killing tweens, so the panels
            // start hidden.
            BacktoNormal(false);
            movieLaunchingTitle.text = LocalizationManager.GetTermTranslation("UI/POPUP_LAUNCHING_MOVIELAUNCHING");
            potatoMeterTitleText.text = LocalizationManager.GetTermTranslation("UI/POPUP_LAUNCHING_POTATOMETER");
            talentIncomeTitle.text = LocalizationManager.GetTermTranslation("UI/POPUP_LAUNCHING_TALENTINCOME");
            potatoMultiplierTitle.text = LocalizationManager.GetTermTranslation("UI/POPUP_LAUNCHING_POTATOMULTIPLIER");
            productionTimeTitle.text = LocalizationManager.GetTermTranslation("UI/POPUP_LAUNCHING_PRODUCTIONTIME");

            // The view stays hidden until Open activates it.
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Reads talent 0 without a check and handles up to three talents. secretMovieModel is used
        /// for its affinityBonus even when poster is false, so it has to be supplied every time.
        /// </summary>
        public void Open(Studio studio, bool poster, SecretMovieModel secretMovieModel)
        {
            iconGap = 0;
            sound = false;
            secretPoster = poster;
            this.secretMovieModel = secretMovieModel;
            potatoMeterImg.gameObject.SetActive(false);
            potatoMeter = 0;
            affinityTemp = 0;
            randomizeName.Clear();
            gameObject.SetActive(true);
            // The claim button and result texts stay hidden until skipText runs.
            claimBtn.gameObject.SetActive(false);
            texts.SetActive(false);

            this.studio = studio;

            string genreTemp = studio.genre.Value.name;
            string movieName = string.Empty;

            Sprite movieLogo = null;
            // Both rows get the talent icons in their first three slots; a slot with no talent
            // gets a null sprite.
            for (int i = 0; i < 3; i++)
            {
                if (i < studio.featuring.Value.Length)
                {
                    upperTalent[i].sprite = studio.featuring.Value[i].icon.Value;
                    bottomTalent[i].sprite = studio.featuring.Value[i].icon.Value;
                }
                else
                {
                    upperTalent[i].sprite = null;
                    bottomTalent[i].sprite = null;
                }
            }
            // Secret Movie Happened Case
            if (poster)
            {
                movieName = secretMovieModel.secretMovie;
                movieLogo = Utility.GetIcon("Icon/Launching/" + studio.genre.Value.model.G2U_ID);
                // The secret-item icon goes into the first upper slot after the talents, which
                // AnimateBonusBar and Skip later treat as the bonus slot.
                upperTalent[studio.featuring.Value.Length].sprite = Utility.GetIcon("Icon/Secret Items/item_001");
            }
            else
            {
                string[] termList = LocalizationManager.GetTermsList().ToArray();
                for (int i = 0; i < termList.Length; i++)
                {
                    // Keeps terms that start with "Movies Name" and carry the lowercased genre
                    // name starting at character 15. The two length checks keep both Substring
                    // calls in range.
                    if (termList[i].Length >= 11 && termList[i].Substring(0, 11) == "Movies Name"
                        && termList[i].Length >= (genreTemp.Length + 15) && termList[i].Substring(15, genreTemp.Length) == genreTemp.ToLower())
                    {
                        randomizeName.Add(termList[i]);
                    }
                }
                // In the name built below, ToUpper runs before string.Format. A {0} placeholder
                // survives ToUpper unchanged and is then replaced by a line break.
                movieLogo = Utility.GetIcon("Icon/Launching/" + studio.genre.Value.model.G2U_ID);
                //Movie name randomize from Language Dic that same genre then change to uppercase
                movieName = string.Format(LocalizationManager.GetTermTranslation(randomizeName[UnityEngine.Random.Range(0, randomizeName.Count)]).ToUpper(), "\n");
            }
            // Adventure titles get font size 35 and line spacing 0.75; every other genre uses 40
            // and 1.
            if (genreTemp == "Adventure")
            {
                titleTxt.fontSize = 35;
                titleTxt.lineSpacing = 0.75f;
            }
            else
            {
                titleTxt.fontSize = 40;
                titleTxt.lineSpacing = 1f;
            }
            // Hides each bottom icon and featuring label, so featuringTxt needs at least as many
            // entries as bottomTalent.
            for (int i = 0; i < bottomTalent.Length; i++)
            {
                bottomTalent[i].gameObject.SetActive(false);
                featuringTxt[i].text = string.Empty;
                featuringTxt[i].gameObject.SetActive(false);
            }

            // Resets each slot's recorded fill and hides the upper icons and markers. pointBar's
            // length bounds this loop, so upperTalent needs at least that many entries and
            // fillAmountTemp allows at most four.
            for (int i = 0; i < pointBar.Length; i++)
            {
                fillAmountTemp[i] = 0;
                upperTalent[i].gameObject.SetActive(false);
                pointBar[i].gameObject.SetActive(false);
            }

            // The bar starts at zero width and grows to fillAmount × 735.
            matchMeterImg.rectTransform.sizeDelta = new Vector2(0, matchMeterImg.rectTransform.sizeDelta.y);
            // The font is picked by the genre's position in Database.Genre, so genreFont has to
            // follow the same order.
            titleTxt.font = genreFont[Array.FindIndex(Database.Genre.ToArray(), w => w.G2U_ID == studio.genre.Value.model.G2U_ID)];
            titleTxt.text = movieName;
            logoImg.sprite = movieLogo;

            // Names are written before the sort below, so the labels keep the studio's original
            // talent order while icons, affinities and talents are reordered.
            featuringTxt[0].text = studio.featuring.Value[0].name.Value;
            featuringTxt[0].gameObject.SetActive(true);

            if (studio.featuring.Value.Length >= 2)
            {
                featuringTxt[1].text = studio.featuring.Value[1].name.Value;
                featuringTxt[1].gameObject.SetActive(true);
            }

            if (studio.featuring.Value.Length >= 3)
            {
                featuringTxt[2].text = studio.featuring.Value[2].name.Value;
                featuringTxt[2].gameObject.SetActive(true);
            }

            fillAmount = 0;
            // affinity now refers to the array the studio supplies, so the sort below reorders
            // that array in place.
            affinity = studio.affinity;
            resultMatchMeter.gameObject.SetActive(false);
            //Sorting Position by Affinity Value
            for (int f = 0; f < 2; f++)
            {
                // Pass 0 sorts talents, affinities and icons into descending affinity by swapping
                // any later, larger entry forward. For example, [1, 3, 2] becomes [3, 1, 2] and
                // then [3, 2, 1].
                for (int i = 0; i < 3; i++)
                {
                    for (int j = i + 1; j < 3; j++)
                    {
                        // Only pairs inside the featuring list are compared, so empty slots never
                        // take part in a swap.
                        if (j < studio.featuring.Value.Length)
                        {
                            if (f == 0)
                            {
                                // A repeated talent (same G2U_ID) has the later copy's affinity
                                // zeroed, so that talent counts once.
                                if (studio.featuring.Value[i].model.G2U_ID == studio.featuring.Value[j].model.G2U_ID)
                                {
                                    affinity[j] = 0;
                                }
                                if (affinity[i] < affinity[j])
                                {
                                    var tempTalent = studio.featuring.Value[i];
                                    studio.featuring.Value[i] = studio.featuring.Value[j];
                                    studio.featuring.Value[j] = tempTalent;

                                    var tempAffinity = affinity[i];
                                    affinity[i] = affinity[j];
                                    affinity[j] = tempAffinity;

                                    var tempTalentIcon = upperTalent[i].sprite;
                                    upperTalent[i].sprite = upperTalent[j].sprite;
                                    // upperTalent[j] still holds its original sprite at this
                                    // point, so both rows receive the same swap.
                                    bottomTalent[i].sprite = upperTalent[j].sprite;
                                    upperTalent[j].sprite = tempTalentIcon;
                                    bottomTalent[j].sprite = tempTalentIcon;
                                }
                            }
                            else
                            {
                                // Pass 1 handles repeated talents after the sort. When the copy at
                                // j isn't next to i, the affinities and icons of slots i+1 and j
                                // are exchanged. If slot i's affinity is zero, slot i is then
                                // exchanged with j. This pass doesn't move entries in
                                // studio.featuring.
                                if (studio.featuring.Value[i].model.G2U_ID == studio.featuring.Value[j].model.G2U_ID)
                                {
                                    if (i + 1 != j)
                                    {

                                        var tempAffinity = affinity[i + 1];
                                        affinity[i + 1] = affinity[j];
                                        affinity[j] = tempAffinity;

                                        var tempTalentIcon = upperTalent[i + 1].sprite;
                                        upperTalent[i + 1].sprite = upperTalent[j].sprite;
                                        bottomTalent[i + 1].sprite = upperTalent[j].sprite;
                                        upperTalent[j].sprite = tempTalentIcon;
                                        bottomTalent[j].sprite = tempTalentIcon;
                                    }

                                    if (affinity[i] == 0)
                                    {
                                        var tempAffinity = affinity[i];
                                        affinity[i] = affinity[j];
                                        affinity[j] = tempAffinity;

                                        var tempTalentIcon = upperTalent[i].sprite;
                                        upperTalent[i].sprite = upperTalent[j].sprite;
                                        bottomTalent[i].sprite = upperTalent[j].sprite;
                                        upperTalent[j].sprite = tempTalentIcon;
                                        bottomTalent[j].sprite = tempTalentIcon;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Uses the integer part of the affinity sum plus the secret bonus, the same figure
            // skipText computes before clamping.
            int totalAffinityTemp = (int)(affinity[0] + affinity[1] + affinity[2]) + secretMovieModel.affinityBonus;

            // With a total above 1, the skip button stays hidden until the first-match tutorial
            // has been persisted. Otherwise the button shows unless the make-movie tutorial is
            // active, in which case that tutorial's claim step starts.
            if (totalAffinityTemp > 1)
            {
                if (!Persistence.Exists("tutorial/firstmatch"))
                    skipBtn.gameObject.SetActive(false);
                else
                    skipBtn.gameObject.SetActive(true);
            }
            else if (!makeMovieTutor.tutorial)
            {
                skipBtn.gameObject.SetActive(true);
            }
            else
            {
                skipBtn.gameObject.SetActive(false);
                makeMovieTutor.claimTutorial();
            }
            // Starts the chain at slot 0; the tag lets Skip stop it.
            Timing.RunCoroutine(checkFeaturing(0), "Launching");
        }

        /// <summary>
        /// Jumps straight to the final state. It stops the chain and any running count, puts
        /// markers and icons back at their start positions, replays the fill, clamp and row rules
        /// of checkFeaturing and animateBar without tweens, and then calls skipText(true).
        /// </summary>
        public void Skip()
        {
            Timing.KillCoroutines("Launching");
            Timing.KillCoroutines("Potato");

            for (int i = 0; i < pointBar.Length; i++)
            {
                // These are the same start positions Close uses; the spreading below shifts icons
                // away from them.
                pointBar[i].anchoredPosition = new Vector3(75.3f, pointBar[i].anchoredPosition.y, 0);
                upperTalent[i].rectTransform.anchoredPosition = new Vector3(75.3f, -2.699997f, 0);
            }

            for (int i = 0; i < bottomTalent.Length; i++)
                bottomTalent[i].rectTransform.anchoredPosition = new Vector3(75.3f, -113.2f, 0);

            // Progress is rebuilt from zero, discarding whatever point the animation had reached.
            fillAmount = 0;
            affinityTemp = 0;
            // The inclusive bound leaves room for the index just past the talents. There, the else
            // branch applies any bonus and ends the loop with break.
            for (int i = 0; i <= upperTalent.Length; i++)
            {
                if (matchmeterImgtween != null)
                    matchmeterImgtween.Kill();
                if (studio.featuring.Value.Length > i)
                {
                    if (pointbarTween != null)
                        pointbarTween.Kill();

                    if (upperTalentTween != null)
                        upperTalentTween.Kill();

                    if (bottomtalentTween != null)
                        bottomtalentTween.Kill();

                    fillTemp = fillAmount;
                    // Same clamped step as checkFeaturing. For example, fill 0.3 with affinity 4
                    // gives 0.7, and with affinity -5 gives 0.
                    fillAmountTemp[i] = fillAmount = (float)(fillAmount + (affinity[i] / 10) < 0 ? 0 : fillAmount + (affinity[i] / 10) > 1 ? 1 : fillAmount + (affinity[i] / 10));
                    // Clamped separately, in whole affinity units from 0 to 10.
                    affinityTemp = affinityTemp + affinity[i] < 0 ? 0 : affinityTemp + affinity[i] > 10 ? 10 : affinityTemp + affinity[i];

                    if (potatometerTextTween != null)
                        potatometerTextTween.Kill();
                    potatoMeterText.rectTransform.localScale = new Vector3(1f, 1f, 1f);
                    potatoMeterText.text = (affinityTemp * 10).ToString("F0") + "%";

                    // Row choice matches animateBar: a drop after slot 0 uses the lower row, an
                    // unchanged fill follows the previous slot's row, and a rise or slot 0 uses
                    // the upper row.
                    if (fillAmount < fillTemp)
                    {
                        if (i > 0)
                        {
                            bottomTalent[i].gameObject.SetActive(true);
                            bottomTalent[i].rectTransform.localScale = new Vector3(1f, 1f, 1f);
                            bottomTalent[i].transform.DOScale(new Vector3(1f, 1f, 1f), 0);
                        }
                        else
                        {
                            upperTalent[i].gameObject.SetActive(true);
                            upperTalent[i].rectTransform.localScale = new Vector3(1f, 1f, 1f);
                            upperTalent[i].transform.DOScale(new Vector3(1f, 1f, 1f), 0);
                        }
                    }
                    else if (fillAmount == fillTemp)
                    {
                        if (i > 0)
                        {
                            if (upperTalent[i - 1].gameObject.activeInHierarchy)
                            {
                                upperTalent[i].gameObject.SetActive(true);
                                upperTalent[i].rectTransform.localScale = new Vector3(1f, 1f, 1f);
                                upperTalent[i].transform.DOScale(new Vector3(1f, 1f, 1f), 0);
                            }
                            else
                            {
                                bottomTalent[i].gameObject.SetActive(true);
                                bottomTalent[i].rectTransform.localScale = new Vector3(1f, 1f, 1f);
                                bottomTalent[i].transform.DOScale(new Vector3(1f, 1f, 1f), 0);
                            }
                        }
                        else
                        {
                            upperTalent[i].gameObject.SetActive(true);
                            upperTalent[i].rectTransform.localScale = new Vector3(1f, 1f, 1f);
                            upperTalent[i].transform.DOScale(new Vector3(1f, 1f, 1f), 0);
                        }
                    }
                    else
                    {
                        upperTalent[i].gameObject.SetActive(true);
                        upperTalent[i].rectTransform.localScale = new Vector3(1f, 1f, 1f);
                        upperTalent[i].transform.DOScale(new Vector3(1f, 1f, 1f), 0);
                    }
                    pointBar[i].gameObject.SetActive(true);
                    // Fill 0.5 gives a bar width of 367.5 and a marker x of 438.6.
                    matchMeterImg.rectTransform.sizeDelta = new Vector2((float)(fillAmount * 735), matchMeterImg.rectTransform.sizeDelta.y);
                    pointBar[i].anchoredPosition = new Vector2((float)(fillAmount * 726.6 + 75.3), pointBar[i].anchoredPosition.y);
                    if (i > 0)
                    {
                        // For each earlier active icon in the same row with an identical recorded
                        // fill, that icon moves 15 left and this one 15 right. Two matches put
                        // this icon 30 to the right of its marker.
                        var tempTalent = upperTalent[i].gameObject.activeInHierarchy ? upperTalent : bottomTalent;
                        var pointX = (float)(fillAmount * 726.6 + 75.3);
                        for (int j = i - 1; j >= 0; j--)
                        {
                            if (fillAmountTemp[i] == fillAmountTemp[j] && tempTalent[j].gameObject.activeInHierarchy)
                            {
                                pointX = pointX + 15;
                                tempTalent[j].rectTransform.anchoredPosition = new Vector2(tempTalent[j].rectTransform.anchoredPosition.x - 15, tempTalent[j].rectTransform.anchoredPosition.y);
                            }
                        }
                        tempTalent[i].rectTransform.anchoredPosition = new Vector2(pointX, tempTalent[i].rectTransform.anchoredPosition.y);
                    }
                    else
                    {
                        // Slot 0 sits directly on its marker.
                        upperTalent[i].rectTransform.anchoredPosition = new Vector2(pointBar[i].anchoredPosition.x, upperTalent[i].rectTransform.anchoredPosition.y);
                    }
                }
                else
                {
                    // The bonus slot's index equals the talent count, which is where Open placed
                    // the secret-item icon.
                    if (secretPoster)
                    {
                        if (pointbarTween != null)
                            pointbarTween.Kill();

                        if (upperTalentTween != null)
                            upperTalentTween.Kill();

                        fillTemp = fillAmount;
                        // Dividing the integer bonus by 10f avoids integer division; a bonus of 3
                        // adds 0.3.
                        fillAmountTemp[i] = fillAmount = (float)(fillAmount + (secretMovieModel.affinityBonus / 10f) < 0 ? 0 : fillAmount + (secretMovieModel.affinityBonus / 10f) > 1 ? 1 : fillAmount + (secretMovieModel.affinityBonus / 10f));
                        affinityTemp = affinityTemp + secretMovieModel.affinityBonus < 0 ? 0 : affinityTemp + secretMovieModel.affinityBonus > 10 ? 10 : affinityTemp + secretMovieModel.affinityBonus;

                        if (potatometerTextTween != null)
                            potatometerTextTween.Kill();
                        potatoMeterText.rectTransform.localScale = new Vector3(1f, 1f, 1f);
                        potatoMeterText.text = (affinityTemp * 10).ToString("F0") + "%";

                        upperTalent[i].gameObject.SetActive(true);
                        upperTalent[i].rectTransform.localScale = new Vector3(1f, 1f, 1f);
                        upperTalent[i].transform.DOScale(new Vector3(1f, 1f, 1f), 0);

                        pointBar[i].gameObject.SetActive(true);
                        matchMeterImg.rectTransform.sizeDelta = new Vector2((float)(fillAmount * 735), matchMeterImg.rectTransform.sizeDelta.y);
                        pointBar[i].anchoredPosition = new Vector2((float)(fillAmount * 726.6 + 75.3), pointBar[i].anchoredPosition.y);
                        var pointX = (float)(fillAmount * 726.6 + 75.3);
                        for (int j = i - 1; j >= 0; j--)
                        {
                            if (fillAmountTemp[i] == fillAmountTemp[j])
                            {
                                if (upperTalent[j].gameObject.activeInHierarchy)
                                {
                                    pointX = pointX + 15;
                                    upperTalent[j].rectTransform.anchoredPosition = new Vector2(upperTalent[j].rectTransform.anchoredPosition.x - 15, upperTalent[j].rectTransform.anchoredPosition.y);
                                }
                            }
                        }
                        upperTalent[i].rectTransform.anchoredPosition = new Vector2(pointX, upperTalent[i].rectTransform.anchoredPosition.y);
                    }
                    // Started without the "Launching" tag, so killing that tag doesn't stop it.
                    Timing.RunCoroutine(skipText(true));
                    break;
                }
            }
        }
        /// <summary>
        /// Shows the final result. It sets the skip button, clamps the total, and fills in the
        /// percentage, potato icon, tier texts, Spine skin, achievements and income figures; it
        /// then reveals everything at once or starts PopUp. The chain calls it with false, and Skip
        /// calls it with true.
        /// </summary>
        IEnumerator<float> skipText(bool skip)
        {
            int totalAffinity = (int)(affinity[0] + affinity[1] + affinity[2]) + secretMovieModel.affinityBonus;
            // With a total above 1 and the first-match tutorial still pending, only the animated
            // path hides the button; once the tutorial is persisted, the button shows. With a
            // total of 1 or less, the button's state outside the make-movie tutorial is the
            // opposite of skip, and inside that tutorial the animated path hides it.
            if (totalAffinity > 1)
            {
                if (!Persistence.Exists("tutorial/firstmatch"))
                {
                    if (!skip)
                        skipBtn.gameObject.SetActive(false);
                }
                else
                    skipBtn.gameObject.SetActive(true);
            }
            else
            {
                if (!makeMovieTutor.tutorial)
                    skipBtn.gameObject.SetActive(!skip);
                else
                {
                    if (!skip)
                        skipBtn.gameObject.SetActive(skip);
                }
            }
            // Clamped to 0..10 because it indexes Database.MovieMatch below.
            if (totalAffinity < 0)
                totalAffinity = 0;
            else if (totalAffinity > 10)
                totalAffinity = 10;

            potatoMeterText.text = (totalAffinity * 10).ToString("F0") + "%";
            // Three potato icons by total: 0–3, 4–7 and 8–10. For example, a total of 5 shows 50%
            // with the second sprite.
            if (totalAffinity <= 3)
                potatoMeterImg.sprite = potatoIconSprite[0];
            else if (totalAffinity <= 7)
                potatoMeterImg.sprite = potatoIconSprite[1];
            else
                potatoMeterImg.sprite = potatoIconSprite[2];

            // Native size lets each tier sprite keep its own dimensions.
            potatoMeterImg.SetNativeSize();


            if (!skip)
            {
                // The animated path pulses the text to 1.4 and back with two 0.2 s yoyo loops,
                // then reveals the potato icon with the same pulse.
                potatometerTextTween = potatoMeterText.rectTransform.DOScale(new Vector2(1.4f, 1.4f), 0.2f)
                .SetLoops(2, LoopType.Yoyo).OnComplete(() =>
                 {
                     potatoMeterText.rectTransform.DOScale(new Vector2(1f, 1f), 0);
                     potatoMeterImg.gameObject.SetActive(true);
                     potatoMeterImg.rectTransform.DOScale(new Vector2(1.4f, 1.4f), 0.2f).SetLoops(2, LoopType.Yoyo).OnComplete(() =>
                     {
                         potatoMeterImg.rectTransform.DOScale(new Vector2(1f, 1f), 0);
                     });
                 });
            }
            else
            {
                potatoMeterImg.gameObject.SetActive(true);
            }
            // The tier term comes from MovieMatch's matchTier. The lowercased English translation
            // names the Spine skin and the achievement, while the translated text feeds the event,
            // the title and the sound lookup.
            string matchMeterText = LocalizationManager.GetTermTranslation("Match Meter/mm_00" + Database.MovieMatch[totalAffinity].matchTier);
            string matchTierName = LocalizationManager.GetTermTranslation("Match Meter/mm_00" + Database.MovieMatch[totalAffinity].matchTier, overrideLanguage: "English").ToLower();
            GlobalGameEvent.OnSendPotatoProgress(matchMeterText, studio.genre.Value.name);
            matchMeterTitleTxt.text = string.Format(LocalizationManager.GetTermTranslation("UI/POPUP_LAUNCHING_MATCHMETER"), matchMeterText, totalAffinity.ToString());
            resultMatchMeter.gameObject.SetActive(true);
            resultMatchMeter.skeleton.SetSkin(matchTierName);
            // Only these three tier names award achievement points, one per result shown.
            if (matchTierName == "masterpiece")
            {
                Achievements.AchievementPresenter.Instance.AddPoint(AchievementTypes.MASTERPIECE, 1);
            }
            else if (matchTierName == "phenomenal")
            {
                Achievements.AchievementPresenter.Instance.AddPoint(AchievementTypes.PHENOMENAL, 1);
            }
            else if (matchTierName == "spectacular")
            {
                Achievements.AchievementPresenter.Instance.AddPoint(AchievementTypes.SPECTACULAR, 1);
            }
            // Plays the looping "action" animation on track 0 and queues "idle" behind it.
            resultMatchMeter.state.SetAnimation(0, "action", true);
            resultMatchMeter.state.AddAnimation(0, "idle", true, 0);
            // Talent income is the plain sum over the featured talents. The other figures come
            // from the match table, the first TVShow entry's timeDivider and the studio.
            var tempIncome = 0d;
            for (int i = 0; i < studio.featuring.Value.Length; i++)
            {
                tempIncome = tempIncome + studio.featuring.Value[i].income.Value;
            }
            talentIncomeTxt.text = tempIncome.ToAbbreviation();
            matchMeterTxt.text = "x" + Database.MovieMatch[totalAffinity].matchBonus;
            productionTimeText.text = "x" + (studio.durationTime.Value * Database.TVShow[0].timeDivider).ToString("F0");
            incomeTotalTxt.text = studio.incomeByDirector.Value.ToAbbreviation();

            texts.SetActive(true);
            // Saved for PopUp, which reads it when choosing the first-match tutorial.
            tutorialAffinityTemp = totalAffinity;
            // Skipping shows the claim button and every panel at once; otherwise PopUp reveals the
            // panels in turn.
            if (skip)
            {
                claimBtn.gameObject.SetActive(true);
                BacktoNormal(true);
            }
            else
            {
                popUp();
            }
            // The tier sound waits one frame and is looked up by the lowercased translated tier
            // text; the sound flag limits it to one play per Open.
            yield return Timing.WaitForOneFrame;
            if (!sound)
            {
                SoundEffect.Instance.PlaySound((AudioClip)AudioHash[matchMeterText.ToLower()]);
                sound = true;
            }
        }

        /// <summary>
        /// First highlight step handed to the first-match tutorial. It turns the potato meter white
        /// and fades the mask from alpha 0 to 0.682 over 0.133 s. Making the match meter's parent
        /// the last sibling draws it above the mask.
        /// </summary>
        public void MaskingPotatoMeter()
        {
            potatoMeterTitleText.color = potatoMeterText.color = potatoMeterImg.color = Color.white;
            masking.DOFade(0, 0f);
            masking.gameObject.SetActive(true);
            matchMeterImg.transform.parent.transform.SetAsLastSibling();
            masking.DOFade(0.682f, 0.133f);
        }

        /// <summary>
        /// Second highlight step. It returns the potato meter to defaultColor[2], moves the mask
        /// and then the result texts to the end so the texts draw above it, and turns the
        /// multiplier labels and values white.
        /// </summary>
        void MaskingMultiplierBonus()
        {
            potatoMeterTitleText.color = potatoMeterText.color = potatoMeterImg.color = defaultColor[2];
            masking.DOFade(0, 0f);
            masking.gameObject.SetActive(true);
            masking.transform.SetAsLastSibling();
            texts.transform.SetAsLastSibling();
            matchMeterTxt.color = talentIncomeTxt.color = productionTimeMultiplierText.color = matchMeterMultiplierText.color = matchMeterTitleTxt.color = productionTimeText.color = talentincomeTitleText.color = Color.white;
            masking.DOFade(0.682f, 0.133f);
        }
        /// <summary>
        /// Tagged "Launching" so Skip's kill also stops the reveal.
        /// </summary>
        public void popUp()
        {
            Timing.RunCoroutine(PopUp(), "Launching");
        }
        /// <summary>
        /// Reveals one popupContent entry per delay. Each entry grows to 1.25 and shrinks back to
        /// 1, each half taking 0.4 × delay. For example, PopUpDuration 2 with five entries gives
        /// 0.4 s steps and 0.16 s halves.
        /// </summary>
        IEnumerator<float> PopUp()
        {
            bool tutorial = false;
            float delay = PopUpDuration / popupContent.Length;
            yield return Timing.WaitForSeconds(delay);
            for (int i = 0; i < popupContent.Length; i++)
            {
                popupContent[i].SetActive(true);
                // The callback reads the shared loop variable i. It still reaches this entry
                // because it fires after 0.4 × delay, which is before the full delay wait that
                // comes before i changes.
                popUpTween = popupContent[i].transform.DOScale(1.25f, delay * 0.4f).OnComplete(() =>
                {
                    popUpTween = popupContent[i].transform.DOScale(1f, delay * 0.4f);
                });
                // Once the first-match tutorial is persisted, the entries simply follow one
                // another.
                if (Persistence.Exists("tutorial/firstmatch"))
                {
                    yield return Timing.WaitForSeconds(delay);
                }
                else
                {
                    yield return Timing.WaitForSeconds(delay);
                    // At the second-to-last entry a tutorial may take over. It later calls
                    // popUpLast to show the final entry, so the loop breaks and the normal finish
                    // below is skipped.
                    if (i == popupContent.Length - 2)
                    {
                        if (makeMovieTutor.tutorial)
                        {
                            makeMovieTutor.PotatoMeterTutorial(popUpLast);
                            tutorial = true;
                            break;
                        }
                        else
                        {
                            if (tutorialAffinityTemp > 1)
                            {
                                // Sets every entry except the last to full scale, cutting short
                                // any running pop, before the tutorial starts.
                                for (int k = 0; k < popupContent.Length - 1; k++)
                                {
                                    popupContent[k].transform.localScale = new Vector3(1f, 1f, 1f);
                                }
                                firstmatchTutor.Initialize(popUpLast, new Action[] { MaskingPotatoMeter, MaskingMultiplierBonus }, studio);
                                tutorial = true;
                                break;
                            }
                        }
                    }
                }
            }
            // With no tutorial, every panel is shown at scale 1 with its tweens killed, and the
            // skip button is hidden.
            if (!tutorial)
            {
                BacktoNormal(true);
                skipBtn.gameObject.SetActive(false);
            }
        }
        /// <summary>
        /// Called by either tutorial when it finishes. It clears the make-movie tutorial flag,
        /// fades out and hides the mask, returns the texts and meters to scale 1, restores the
        /// default colors, and then pops the last panel the way PopUp does.
        /// </summary>
        void popUpLast()
        {
            if (makeMovieTutor.tutorial)
                makeMovieTutor.tutorial = false;
            
            masking.DOFade(0f, 0.133f).OnComplete(() =>
            {
                masking.gameObject.SetActive(false);
            });
            texts.transform.DOScale(new Vector3(1f, 1f, 1f), 0.133f);
            matchmeterImgtween = matchMeterImg.transform.parent.transform.DOScale(new Vector3(1f, 1f, 1f), 0.133f);
            potatometerTextTween = potatoMeterTitleText.transform.parent.transform.DOScale(new Vector3(1f, 1f, 1f), 0.133f);

            //Change UI font color to original 
            productionTimeMultiplierText.color = matchMeterMultiplierText.color = matchMeterTitleTxt.color =
                talentincomeTitleText.color = potatoMeterImg.color = defaultColor[2];
            matchMeterTxt.color = talentIncomeTxt.color = productionTimeText.color = potatoMeterText.color = defaultColor[1];
            potatoMeterTitleText.color = defaultColor[0];

            // i is a local variable here, so the callback always addresses the last entry.
            int i = popupContent.Length - 1;
            float delay = PopUpDuration / popupContent.Length;
            popupContent[i].SetActive(true);
            popUpTween = popupContent[i].transform.DOScale(1.25f, delay * 0.4f).OnComplete(() =>
            {
                popUpTween = popupContent[i].transform.DOScale(1f, delay * 0.4f);
            });
        }

        /// <summary>
        /// Sets every panel to scale 1 and to the given visibility. Tweens are killed only when
        /// showing, which stops a pending pop from changing the scale just set; when hiding, they
        /// keep running.
        /// </summary>
        public void BacktoNormal(bool active)
        {
            if (active)
            {
                if (popUpTween != null)
                    popUpTween.Kill();
                if (matchmeterImgtween != null)
                    matchmeterImgtween.Kill();
                if (potatometerTextTween != null)
                    potatometerTextTween.Kill();
            }
            for (int i = 0; i < popupContent.Length; i++)
            {
                popupContent[i].transform.localScale = new Vector3(1f, 1f, 1f);
                popupContent[i].SetActive(active);
            }
        }
        /// <summary>
        /// Counts the displayed percentage toward this slot's fill × 100 alongside the 1 s bar
        /// tween, and adds the slot's affinity to affinityTemp with 0..10 clamping. It runs under
        /// "Potato", and the icon's completion callback normally kills it and writes the final
        /// text.
        /// </summary>
        IEnumerator<float> animatePotato(int temp)
        {
            double potato = fillAmount * 100;
            affinityTemp = affinityTemp + affinity[temp] < 0 ? 0 : affinityTemp + affinity[temp] > 10 ? 10 : affinityTemp + affinity[temp];

            // About 0.0367 s per step, so 29 steps take roughly 1.06 s, close to the 1 s tweens.
            float delay = (1f / 27.27272f);
            if (fillAmount > fillTemp)
            {
                // A rise moves in steps of one twenty-eighth of the gap. For example, going from
                // 30% to 70% adds about 1.43 per step.
                var diff = (potato - potatoMeter) / 28;

                for (int i = 0; i < 29; i++)
                {
                    yield return Timing.WaitForSeconds(delay);
                    potatoMeter = potatoMeter + diff;
                    potatoMeterText.text = potatoMeter.ToString("F0") + "%";
                }
            }
            else if (fillAmount < fillTemp)
            {
                // A fall uses steps of one twenty-eighth of the gap but takes only 9 of them
                // before the assignment below sets the target.
                var diff = (potatoMeter - potato) / 28;
                for (int i = 0; i < 9; i++)
                {
                    yield return Timing.WaitForSeconds(delay);
                    potatoMeter = potatoMeter - diff;
                    potatoMeterText.text = potatoMeter.ToString("F0") + "%";
                }
            }
            // The final text uses affinityTemp × 10 rather than potatoMeter. When the fill doesn't
            // change, neither loop runs and these lines apply at once.
            potatoMeter = potato;
            potatoMeterText.text = (affinityTemp * 10).ToString("F0") + "%";
        }

        /// <summary>
        /// One step of the chain. For a talent slot it saves the previous fill, adds affinity / 10
        /// clamped to 0..1, and starts animateBar. Past the talents it either adds the secret bonus
        /// and starts AnimateBonusBar, or finishes with skipText(false).
        /// </summary>
        IEnumerator<float> checkFeaturing(int order)
        {
            if (studio.featuring.Value.Length > order)
            {
                fillTemp = fillAmount;
                // The (float) cast covers the whole clamped expression, so values stored in
                // fillAmountTemp have float precision when they are compared for equality during
                // icon spreading.
                fillAmountTemp[order] = fillAmount = (float)(fillAmount + (affinity[order] / 10) < 0 ? 0 : fillAmount + (affinity[order] / 10) > 1 ? 1 : fillAmount + (affinity[order] / 10));

                Timing.RunCoroutine(animateBar(order), "Launching");
            }
            else if (secretPoster)
            {
                fillTemp = fillAmount;
                // Dividing the integer bonus by 10f avoids integer division. This fill isn't
                // stored in fillAmountTemp.
                fillAmount = (float)(fillAmount + (secretMovieModel.affinityBonus / 10f) < 0 ? 0 : fillAmount + (secretMovieModel.affinityBonus / 10f) > 1 ? 1 : fillAmount + (secretMovieModel.affinityBonus / 10f));
                Timing.RunCoroutine(AnimateBonusBar(), "Launching");
            }
            else
            {
                Timing.RunCoroutine(skipText(false), "Launching");
            }

            yield return Timing.WaitForOneFrame;
        }
        /// <summary>
        /// Same count as animatePotato, except that this step adds the secret bonus to
        /// affinityTemp.
        /// </summary>
        IEnumerator<float> animatePotatoBonus()
        {
            double potato = fillAmount * 100;
            affinityTemp = affinityTemp + secretMovieModel.affinityBonus < 0 ? 0 : affinityTemp + secretMovieModel.affinityBonus > 10 ? 10 : affinityTemp + secretMovieModel.affinityBonus;

            float delay = (1f / 27.27272f);
            if (fillAmount > fillTemp)
            {
                var diff = (potato - potatoMeter) / 28;

                for (int i = 0; i < 29; i++)
                {
                    yield return Timing.WaitForSeconds(delay);
                    potatoMeter = potatoMeter + diff;
                    potatoMeterText.text = potatoMeter.ToString("F0") + "%";
                }
            }
            else if (fillAmount < fillTemp)
            {
                var diff = (potatoMeter - potato) / 28;
                for (int i = 0; i < 9; i++)
                {
                    yield return Timing.WaitForSeconds(delay);
                    potatoMeter = potatoMeter - diff;
                    potatoMeterText.text = potatoMeter.ToString("F0") + "%";
                }
            }
            potatoMeter = potato;
            potatoMeterText.text = (affinityTemp * 10).ToString("F0") + "%";
        }

        /// <summary>
        /// Animates the bonus slot in the upper row; its index equals the talent count. The marker
        /// and icon tween to the new fill over 1 s. Then the "bonus" clip plays, the icon pulses,
        /// the count is stopped, and skipText(false) ends the chain. No spreading is applied here.
        /// </summary>
        IEnumerator<float> AnimateBonusBar()
        {

            int order = studio.featuring.Value.Length;
            upperTalent[order].gameObject.SetActive(true);
            SoundEffect.Instance.PlaySound(matchmeterUp);
            pointBar[order].gameObject.SetActive(true);
            matchmeterImgtween = matchMeterImg.rectTransform.DOSizeDelta(new Vector2((float)(fillAmount * 735), matchMeterImg.rectTransform.sizeDelta.y), 1f);
            Timing.RunCoroutine(animatePotatoBonus(), "Potato");
            pointbarTween = pointBar[order].DOAnchorPosX((float)(fillAmount * 726.6 + 75.3), 1f);
            upperTalentTween = upperTalent[order].rectTransform.DOAnchorPosX((float)(fillAmount * 726.6 + 75.3), 1f).OnComplete(() =>
            {
                SoundEffect.Instance.PlaySound((AudioClip)AudioHash["bonus"]);
                upperTalent[order].transform.DOScale(new Vector3(1.4f, 1.4f, 1f), 0.1f).SetLoops(2, LoopType.Yoyo).OnComplete(() =>
                {
                    upperTalent[order].transform.DOScale(new Vector3(1f, 1f, 1f), 0);
                    Timing.KillCoroutines("Potato");
                    potatoMeterText.text = (affinityTemp * 10).ToString("F0") + "%";
                    Timing.RunCoroutine(skipText(false), "Launching");
                });
            });
            yield return Timing.WaitForOneFrame;
        }

        /// <summary>
        /// Animates one talent slot. It picks the row and sound from the fill change and tweens the
        /// bar, marker and icon for 1 s while animatePotato counts. On completion it plays the
        /// slot's clip, pulses the icon, puts the next slot's icons and marker at this marker,
        /// stops the count and calls checkFeaturing(order + 1).
        /// </summary>
        IEnumerator<float> animateBar(int order)
        {
            // Sound
            if (fillAmount < fillTemp)
            {
                // if go down
                if (order > 0)
                {
                    // A drop after the first slot shows the lower-row icon with the falling sound;
                    // slot 0 always uses the upper row.
                    bottomTalent[order].gameObject.SetActive(true);
                    SoundEffect.Instance.PlaySound(matchmeterDown);
                }
                else
                {
                    upperTalent[order].gameObject.SetActive(true);
                    SoundEffect.Instance.PlaySound(matchmeterUp);
                }
            }
            else if (fillAmount == fillTemp)
            {
                // An unchanged fill keeps the previous slot's row, so a zero right after a drop
                // stays in the lower row.
                if (order > 0)
                {
                    if (upperTalent[order - 1].gameObject.activeInHierarchy)
                    {
                        upperTalent[order].gameObject.SetActive(true);
                        SoundEffect.Instance.PlaySound(matchmeterUp);
                    }
                    else
                    {
                        bottomTalent[order].gameObject.SetActive(true);
                        SoundEffect.Instance.PlaySound(matchmeterDown);
                    }
                }
                else
                {
                    upperTalent[order].gameObject.SetActive(true);
                    SoundEffect.Instance.PlaySound(matchmeterUp);
                }
            }
            else
            {
                upperTalent[order].gameObject.SetActive(true);
                SoundEffect.Instance.PlaySound(matchmeterUp);
            }
            // animation setting
            pointBar[order].gameObject.SetActive(true);
            // The width target and marker x use the same constants as Skip's instant placement.
            matchmeterImgtween = matchMeterImg.rectTransform.DOSizeDelta(new Vector2((float)(fillAmount * 735), matchMeterImg.rectTransform.sizeDelta.y), 1f);
            Timing.RunCoroutine(animatePotato(order), "Potato");
            pointbarTween = pointBar[order].DOAnchorPosX((float)(fillAmount * 726.6 + 75.3), 1f);
            if (order > 0)
            {
                // Each earlier slot with the same recorded fill is pushed 15 left in the chosen
                // row, and this icon's target moves 15 right, so icons sharing a point fan out.
                var tempTalent = upperTalent[order].gameObject.activeInHierarchy ? upperTalent : bottomTalent;
                var pointX = (float)(fillAmount * 726.6 + 75.3);
                for (int i = order - 1; i >= 0; i--)
                {
                    if (fillAmountTemp[i] == fillAmountTemp[order])
                    {
                        pointX = pointX + 15;
                        tempTalent[i].rectTransform.anchoredPosition = new Vector2(tempTalent[i].rectTransform.anchoredPosition.x - 15, tempTalent[i].rectTransform.anchoredPosition.y);
                    }
                }
                // Both handles point to the same tween, so Skip can kill it through either one.
                upperTalentTween = bottomtalentTween = tempTalent[order].rectTransform.DOAnchorPosX(pointX, 1f).OnComplete(() =>
                 {
                     SoundEffect.Instance.PlaySound((AudioClip)AudioHash[order.ToString()]);
                     // potatoMeter is set to this step's target, so the next count starts from
                     // here.
                     potatoMeter = fillAmount * 100;
                     upperTalentTween = bottomtalentTween = tempTalent[order].transform.DOScale(new Vector3(1.4f, 1.4f, 1f), 0.1f).SetLoops(2, LoopType.Yoyo).OnComplete(() =>
                     {
                         upperTalentTween = bottomtalentTween = tempTalent[order].transform.DOScale(new Vector3(1f, 1f, 1f), 0);
                         if (order + 1 < upperTalent.Length)
                         {
                             // The next slot starts at this marker's position, so its tween runs
                             // from here to its own fill.
                             upperTalent[order + 1].rectTransform.anchoredPosition = new Vector2(pointBar[order].anchoredPosition.x, upperTalent[order].rectTransform.anchoredPosition.y);
                             pointBar[order + 1].anchoredPosition = pointBar[order].anchoredPosition;
                         }

                         if (order + 1 < bottomTalent.Length)
                         {
                             bottomTalent[order + 1].rectTransform.anchoredPosition = new Vector2(pointBar[order].anchoredPosition.x, bottomTalent[order].rectTransform.anchoredPosition.y);
                         }
                         // The count is stopped and the percentage snapped to affinityTemp × 10
                         // before the next step starts its own count.
                         Timing.KillCoroutines("Potato");
                         potatoMeterText.text = (affinityTemp * 10).ToString("F0") + "%";
                         Timing.RunCoroutine(checkFeaturing(order + 1), "Launching");
                     });
                 });
            }
            else
            {
                upperTalentTween = upperTalent[order].rectTransform.DOAnchorPosX((float)(fillAmount * 726.6 + 75.3), 1f).OnComplete(() =>
                {
                    SoundEffect.Instance.PlaySound((AudioClip)AudioHash[order.ToString()]);
                    upperTalentTween = upperTalent[order].transform.DOScale(new Vector3(1.4f, 1.4f, 1f), 0.1f).SetLoops(2, LoopType.Yoyo).OnComplete(() =>
                    {
                        upperTalentTween = upperTalent[order].transform.DOScale(new Vector3(1f, 1f, 1f), 0);
                        // Stops the next-slot placement when slot 0 is the last upper slot.
                        if (order + 1 != upperTalent.Length)
                        {
                            upperTalent[order + 1].rectTransform.anchoredPosition = upperTalent[order].rectTransform.anchoredPosition;
                            bottomTalent[order + 1].rectTransform.anchoredPosition = new Vector2(upperTalent[order].rectTransform.anchoredPosition.x, bottomTalent[order].rectTransform.anchoredPosition.y);
                            pointBar[order + 1].anchoredPosition = pointBar[order].anchoredPosition;
                        }
                        Timing.KillCoroutines("Potato");
                        potatoMeterText.text = (affinityTemp * 10).ToString("F0") + "%";
                        Timing.RunCoroutine(checkFeaturing(order + 1), "Launching");
                    });
                });
            }
            yield return Timing.WaitForOneFrame;
        }

        /// <summary>
        /// Returns icons and markers to their start positions, hides the panels, empties the bar
        /// and zeroes the running values, then hides the view. Open resets fillAmountTemp; this
        /// method doesn't.
        /// </summary>
        public void Close()
        {
            for (int i = 0; i < bottomTalent.Length; i++)
                bottomTalent[i].rectTransform.anchoredPosition = new Vector3(75.3f, -113.2f, 0);

            for (int i = 0; i < upperTalent.Length; i++)
            {
                upperTalent[i].rectTransform.anchoredPosition = new Vector3(75.3f, -2.699997f, 0);
                pointBar[i].anchoredPosition = new Vector3(75.3f, pointBar[i].anchoredPosition.y, 0);
            }
            BacktoNormal(false);
            matchMeterImg.rectTransform.sizeDelta = new Vector2(0, matchMeterImg.rectTransform.sizeDelta.y);
            potatoMeter = 0;
            affinityTemp = 0;
            fillAmount = 0;
            gameObject.SetActive(false);
        }
    }
}
