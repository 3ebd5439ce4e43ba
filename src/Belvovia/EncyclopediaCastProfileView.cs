/*
 * Renders one talent's profile: localized class, tier, story, stat requirements, a perk sentence,
 * a pooled character instance and an evolution tree of up to four earlier and four later talents.
 * ChangeTalent does all of the rendering, and Open calls it before showing the panel and sliding
 * it in. Character objects are taken through Utility and handed back to ObjectPoolController, both
 * when a new talent is shown and on Close. Tree icons are grayed out for talents that are not in
 * TalentPersistence.SavedOpenedTalent.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Linq;
using DG.Tweening;

namespace Belvovia
{
    public class EncyclopediaCastProfileView : MonoBehaviour
    {
        public Text TalentClass;
        public Text TalentTier;
        public Text TalentDesc;

        public Text TalentPerk;
        public Text phyRequire;
        public Text chaRequire;
        public Text actRequire;

        public Button PreviousBtn;

        public Text evolveTreeTitle;

        public Text storyTitle;
        public Text perksTitle;
        public Text requirementTitle;
        public Text phyTitle;
        public Text chaTitle;
        public Text actTitle;

        public Transform talentParent;

        /// <summary>
        /// The character currently displayed; it is returned to the pool before a replacement is
        /// created and again on Close.
        /// </summary>
        Transform character;

        public Image[] prevEvoImg;
        public Image currentEvoImg;
        public Image[] nextEvoImg;
        /// <summary>
        /// The tree loops index slots 0 to 3 of prevEvoImg, nextEvoImg, prevBranch and nextBranch,
        /// so each of these needs at least four elements.
        /// </summary>
        public GameObject[] prevBranch = new GameObject[4];
        public GameObject[] nextBranch = new GameObject[4];
        public GameObject[] prevCover = new GameObject[4];
        public GameObject[] nextCover = new GameObject[4];
        public Sprite[] stars;
        public Transform evoTreePositioning;
        public Material grayMat;

        /// <summary>
        /// Titles that never change are set once here, and the panel starts hidden; texts that
        /// depend on the talent are written by ChangeTalent.
        /// </summary>
        public void Initialize()
        {
            gameObject.SetActive(false);
            evolveTreeTitle.text = I2.Loc.LocalizationManager.GetTermTranslation("UI/SIDEPANEL_ENCYCLOPEDIAPROFILE_EVOLVETREE");
            storyTitle.text = I2.Loc.LocalizationManager.GetTermTranslation("UI/SIDEPANEL_ENCYCLOPEDIAPROFILE_STORY");
            perksTitle.text = I2.Loc.LocalizationManager.GetTermTranslation("UI/SIDEPANEL_ENCYCLOPEDIAPROFILE_PERKS");
            requirementTitle.text = I2.Loc.LocalizationManager.GetTermTranslation("UI/SIDEPANEL_ENCYCLOPEDIAPROFILE_REQUIREMENT_TITLE");
            phyTitle.text = I2.Loc.LocalizationManager.GetTermTranslation("Extra/PHYSICAL");
            actTitle.text = I2.Loc.LocalizationManager.GetTermTranslation("Extra/ACTING");
            chaTitle.text = I2.Loc.LocalizationManager.GetTermTranslation("Extra/CHARISMA");
        }

        public void Open(TalentsModel model)
        {
            ChangeTalent(model);

            gameObject.SetActive(true);
            // This slide tween is not kept, so it is never killed by a later call.
            GetComponent<RectTransform>().DOAnchorPosX(0, 0.3f);
        }

        public void Close()
        {
            // Only the character is handed back; the panel stays active and in place.
            if(character != null)
            {
                ObjectPoolController.Destroy(character.gameObject);
            }
        }

        public void ChangeTalent(TalentsModel model)
        {
            TalentClass.text = I2.Loc.LocalizationManager.GetTermTranslation("Talent Class/" + model.G2U_ID).ToUpper();
            TalentTier.text = string.Format(I2.Loc.LocalizationManager.GetTermTranslation("UI/SIDEPANEL_ENCYCLOPEDIA_TIER"), model.tier);
            TalentDesc.text = I2.Loc.LocalizationManager.GetTermTranslation("Talent Desc/" + model.G2U_ID);

            // A requirement of 0 shows the localized "any" term. Any other value is written after
            // "≥  ", so reqPHY 12 shows "≥  12". The same rule is used for CHA and ACT.
            if(model.reqPHY == 0)
            {
                phyRequire.text = I2.Loc.LocalizationManager.GetTermTranslation("Extra/ANY");
            }
            else
            {
                phyRequire.text = "≥  " + model.reqPHY;
            }

            if(model.reqCHA == 0)
            {
                chaRequire.text = I2.Loc.LocalizationManager.GetTermTranslation("Extra/ANY");
            }
            else
            {
                chaRequire.text = "≥  " + model.reqCHA;
            }

            if(model.reqACT == 0)
            {
                actRequire.text = I2.Loc.LocalizationManager.GetTermTranslation("Extra/ANY");
            }
            else
            {
                actRequire.text = "≥  " + model.reqACT;
            }

            currentEvoImg.sprite = Utility.GetIcon("Icon/Talent/" + model.G2U_ID);

            // perkAmount is treated as a multiplier turned into a percent change: 1.25 gives 25
            // and "+25%", 0.9 gives -10 and "-10%", and 1 gives "0%". G15 keeps up to fifteen
            // significant digits, so a double such as -9.999999999999998 prints as -10.
            var newPerk = (model.perkAmount - 1) / 1 * 100;
            var perkPercent = "";
            if(newPerk > 0)
            {
                perkPercent = "+" + newPerk.ToString("G15") + "%";
            }
            else
            {
                perkPercent = newPerk.ToString("G15") + "%";
            }

            // Only talents above tier 0 get a perk sentence; tier 0 shows the no-perks term.
            if(model.tier > 0)
            {
                TalentPerk.text = string.Empty;
                var text = string.Empty;
                // A perk with no specific target uses the "Abilities/" term with only the percent.
                // Targeted perk types use "Abilities Single/" with the percent and a target list.
                // A perk type that matches none of these branches leaves the text empty.
                if(model.perkTargetID[0] == string.Empty || model.perkTargetID[0] == "all" || model.perkType == PerkType.ALL_INCOME)
                {
                    TalentPerk.text = string.Format(I2.Loc.LocalizationManager.GetTermTranslation("Abilities/" + model.perkType), perkPercent);
                }
                else if(model.perkType == PerkType.TV_COST || model.perkType == PerkType.TV_REVENUE || model.perkType == PerkType.TV_TIME)
                {
                    // Builds a list of names: the first name stands alone, middle names follow ",
                    // " and the last follows " and ". Targets A, B and C give "A, B and C", and
                    // two targets give "A and B". Each name is upper-cased and wrapped in a purple
                    // color tag.
                    if(model.perkTargetID.Length > 1)
                    {
                        for(var i = 0; i < model.perkTargetID.Length; i++)
                        {
                            if(i == model.perkTargetID.Length - 1)
                            {
                                // Each target ID must exist in Database.TVShow because the
                                // showName of the match is read directly. The database is copied
                                // to an array for every lookup.
                                text += " and <color=purple>" + Array.Find(Database.TVShow.ToArray(), (TVShowModel w) => w.G2U_ID == model.perkTargetID[i]).showName.ToUpper() + "</color>";
                            }
                            else if(i == 0)
                            {
                                text = "<color=purple>" + Array.Find(Database.TVShow.ToArray(), (TVShowModel w) => w.G2U_ID == model.perkTargetID[i]).showName.ToUpper() + "</color>";
                            }
                            else
                            {
                                text += ", <color=purple>" + Array.Find(Database.TVShow.ToArray(), (TVShowModel w) => w.G2U_ID == model.perkTargetID[i]).showName.ToUpper() + "</color>";
                            }
                        }
                    }
                    else
                    {
                        text = "<color=purple>" + Array.Find(Database.TVShow.ToArray(), (TVShowModel w) => w.G2U_ID == model.perkTargetID[0]).showName.ToUpper() + "</color>";
                    }

                    // The perk text was emptied above, so this appends a single line ending in a
                    // newline.
                    TalentPerk.text += string.Format(I2.Loc.LocalizationManager.GetTermTranslation("Abilities Single/" + model.perkType), perkPercent, text) + "\n";
                }
                else if(model.perkType == PerkType.GENRE_MULT)
                {
                    // Same list rule as for TV shows, but names come from the genreName of the
                    // matching entry in Database.Genre.
                    if(model.perkTargetID.Length > 1)
                    {
                        for(var i = 0; i < model.perkTargetID.Length; i++)
                        {
                            if(i == model.perkTargetID.Length - 1)
                            {
                                text += " and <color=purple>" + Array.Find(Database.Genre.ToArray(), (GenreModel w) => w.G2U_ID == model.perkTargetID[i]).genreName.ToUpper() + "</color>";
                            }
                            else if(i == 0)
                            {
                                text = "<color=purple>" + Array.Find(Database.Genre.ToArray(), (GenreModel w) => w.G2U_ID == model.perkTargetID[i]).genreName.ToUpper() + "</color>";
                            }
                            else
                            {
                                text += ", <color=purple>" + Array.Find(Database.Genre.ToArray(), (GenreModel w) => w.G2U_ID == model.perkTargetID[i]).genreName.ToUpper() + "</color>";
                            }
                        }
                    }
                    else
                    {
                        text = "<color=purple>" + Array.Find(Database.Genre.ToArray(), (GenreModel w) => w.G2U_ID == model.perkTargetID[0]).genreName.ToUpper() + "</color>";
                    }

                    TalentPerk.text += string.Format(I2.Loc.LocalizationManager.GetTermTranslation("Abilities Single/" + model.perkType), perkPercent, text) + "\n";
                }
                else if(model.perkType == PerkType.TALENT_YIELD || model.perkType == PerkType.TALENT_COST)
                {
                    // Talent targets are named by their localized class term rather than by a
                    // database lookup, so no database match is required.
                    if(model.perkTargetID.Length > 1)
                    {
                        for(var i = 0; i < model.perkTargetID.Length; i++)
                        {
                            if(i == model.perkTargetID.Length - 1)
                            {
                                text += " and <color=purple>" + I2.Loc.LocalizationManager.GetTermTranslation("Talent Class/" + model.perkTargetID[i]).ToUpper() + "</color>";
                            }
                            else if(i == 0)
                            {
                                text = "<color=purple>" + I2.Loc.LocalizationManager.GetTermTranslation("Talent Class/" + model.perkTargetID[i]).ToUpper() + "</color>";
                            }
                            else
                            {
                                text += ", <color=purple>" + I2.Loc.LocalizationManager.GetTermTranslation("Talent Class/" + model.perkTargetID[i]).ToUpper() + "</color>";
                            }
                        }
                    }
                    else
                    {
                        text = "<color=purple>" + I2.Loc.LocalizationManager.GetTermTranslation("Talent Class/" + model.perkTargetID[0]).ToUpper() + "</color>";
                    }

                    TalentPerk.text += string.Format(I2.Loc.LocalizationManager.GetTermTranslation("Abilities Single/" + model.perkType), perkPercent, text) + "\n";
                }
            }
            else
            {
                TalentPerk.text = I2.Loc.LocalizationManager.GetTermTranslation("UI/MENU_ACADEMYPROFILE_NOPERKS");
            }


            // The previous character and anything else left under talentParent go back to the
            // pool, so only the new character is displayed.
            if(character != null)
            {
                ObjectPoolController.Destroy(character.gameObject);
            }

            if(talentParent.childCount > 0)
            {
                foreach(Transform child in talentParent)
                {
                    ObjectPoolController.Destroy(child.gameObject);
                }
            }

            character = Utility.InstantiateCharacter(model).transform;
            character.GetComponent<MeshRenderer>().sortingOrder = 2;
            // Position and scale are set after parenting, so they are local to talentParent
            // whatever world position the instance had.
            character.SetParent(talentParent);
            character.localPosition = new Vector3(0, -165, -100);
            character.localScale = new Vector3(384, 384, 1);

            // Slot i is shown only if the talent has more than i devolutions. Each filled slot
            // turns off the branch of the slot before it, so only the last filled slot keeps its
            // branch. With two devolutions, images 0 and 1 are on, branch 1 is on and branch 0 is
            // off, and slots 2 and 3 are hidden.
            for(var i = 0; i < 4; i++)
            {
                if(model.devolutions.Length > i)
                {
                    prevEvoImg[i].gameObject.SetActive(true);
                    prevEvoImg[i].sprite = Utility.GetIcon("Icon/Talent/" + model.devolutions[i]);
                    prevBranch[i].SetActive(true);
                    if(i > 0)
                    {
                        prevBranch[i - 1].SetActive(false);
                    }

                    // Each devolution ID must exist in Database.Talents because the found index is
                    // used directly. Opened talents get no material, which leaves the default
                    // look, and all others get grayMat.
                    var data = Database.Talents[Array.FindIndex(Database.Talents.ToArray(), (TalentsModel w) => w.G2U_ID == model.devolutions[i])];

                    if(TalentPersistence.SavedOpenedTalent.Contains(data))
                    {
                        prevEvoImg[i].material = null;
                    }
                    else
                    {
                        prevEvoImg[i].material = grayMat;
                    }
                }
                else
                {
                    prevBranch[i].SetActive(false);
                    prevEvoImg[i].gameObject.SetActive(false);
                }
            }

            // Mirrors the devolution loop for later stages, using the same slot and branch rules.
            for(var i = 0; i < 4; i++)
            {
                if(model.evolutions.Length > i)
                {
                    nextEvoImg[i].gameObject.SetActive(true);
                    nextEvoImg[i].sprite = Utility.GetIcon("Icon/Talent/" + model.evolutions[i]);
                    nextBranch[i].SetActive(true);
                    if(i > 0)
                    {
                        nextBranch[i - 1].SetActive(false);
                    }

                    var dat = Database.Talents[Array.FindIndex(Database.Talents.ToArray(), (TalentsModel w) => w.G2U_ID == model.evolutions[i])];
                    if(TalentPersistence.SavedOpenedTalent.Contains(dat))
                    {
                        nextEvoImg[i].material = null;
                    }
                    else
                    {
                        nextEvoImg[i].material = grayMat;
                    }
                }
                else
                {
                    nextBranch[i].SetActive(false);
                    nextEvoImg[i].gameObject.SetActive(false);
                }
            }

            // Tier 3 and above shifts the tree by +101, tier 0 shifts it by -101, and tiers 1 and
            // 2 keep it centered.
            if(model.tier >= 3)
            {
                evoTreePositioning.localPosition = new Vector3(+101, 0, 0);
            }
            else if(model.tier == 0)
            {
                evoTreePositioning.localPosition = new Vector3(-101, 0, 0);
            }
            else
            {
                evoTreePositioning.localPosition = new Vector3(0, 0, 0);
            }
        }
    }
}
