/*
 * View for the trophy table. Initialize finds the director level that unlocks "Trophy" and fills
 * localized titles. Open refreshes the cost and shows the trophy list, income and item views only
 * when the trophy unlock is saved. Item views go under itemViewList at sibling index 2, and
 * lockPrestige toggles the prestige button by level.
 */
namespace Belvovia
{
	using UnityEngine;
	using UnityEngine.UI;
	using System;
	using System.Collections.Generic;

	public class TrophyTableView :SubMenuView
	{
		[Header("----Trophy Table Properties----")]
		public List<TrophyItemView> views = new List<TrophyItemView>();
		[Header ("----Masking Tutorial----")]
		public Text tutorialLevelPrestigeText,tutorialProminenceTitle,tutorialRewardTitle,tutorialNextMilestoneTitle,tutorialLevelTitle,tutorialNextLevelText,tutorialLevelText;
		public TrophyItemView ItemView1;
		public TrophyItemView ItemView2;
		public Transform itemViewList;
		public GameObject trophyList;
		public GameObject AnimTrophy;
		public Text goldenTicketTxt, costTxt;
		public Text TitleText, milestoneTitle,rewardTitle,levelTitle,nextMilestoneTitle, exchangeBtnText,prominenceLevelText,prominenceText,milestoneLevelTxt,milestoneMultiplierTxt;
		public Text nextMilestoneLevelTxt, nextMilestoneMultiplierTxt;
		public Text exchangeTrophyDesc, exchangeTrophyTitle, trophyCollectionTitle;
		public Button BuyBtn, prestigeBtn;
		public GameObject  prestigeLocked, prestigeUnlocked;
		public Text minimumPrestigeTxt;
		/// <summary>
		/// Level from the first director level whose unlocks contain "Trophy"; used by lockPrestige
		/// and the locked prestige text.
		/// </summary>
		int minimumLevelPrestige;
		public Animator UnlockTrophyAnim;
		public Text trophyEffectText;
		float goldenTicketPos = 400;
		////////PUBLIC FUNCTION
		public override void Initialize()
		{
			gameObject.SetActive(true);

			// Requires a DirectorLevel entry whose unlocks contain "Trophy"; the first such entry
			// in list order supplies the level.
			minimumLevelPrestige = Array.Find (Database.DirectorLevel.ToArray (), delegate(DirectorLevelModel w) {
				return w.unlocks.Contains("Trophy"); 
			}).level; 
			// Fetch Text
			TitleText.text = I2.Loc.LocalizationManager.GetTermTranslation("UI/MENU_TROPHY_TITLE");
			milestoneTitle.text =  I2.Loc.LocalizationManager.GetTermTranslation("UI/MENU_TROPHY_MILESTONE");
			tutorialLevelTitle.text =  levelTitle.text =  I2.Loc.LocalizationManager.GetTermTranslation("UI/MENU_TROPHY_LEVEL");
			tutorialNextMilestoneTitle.text = nextMilestoneTitle.text =  I2.Loc.LocalizationManager.GetTermTranslation("UI/MENU_TROPHY_NEXTMILESTONE");
			tutorialRewardTitle.text = rewardTitle.text = I2.Loc.LocalizationManager.GetTermTranslation("UI/MENU_TROPHY_REWARD");
			exchangeBtnText.text = I2.Loc.LocalizationManager.GetTermTranslation("UI/MENU_TROPHY_EXCHANGETROPHY");
			// The locked-prestige term is used as a format string filled with
			// minimumLevelPrestige.
			tutorialLevelPrestigeText.text=prominenceLevelText.text = String.Format( I2.Loc.LocalizationManager.GetTermTranslation("UI/MENU_TROPHY_PRESTIGEBUTTONLOCKED"),minimumLevelPrestige);
			tutorialProminenceTitle.text =	prominenceText.text= I2.Loc.LocalizationManager.GetTermTranslation("UI/MENU_TROPHY_PRESTIGEBUTTONUNLOCKED");
			exchangeTrophyDesc.text = I2.Loc.LocalizationManager.GetTermTranslation("UI/MENU_TROPHY_TROPHYEXCHANGEDESCRIPTION");
			exchangeTrophyTitle.text = I2.Loc.LocalizationManager.GetTermTranslation("UI/MENU_TROPHY_TROPHYEXCHANGETITLE");
			trophyCollectionTitle.text =  I2.Loc.LocalizationManager.GetTermTranslation("UI/MENU_TROPHY_TROPHYCOLLECTION");
			AnimTrophy.gameObject.SetActive(false);
		}

		public override void Open()
		{
			base.Open();

			// Reads the cost through the presenter singleton, so a TrophyTablePresenter must
			// exist.
			costTxt.text = Utility.ToAbbreviation(TrophyTablePresenter.Instance.GetCostAmount);

			// Reloads the trophy unlock flag before it is checked below.
			UnlockPersistence.Instance.LoadTrophy();

			if (UnlockPersistence.Trophy)
			{
				trophyList.SetActive(true);

				// Shows the last value from CalculateIncomeGoldenTicket without recomputing it.
				goldenTicketTxt.text = Utility.ToAbbreviation(TrophyTablePresenter.incomeGoldenTicket);

				for (int i = 0; i < views.Count; i++)
				{
					views[i].Open();
				}
			}
			else
			{
                trophyList.SetActive(false);
			}
		}

		public override void Close()
		{
			base.Close();

			for (int i =0; i < views.Count; i++)
			{
				views [i].Close();
			}
		}

		public void AddView(TrophyItemView view, TrophyModel trophy)
		{
			views.Add (view);
			// worldPositionStays is false, so the item keeps its local layout. Index 2 puts the
			// newest item ahead of earlier ones, after the list's first two children.
			view.transform.SetParent(itemViewList, false);
			view.transform.SetSiblingIndex(2);
			view.trophyModel = trophy;
		}
		public void lockPrestige(int level)
		{
			// Below the unlock level the button is disabled and the locked panel shows the
			// required level; at or above it, the unlocked panel shows.
			if (level < minimumLevelPrestige) {
				prestigeBtn.interactable = false;
				prestigeLocked.SetActive (true);
				prestigeUnlocked.SetActive (false);
				minimumPrestigeTxt.text = "LEVEL " + minimumLevelPrestige;
			} else {
				prestigeBtn.interactable = true;
				prestigeLocked.SetActive (false);
				prestigeUnlocked.SetActive (true);
			}
		}

		public void GotoGoldenTicket()
		{
			// Changes only the list's local Y, to 400, and keeps X and Z.
			itemViewList.localPosition = new Vector3(itemViewList.localPosition.x, goldenTicketPos, itemViewList.localPosition.z);
		}
	}
}
