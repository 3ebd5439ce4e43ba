/*
 * Profile screen for one talent. Initialize localizes the fixed labels and records the perk list's
 * starting height. Open creates a disposable bag; Close disposes it and returns the spawned
 * character to the object pool. ChangeTalent fills everything else from the talent and the
 * milestone table: evolution progress, the kind of next milestone, name, class, tier, level, a
 * live income readout, the current perk's description with coloured targets, a scaled character
 * portrait, and one TalentPerkItemView row per milestone.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Timers;
using Vexe.Runtime.Extensions;
using System.Linq;
using UniRx;
using Newtonsoft.Json.Linq;

namespace Belvovia
{
	public class TalentProfileView : SubMenuView
	{
		public InputField nameInput;

		public Text clasTxt;
		public Text tierTxt;
		public Text levelTxt;
		public Text perksTxt;
		public Text CurrentTierTxt;
		public Text nextTierTxt;
		public Text nextLevelTxt;
		public Text currentIncomeTxt;
		public Text NextMilestonetxt;
		public Text starRewardTxt;

		public Text titleTxt;
		public Text enterName;
		public Text incomeTitleText;
		public Text rebirthBtnTxt;
		public Text rebirthLockText;
		public Text currentLevelTitle;
		public Text bonusTrainingTitle;
		public Text perksTitle;

		/// <summary>
		/// OnProgress shows only while the talent is evolving; NoProgress shows otherwise.
		/// </summary>
		public GameObject OnProgress;
		public GameObject NoProgress;

		public Button previousBtn;
		public Button rebirthBtn;
		public Button disbandBtn;

		public Transform talentParent;
		/// <summary>
		/// Portrait spawned by ChangeTalent. Close destroys it through the object pool, so Close
		/// expects ChangeTalent to have run since Open.
		/// </summary>
		private Transform character;

		public UniRx.CompositeDisposable disposable;

		public Transform bonusGroup;

		/// <summary>
		/// Local Y of bonusGroup taken at Initialize. Each perk row gets it as the base position
		/// for moving the list.
		/// </summary>
		private float originalPosY;

		public override void Initialize()
		{
			base.Initialize();

			titleTxt.text = I2.Loc.LocalizationManager.GetTermTranslation("UI/MENU_ACADEMYPROFILE_TITLE");
			enterName.text = I2.Loc.LocalizationManager.GetTermTranslation("UI/MENU_ACADEMYPROFILE_NAMEINPUT");
			incomeTitleText.text = I2.Loc.LocalizationManager.GetTermTranslation("UI/MENU_ACADEMYPROFILE_INCOME");
			rebirthBtnTxt.text = I2.Loc.LocalizationManager.GetTermTranslation("UI/MENU_ACADEMYPROFILE_REBIRTH");
			// The lock message gets 1000, the same level the presenter uses to enable the rebirth
			// button.
			rebirthLockText.text = string.Format(I2.Loc.LocalizationManager.GetTermTranslation("UI/MENU_ACADEMYPROFILE_REBIRTHLOCK"),1000);
			currentLevelTitle.text = I2.Loc.LocalizationManager.GetTermTranslation("UI/MENU_ACADEMYPROFILE_CURRENTLEVELTITLE");
			bonusTrainingTitle.text = I2.Loc.LocalizationManager.GetTermTranslation("UI/MENU_ACADEMYPROFILE_CURRENTBONUSTRAINING");
			perksTitle.text = I2.Loc.LocalizationManager.GetTermTranslation("UI/MENU_ACADEMYPROFILE_PERKS");
			originalPosY = bonusGroup.transform.localPosition.y;

		}

		private PlayerPersistence playerPersistence { get { return PlayerPersistence.Instance; } }
		private TalentTablePresenter talentTablePresenter { get { return TalentTablePresenter.Instance; } }

		public override void Open()
		{
			// A new bag is made on each opening because Close disposes the previous one.
			this.disposable = new UniRx.CompositeDisposable();

			base.Open();
		}

		public override void Close()
		{
			if (!this.disposable.IsDisposed)
			{
				this.disposable.Dispose();
			}
			ObjectPoolController.Destroy(character.gameObject);
			
			base.Close();
		}

		public void ChangeTalent(Talent talent)
		{
			
			if(talent.status.Value == TalentStatus.EVOLVING)
			{
				OnProgress.SetActive(true);

				// The earned-perk count indexes the milestone table, so this entry is the talent's
				// next milestone. For example, with two perks TalentMilestone[2] decides between
				// the tier-to-tier labels and the training label.
				if(Database.TalentMilestone[talent.perkModelList.Count].perkTypes == PerkType.EVO)
				{
					CurrentTierTxt.text = string.Format(I2.Loc.LocalizationManager.GetTermTranslation("UI/MENU_ACADEMY_EVOLUTION_TIER"), talent.tier.Value.ToString());
					nextTierTxt.text = string.Format(I2.Loc.LocalizationManager.GetTermTranslation("UI/MENU_ACADEMY_EVOLUTION_TIER"), (talent.tier.Value + 1).ToString());
					nextTierTxt.gameObject.SetActive(true);
				}
				else
				{
					CurrentTierTxt.text = I2.Loc.LocalizationManager.GetTermTranslation("UI/MENU_ACADEMYPROFILE_TRAINING");
					nextTierTxt.gameObject.SetActive(false);
				}
				

				NoProgress.SetActive(false);
			}
			else
			{
				OnProgress.SetActive(false);
				NoProgress.SetActive(true);
			}

			// Same next-milestone lookup, used to title the next step as an evolution or as
			// training.
			if (Database.TalentMilestone[talent.perkModelList.Count].perkTypes == PerkType.EVO)
			{
				NextMilestonetxt.text = I2.Loc.LocalizationManager.GetTermTranslation("UI/MENU_ACADEMYPROFILE_NEXTEVOLUTION");
			}
			else
			{
				NextMilestonetxt.text = I2.Loc.LocalizationManager.GetTermTranslation("UI/MENU_ACADEMYPROFILE_NEXTTRAINING");
			}
			
			this.starRewardTxt.text = Database.World.rebirthStarReward.ToString();
			
			this.nameInput.text = talent.name.Value;
			
			this.clasTxt.text = talent.clas.Value;
			
			this.tierTxt.text = string.Format(I2.Loc.LocalizationManager.GetTermTranslation("UI/MENU_ACADEMY_EVOLUTION_TIER"), talent.tier.Value.ToString());
			
			this.levelTxt.text = talent.level.Value.ToString();

			// The subscription goes into talent.disposablesStateView, not this view's bag, so
			// whoever disposes the talent's bag ends it. Values under 1 show one decimal (0.46
			// becomes "0.5"); larger values go through Utility.ToAbbreviation.
			talent.income.Subscribe(income =>
			{
				if (income < 1)
				{
					currentIncomeTxt.text = income.ToString("F1");
				}
				else
				currentIncomeTxt.text = Utility.ToAbbreviation(income);
			}).AddTo(talent.disposablesStateView);

			
			// A perk description is built only when the tier is above 0; tier 0 shows the no-perks
			// text instead.
			if (talent.tier.Value > 0)
			{
				perksTxt.text = string.Empty;

				string _increment;
				string _target = string.Empty;
				var amount = talent.perkModel.amount;
				// Turns the multiplier into a rounded percentage. For example, 1.2 gives round(0.2
				// × 100) = 20, shown as "+20%"; 0.85 gives "-15%".
				amount = Math.Round(((float)((amount - 1) / 1) * 100));
				if (amount > 0)
				{
					_increment = "+" + amount + "%";
				}
				else
				{
					_increment = amount + "%";
				}
				
				// An empty or "all" first target, or an all-income perk, uses the untargeted
				// ability text, which takes only the percentage.
				if (talent.perkModel.targetID[0] == string.Empty || talent.perkModel.targetID[0] == "all" || talent.perkModel.type == PerkType.ALL_INCOME)
				{

					perksTxt.text = string.Format(I2.Loc.LocalizationManager.GetTermTranslation("Abilities/" + talent.perkModel.type), _increment);
				}

				else if (talent.perkModel.type == PerkType.TV_COST || talent.perkModel.type == PerkType.TV_INCOME || talent.perkModel.type == PerkType.TV_TIME)
				{
					// Targets are joined as "A, B and C": the first has no prefix, middle ones get
					// ", ", the last gets " and ", and each is uppercased inside a purple colour
					// tag. Here names come from the TV show with the matching G2U_ID.
					if (talent.perkModel.targetID.Length > 1)
					{
                        for (int i = 0; i < talent.perkModel.targetID.Length; i++)
                        {
							if(i == talent.perkModel.targetID.Length - 1)
							{
								_target += " and " + "<color=" + "purple" + ">" + Database.TVShow.ToList().Find(w => w.G2U_ID == talent.perkModel.targetID[i]).showName.ToUpper() + "</color>";
							}
							else if (i == 0)
							{
								_target = "<color=" + "purple" + ">" + Database.TVShow.ToList().Find(w => w.G2U_ID == talent.perkModel.targetID[i]).showName.ToUpper() + "</color>";
							}
							else
							{
								_target += ", " + "<color=" + "purple" + ">" + Database.TVShow.ToList().Find(w => w.G2U_ID == talent.perkModel.targetID[i]).showName.ToUpper() + "</color>";
							}

						}
					}
					else
					{
						_target = "<color=" + "purple" + ">" + Database.TVShow.ToList().Find(w => w.G2U_ID == talent.perkModel.targetID[0]).showName.ToUpper() + "</color>";
					}

					// The template takes the increment as {0} and the joined targets as {1}; the
					// trailing newline is appended after formatting.
					perksTxt.text = string.Format(I2.Loc.LocalizationManager.GetTermTranslation("Abilities Single/" + talent.perkModel.type), _increment, _target) + "\n";
				}
                else if (talent.perkModel.type == PerkType.GENRE_MULT)
                {
                    // Same joining as the TV case, with names taken from Database.Genre.
                    if (talent.perkModel.targetID.Length > 1)
                    {
                        for (int i = 0; i < talent.perkModel.targetID.Length; i++)
                        {
                            if (i == talent.perkModel.targetID.Length - 1)
                            {
                                _target += " and " + "<color=" + "purple" + ">" + Database.Genre.ToList().Find(w => w.G2U_ID == talent.perkModel.targetID[i]).genreName.ToUpper() + "</color>";
                            }
                            else if (i == 0)
                            {
                                _target = "<color=" + "purple" + ">" + Database.Genre.ToList().Find(w => w.G2U_ID == talent.perkModel.targetID[i]).genreName.ToUpper() + "</color>";
                            }
                            else
                            {
                                _target += ", " + "<color=" + "purple" + ">" + Database.Genre.ToList().Find(w => w.G2U_ID == talent.perkModel.targetID[i]).genreName.ToUpper() + "</color>";
                            }

                        }
                    }
                    else
                    {
                        _target = "<color=" + "purple" + ">" + Database.Genre.ToList().Find(w => w.G2U_ID == talent.perkModel.targetID[0]).genreName.ToUpper() + "</color>";
                    }

                    perksTxt.text = string.Format(I2.Loc.LocalizationManager.GetTermTranslation("Abilities Single/" + talent.perkModel.type), _increment, _target) + "\n";
                }
                else if (talent.perkModel.type == PerkType.TALENT_YIELD || talent.perkModel.type == PerkType.TALENT_COST)
                {
                    // Same joining, but class names come from localization terms under "Talent
                    // Class/".
                    if (talent.perkModel.targetID.Length > 1)
                    {
                        for (int i = 0; i < talent.perkModel.targetID.Length; i++)
                        {
                            if (i == talent.perkModel.targetID.Length - 1)
                            {
                                _target += " and " + "<color=" + "purple" + ">" + I2.Loc.LocalizationManager.GetTermTranslation("Talent Class/" + talent.perkModel.targetID[i]).ToUpper() + "</color>";
                            }
                            else if (i == 0)
                            {
                                _target = "<color=" + "purple" + ">" + I2.Loc.LocalizationManager.GetTermTranslation("Talent Class/" + talent.perkModel.targetID[i]).ToUpper() + "</color>";
                            }
                            else
                            {
                                _target += ", " + "<color=" + "purple" + ">" + I2.Loc.LocalizationManager.GetTermTranslation("Talent Class/" + talent.perkModel.targetID[i]).ToUpper() + "</color>";
                            }

                        }
                    }
                    else
                    {
                        _target = "<color=" + "purple" + ">" + I2.Loc.LocalizationManager.GetTermTranslation("Talent Class/" + talent.perkModel.targetID[0]).ToUpper() + "</color>";
                    }

                    perksTxt.text = string.Format(I2.Loc.LocalizationManager.GetTermTranslation("Abilities Single/" + talent.perkModel.type), _increment, _target) + "\n";
                }
            }
			else
			{
				this.perksTxt.text = I2.Loc.LocalizationManager.GetTermTranslation("UI/MENU_ACADEMYPROFILE_NOPERKS");
			}

			// The portrait is parented under talentParent, centred and scaled by 4; two model ids
			// get a fixed leftward offset.
			character = Utility.InstantiateCharacterCanvas(talent.model).transform;
			character.SetParent(talentParent);
			character.localPosition = new Vector3(-0, 0, 0);
			if(talent.model.G2U_ID == "talent_015")
			{
				character.localPosition = new Vector3(-52, 0, 0);
			}
			else if (talent.model.G2U_ID == "talent_025")
			{
				character.localPosition = new Vector3(-93, 0, 0);
			}
			character.localScale = new Vector3(4, 4, 4);

			// At or past the last milestone's level cap the max label is shown. Otherwise the next
			// cap comes from the milestone at index perkModelList.Count.
			if(talent.level.Value >= Database.TalentMilestone.Last().levelCap)
			{
				this.nextLevelTxt.text = I2.Loc.LocalizationManager.GetTermTranslation("UI/MENU_ACADEMYPROFILE_MAXMILESTONE");
			}
			else
			{
				this.nextLevelTxt.text = Database.TalentMilestone[talent.perkModelList.Count].levelCap.ToString();
			}

			// bonusGroup needs one child with a TalentPerkItemView for each milestone; child i
			// shows milestone i.
			for (int i = 0; i < Database.TalentMilestone.Count; i++)
			{

				bonusGroup.GetChild(i).GetComponent<TalentPerkItemView>().Initialize(talent,i,originalPosY);
				

			}

		}



	}
}
