/*
 * Shows the evolution popup for a talent. Open fills in localized texts, requirement values, a
 * perk sentence, a character canvas and one icon per next evolution, then starts the PopUp
 * coroutine under the tag "popup" to reveal the content objects one at a time. skip kills that
 * coroutine and BacktoNormal shows everything at once, while Close hides the view again and
 * returns the character to the pool. Initialize must run first so the popup starts hidden with its
 * titles set. During the tutorial the skip button stays hidden and the last reveal step is handed
 * to evoTutor.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using DG.Tweening;
using MovementEffects;

namespace Belvovia.PopUp
{
	public class EvolveView : MonoBehaviour
	{
		public EvolveTutorialPresenter evoTutor;
		public Text clasTxt, descTxt, perksTxt, nameTxt, tierTxt, starRewardTxts, nextEvo, actRequire, phyRequire, chaRequire;
		public Button shareBtn, okBtn, skipBtn;
		public Text evolveTitle, difficultyTitle, nextEvoInfoTitle, newDiscoveryTitle, perksTitle, claimTitle, requirementTitle, actTitle, phyTitle, chaTitle;
		public Transform talentParent;
		/// <summary>
		/// Character canvas created by Open and released by Close; Close expects Open to have set
		/// it.
		/// </summary>
		Transform character;
		public Image[] nextEvoImg;
		public GameObject DiscoverReward;
		public Sprite[] stars;
		/// <summary>
		/// Sections revealed in order by PopUp; the last element is shown separately by PopUplast.
		/// </summary>
		public GameObject[] popupContent;
		/// <summary>
		/// Total reveal time, split evenly over every content object and evolution image.
		/// </summary>
		public float PopUpDuration;

		TalentsModel model;
		public Color defaultColor;
		public Material grayscaleMat;

		[Header ("Tutorial")]
		public Image maskingPanel;


		/// <summary>
		/// Hides every section, writes the localized fixed titles and leaves the view inactive
		/// until Open is called.
		/// </summary>
		public void Initialize ()
		{
			BacktoNormal (false);

			evolveTitle.text = I2.Loc.LocalizationManager.GetTermTranslation ("UI/POPUP_EVOLVE_EVOLVE");
			difficultyTitle.text = I2.Loc.LocalizationManager.GetTermTranslation ("UI/POPUP_EVOLVE_DIFFICULTY");
			nextEvoInfoTitle.text = I2.Loc.LocalizationManager.GetTermTranslation ("UI/POPUP_EVOLVE_NEXTEVOLUTION_INFO");
			newDiscoveryTitle.text = I2.Loc.LocalizationManager.GetTermTranslation ("UI/POPUP_EVOLVE_NEWDISCOVERY");
			perksTitle.text = I2.Loc.LocalizationManager.GetTermTranslation ("UI/POPUP_EVOLVE_PERKS_TITLE");
			claimTitle.text = I2.Loc.LocalizationManager.GetTermTranslation ("Extra/CLAIM");
			phyTitle.text = I2.Loc.LocalizationManager.GetTermTranslation ("Extra/PHYSICAL");
			actTitle.text = I2.Loc.LocalizationManager.GetTermTranslation ("Extra/ACTING");
			chaTitle.text = I2.Loc.LocalizationManager.GetTermTranslation ("Extra/CHARISMA");
			gameObject.SetActive (false);
		}

		public void Open (Talent talent)
		{
			model = talent.model;

			// The reward badge is shown only for a positive star point count, with a plus sign in
			// front.
			if (TalentPersistence.Instance.starPoint > 0) {
				starRewardTxts.text = "+" + TalentPersistence.Instance.starPoint;
				DiscoverReward.SetActive (true);
			} else {
				DiscoverReward.SetActive (false);
			}
			gameObject.SetActive (true);
			clasTxt.text = I2.Loc.LocalizationManager.GetTermTranslation ("Talent Class/" + model.G2U_ID);
			tierTxt.text = string.Format (I2.Loc.LocalizationManager.GetTermTranslation ("UI/POPUP_EVOLVE_TIER"), model.tier.ToString ());
			descTxt.text = I2.Loc.LocalizationManager.GetTermTranslation ("Talent Desc/" + model.G2U_ID);

			// A requirement of zero means no minimum and shows the localized ANY text; otherwise a
			// value of 30 shows as "≥  30". The same rule applies to charisma and acting below.
			if (model.reqPHY == 0)
				phyRequire.text = I2.Loc.LocalizationManager.GetTermTranslation ("Extra/ANY");
			else
				phyRequire.text = "≥  " + model.reqPHY;
			
			if (model.reqCHA == 0)
				chaRequire.text = I2.Loc.LocalizationManager.GetTermTranslation ("Extra/ANY");
			else
				chaRequire.text = "≥  " + model.reqCHA;
			
			if (model.reqACT == 0)
				actRequire.text = I2.Loc.LocalizationManager.GetTermTranslation ("Extra/ANY");
			else
				actRequire.text = "≥  " + model.reqACT;

			// Turns the perk multiplier into a signed percent, its distance from 1 times 100 and
			// rounded, so a perkAmount of 1.25 gives 25 and 0.9 gives -10.
			double percentage = System.Math.Round ((float)((model.perkAmount - 1) / 1) * 100f);

			string percentageText;
			// Only positive values get a plus sign; zero and negatives print as they are, e.g.
			// "0%" or "-10%".
			if (percentage > 0)
				percentageText = "+" + percentage + "%";
			else
				percentageText = percentage + "%";
			
			perksTxt.text = string.Empty; 
			string traitsText = string.Empty;
			// Perks with no specific target, an all-income perk or an "all" target use the general
			// ability text with just the percent. Perk types not matched by any branch below leave
			// the perk text empty.
			if (model.perkTargetID[0] == string.Empty || model.perkType == PerkType.ALL_INCOME || model.perkTargetID[0] == "all") {
				perksTxt.text = string.Format (I2.Loc.LocalizationManager.GetTermTranslation ("Abilities/" + model.perkType), percentageText);

			} else if (model.perkType == PerkType.TV_COST || model.perkType == PerkType.TV_INCOME || model.perkType == PerkType.TV_TIME) {

				// Target names are joined as a list: for targets A, B, C, index 0 sets "A", index
				// 1 appends ", B" and the last appends " and C", each wrapped in purple color
				// tags.
				if (model.perkTargetID.Length > 1) {
					for (int j = 0; j < model.perkTargetID.Length; j++) {

						if (j == model.perkTargetID.Length - 1) {
							// Looks up the show whose ID matches the target to get its display
							// name in upper case.
							traitsText += " and <color=purple>" + System.Array.Find (Database.TVShow.ToArray (), (h) => {
								return h.G2U_ID == model.perkTargetID [j];
							}).showName.ToUpper () + "</color>";
						} else if (j == 0) {
							traitsText = "<color=purple>" + System.Array.Find (Database.TVShow.ToArray (), (h) => {
								return h.G2U_ID == model.perkTargetID [j];
							}).showName.ToUpper () + "</color>";
						} else {
							traitsText += ", <color=purple>" + System.Array.Find (Database.TVShow.ToArray (), (h) => {
								return h.G2U_ID == model.perkTargetID [j];
							}).showName.ToUpper () + "</color>";
						}
					}
				} else {
					traitsText = "<color=purple>" + System.Array.Find (Database.TVShow.ToArray (), (h) => {
						return h.G2U_ID == model.perkTargetID [0];
					}).showName.ToUpper () + "</color>";

				}
				// The single-target template takes the percent as argument 0 and the joined names
				// as argument 1.
				perksTxt.text += string.Format (I2.Loc.LocalizationManager.GetTermTranslation ("Abilities Single/" + model.perkType), percentageText, traitsText) + "\n";

			} else if (model.perkType == PerkType.GENRE_MULT) {
				// Same joining as the TV branch, but names come from the genre table.
				if (model.perkTargetID.Length > 1) {
					for (int j = 0; j < model.perkTargetID.Length; j++) {

						if (j == model.perkTargetID.Length - 1) {
							traitsText += " and <color=purple>" + System.Array.Find (Database.Genre.ToArray (), (h) => {
								return h.G2U_ID == model.perkTargetID [j];
							}).genreName.ToUpper () + "</color>";
						} else if (j == 0) {
							traitsText = "<color=purple>" + System.Array.Find (Database.Genre.ToArray (), (h) => {
								return h.G2U_ID == model.perkTargetID [j];
							}).genreName.ToUpper () + "</color>";
						} else {
							traitsText += ", <color=purple>" + System.Array.Find (Database.Genre.ToArray (), (h) => {
								return h.G2U_ID == model.perkTargetID [j];
							}).genreName.ToUpper () + "</color>";
						}
					}
				} else {
					traitsText = "<color=purple>" + System.Array.Find (Database.Genre.ToArray (), (h) => {
						return h.G2U_ID == model.perkTargetID [0];
					}).genreName.ToUpper () + "</color>";
				}

				perksTxt.text += string.Format (I2.Loc.LocalizationManager.GetTermTranslation ("Abilities Single/" + model.perkType), percentageText, traitsText) + "\n";

			} else if (model.perkType == PerkType.TALENT_YIELD || model.perkType == PerkType.TALENT_COST) {

				// Talent perks name their targets through the localized talent class term instead
				// of a database lookup.
				if (model.perkTargetID.Length > 1) {
					for (int j = 0; j < model.perkTargetID.Length; j++) {

						if (j == model.perkTargetID.Length - 1) {
							traitsText += " and <color=purple>" + I2.Loc.LocalizationManager.GetTermTranslation ("Talent Class/" + model.perkTargetID [j]).ToUpper () + "</color>";
						} else if (j == 0) {
							traitsText = "<color=purple>" + I2.Loc.LocalizationManager.GetTermTranslation ("Talent Class/" + model.perkTargetID [j]).ToUpper () + "</color>";
						} else {
							traitsText += ", <color=purple>" + I2.Loc.LocalizationManager.GetTermTranslation ("Talent Class/" + model.perkTargetID [j]).ToUpper () + "</color>";
						}
					}
				}
				else
				{
					traitsText = "<color=purple>" + I2.Loc.LocalizationManager.GetTermTranslation ("Talent Class/" + model.perkTargetID [0]).ToUpper () + "</color>";
				}

				perksTxt.text += string.Format (I2.Loc.LocalizationManager.GetTermTranslation ("Abilities Single/" + model.perkType), percentageText, traitsText) + "\n";

			}

			// Placed under talentParent at a fixed offset and 4x scale; Close returns this object
			// to the pool.
			character = Utility.InstantiateCharacterCanvas (model);
			character.SetParent (talentParent);
			character.localPosition = new Vector3 (0, -105f, -100f);
			character.localScale = new Vector3 (4f, 4f, 4f);

			// Skip is offered only outside the tutorial, where the tutorial presenter drives the
			// final step.
			if (!evoTutor.tutorial ()) {
				skipBtn.gameObject.SetActive (true);
			} else {
				skipBtn.gameObject.SetActive (false);
			}

			// Each icon starts hidden so PopUp can reveal it later. A slot with a matching
			// evolution gets its icon and has its parent shown; extra slots get their parent
			// hidden.
			for (int i = 0; i < nextEvoImg.Length; i++) {
				nextEvoImg [i].gameObject.SetActive (false);
				if (model.evolutions.Length > i) {
					nextEvoImg [i].transform.parent.gameObject.SetActive (true);
					nextEvoImg [i].sprite = Utility.GetIcon ("Icon/Talent/" + model.evolutions [i]);
					int evoIndex = System.Array.FindIndex (Database.Talents.ToArray (), (h) => { return h.G2U_ID == model.evolutions [i]; });
					TalentsModel evoTalent = Database.Talents [evoIndex];
					// Evolutions already opened show in color, unopened ones get the grayscale
					// material.
					if (TalentPersistence.SavedOpenedTalent.Contains (evoTalent)) {
						nextEvoImg [i].material = null;
					} else {
						nextEvoImg [i].material = grayscaleMat;
					}
				} else {
					nextEvoImg [i].transform.parent.gameObject.SetActive (false);
				}

				if (i == nextEvoImg.Length - 1)
					break;
			}
			// The tag lets skip stop this exact coroutine.
			Timing.RunCoroutine (PopUp (), "popup");
		}

		/// <summary>
		/// Stops the reveal and jumps to the finished layout, including the last section.
		/// </summary>
		public void skip ()
		{
			Timing.KillCoroutines ("popup");
			skipBtn.gameObject.SetActive (false);
			BacktoNormal (true);
		}

		/// <summary>
		/// Resets every section to scale 1 and sets its visibility. When showing, each evolution
		/// icon follows whether its parent slot is active, so unused slots stay hidden.
		/// </summary>
		public void BacktoNormal (bool active)
		{
			for (int i = 0; i < popupContent.Length; i++) {
				popupContent [i].transform.localScale = new Vector3 (1f, 1f, 1f);
				popupContent [i].SetActive (active);
			}
			if (active) {
				for (int i = 0; i < nextEvoImg.Length; i++) {
					nextEvoImg [i].gameObject.SetActive (nextEvoImg [i].transform.parent.gameObject.activeInHierarchy);
				}
			}
			// Skip is hidden in both cases; Open shows it again when needed.
			skipBtn.gameObject.SetActive (false);

		}

		IEnumerator<float> PopUp ()
		{
			// Every step waits the same time: with a duration of 3, 4 sections and 4 icons, each
			// wait is 0.375 seconds. Each pop grows to 1.25 in 40% of a step and shrinks back in
			// another 40%.
			float delay = PopUpDuration / (popupContent.Length + nextEvoImg.Length);
			yield return Timing.WaitForSeconds (delay);

			for (int i = 0; i < popupContent.Length; i++) {
				popupContent [i].SetActive (true);
				popupContent [i].transform.DOScale (1.25f, delay * 0.4f).OnComplete (() => {
					popupContent [i].transform.DOScale (1f, delay * 0.4f);
				});

				// Stops after the second-to-last section without waiting, leaving the last section
				// for PopUplast.
				if (i == popupContent.Length - 2)
					break;
				
				yield return Timing.WaitForSeconds (delay);
			}

			for (int i = 0; i < nextEvoImg.Length; i++) {
				// Icons appear one per step, but only those whose slot was activated in Open.
				nextEvoImg [i].gameObject.SetActive (nextEvoImg [i].transform.parent.gameObject.activeInHierarchy);
				yield return Timing.WaitForSeconds (delay);
			}

			// Outside the tutorial the last section pops in now; in the tutorial the tutorial
			// presenter takes over.
			if (!evoTutor.tutorial ()) {
				PopUplast ();
				skipBtn.gameObject.SetActive (false);
			} else {
				evoTutor.InitStartFinishEvo ();
			}
			

		}

		/// <summary>
		/// Pops in the final section with the same per-step timing as PopUp, already scaled to 40%
		/// of a step.
		/// </summary>
		public void PopUplast ()
		{
			int i = popupContent.Length - 1;
			float delay = PopUpDuration / (popupContent.Length + nextEvoImg.Length) * 0.4f;

			popupContent [i].SetActive (true);
			popupContent [i].transform.DOScale (1.25f, delay).OnComplete (() => {
				popupContent [i].transform.DOScale (1f, delay);
			});
		}

		/// <summary>
		/// Hides the first four evolution icons, so nextEvoImg needs at least four entries. It then
		/// returns the character canvas to the object pool and hides every section before
		/// deactivating the view.
		/// </summary>
		public void Close ()
		{
			for (int i = 0; i < 4; i++) {
				nextEvoImg [i].gameObject.SetActive (false);
			}
			ObjectPoolController.Destroy (character.gameObject);
			BacktoNormal (false);
			gameObject.SetActive (false);

		}

	}
}
