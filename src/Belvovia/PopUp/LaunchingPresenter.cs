/*
 * Runs the launching popup as a state of the game's state machine. OnEnter takes the Studio passed
 * as custom data, counts the movie, stores its income under temporary persistence keys, opens the
 * view and wires the claim, share and skip buttons. Leaving the state by any route disposes those
 * subscriptions, closes the view and pays out through Claim, which also removes the temporary
 * keys. secretItem matches the studio's genre and cast against the secret item table.
 */
using UnityEngine;
using System;
using UniRx;
using Belvovia.Bonus;

namespace Belvovia.PopUp
{
	public class LaunchingPresenter : PopUpLargePresenter, InitializerAwake
	{
		public LaunchingView view;
		private Studio studio;
		private string moviePosterID;
		public StudioBuildingView viewBuilding;
		public SecretMovieModel secretMovieModel;
		private bool discoverNew = false;
		public AudioClip ButtonClick;

		/// <summary>
		/// Cached result of the lazy lookup in Instance.
		/// </summary>
		static LaunchingPresenter instance;
		/// <summary>
		/// Keys for values held in persistence only while the popup is open; Claim deletes them.
		/// </summary>
		string tempCoin = "temp/coin";
		string tempExp = "temp/exp";
		string tempStar = "temp/star";

		public PlayerPersistence playerPersistence { get { return PlayerPersistence.Instance; } }

		private StudioPresenter studioPresenter { get { return StudioPresenter.Instance; } }

		/// <summary>
		/// Prepares the view at startup, then invokes the callback if one is given so the
		/// initializer can continue.
		/// </summary>
		public void InitAwake (Action callback)
		{
			view.Initialize ();
			if (callback != null)
				callback ();
		}


		public override void OnEnter (Bedivere.FSM.IBFSMState previous, object customData, TransitionCause cause, TransitionType type)
		{
			base.OnEnter (previous, customData, cause, type);
			// customData must be the Studio this launch belongs to; any other type leaves studio
			// null.
			studio = customData as Studio;

			defaultThings.OpenLaunching (studio);

			// Counted on entry, before Claim checks it for the rate prompt.
			playerPersistence.movieCount.Value++;
		
			secretMovieModel = new SecretMovieModel ();
			bool secret = false;
			discoverNew = false;
			if (secret) {
				if (!Persistence.Exists ("SecretMovie/" + secretMovieModel.G2U_ID)) {
					discoverNew = true;
					Persistence.SaveToString (secretMovieModel.starReward, tempStar);
					Persistence.SaveToString (true, "SecretMovie/" + secretMovieModel.G2U_ID);
				}
			} 

			// Coin and exp both store the same income value, passing whether a secret movie was
			// newly found.
			Persistence.SaveToString (studio.GetIncomeByDirector (discoverNew), tempCoin);
			Persistence.SaveToString (studio.GetIncomeByDirector (discoverNew), tempExp);

			view.Open (studio, secret, secretMovieModel);

			// Each subscription is added to disposables so OnExit can drop it before the next
			// entry wires new ones.
			view.claimBtn.OnClickAsObservable ().Subscribe (_ => {
				Close ();
			}).AddTo (disposables);


			view.shareBtn.OnClickAsObservable ().Subscribe (_ => {
				Share ();
			}).AddTo (disposables);

			view.skipBtn.OnClickAsObservable ().Subscribe (_ => {
				view.Skip ();
				view.skipBtn.gameObject.SetActive (false);
			}).AddTo (disposables);
		}


		/// <summary>
		/// Claim runs on every exit, so the reward is paid whether the claim button or another
		/// transition ended the state.
		/// </summary>
		public override void OnExit (TransitionCause cause, TransitionType type)
		{
			base.OnExit (cause, type);
			if (disposables.Count > 0)
				disposables.Clear ();
			view.Close ();
			Claim ();
		}

		private void Close ()
		{
			// Claiming leaves by moving to the fourth building state; OnExit then performs the
			// payout.
			FSM.Instance.GoToClearState (FSM.Instance.stateBuilding [3], TransitionType.Building, null);
			SoundEffect.Instance.PlaySound (ButtonClick);
		}

		private void Claim ()
		{

			Persistence.Delete (tempCoin);
			Persistence.Delete (tempExp);

			BonusPresenter.Instance.AppearBonus_Movie (studio.GetIncomeByDirector (discoverNew), studio.studioNumber, view.claimBtn.transform.position);

			viewBuilding.finishStudio (studio);

			// Marks one fewer studio in progress.
			studioPresenter.ProgressCount.Value--;

			// The rate prompt appears only for the first 20 movies, on multiples of
			// rateUsMultiplier: with a multiplier of 5 that is movies 5, 10, 15 and 20.
			if (playerPersistence.movieCount.Value <= 20 && playerPersistence.movieCount.Value > 0 && playerPersistence.movieCount.Value % Database.World.rateUsMultiplier == 0) {
				playerPersistence.RateUs ();
			}

			if (discoverNew) {
				BonusPresenter.Instance.AppearBonusStar (secretMovieModel.starReward, ItemTypes.STUDIO, "SECRETMOVIE", view.claimBtn.transform.position);
				Persistence.Delete (tempStar);
			}
		}

		/// <summary>
		/// Returns true for the first unsaved secret item whose named talents are all in the cast
		/// and whose genre list allows the studio's genre, leaving secretMovieModel set to it.
		/// Otherwise it resets the model and returns false.
		/// </summary>
		private bool secretItem ()
		{
			Talent[] castTalents = studio.featuring.Value;
            
			// Sized from the first item, so every item needs that many talent slots.
			bool[] have = new bool[Database.SecretItems [0].talents.Length];
			for (int i = 0; i < Database.SecretItems.Count; i++) {

				bool shouldAdd = true;
				for (int j = 0; j < have.Length; j++) {
					have [j] = false;
				}
				secretMovieModel = Database.SecretItems [i];

				if (SecretItemPersistence.Instance.SecretItemSave.Contains (secretMovieModel.G2U_ID))
					continue;

				int count = 0;
				for (int k = 0; k < secretMovieModel.talents.Length; k++) {

					if (secretMovieModel.talents [k] == "NONE") {
						count++;
					}
				}

				// The cast size must equal the number of slots that are not NONE.
				if (secretMovieModel.talents.Length - count != castTalents.Length)
					continue;

				for (int genreIndex = 0; genreIndex < secretMovieModel.genre.Length; genreIndex++) {
					// A genre entry matches the studio genre's upper-case name or ANY; a NONE
					// entry ends the genre scan.
					if (secretMovieModel.genre [genreIndex] == studio.genre.Value.name.ToUpper () || secretMovieModel.genre [genreIndex] == "ANY") {
						for (int talentIndex = 0; talentIndex < secretMovieModel.talents.Length; talentIndex++) {
							// A NONE slot counts as filled and ends the slot scan for this genre.
							if (secretMovieModel.talents [talentIndex] == "NONE") {
								have [talentIndex] = true;
								break;
							} else {
								for (int castIndex = 0; castIndex < castTalents.Length; castIndex++) {

									if (secretMovieModel.talents [talentIndex] == castTalents [castIndex].model.G2U_ID) {
										have [talentIndex] = true;
										break;
									} else {
										have [talentIndex] = false;
									}
								}
							}
						}
						
					} else if (secretMovieModel.genre [genreIndex] == "NONE") {
						break;
					}
				}

				// One unfilled slot rejects the item.
				for (int g = 0; g < have.Length; g++) {
					if (have [g] == false) {
						shouldAdd = false;
					}
				}

				if (shouldAdd) {
					return true;
				}

			}
				
			secretMovieModel = new SecretMovieModel ();
			return false;
		}

		/// <summary>
		/// Only plays the click sound.
		/// </summary>
		private void Share ()
		{

			SoundEffect.Instance.PlaySound (ButtonClick);
		}

		/// <summary>
		/// Found once with FindObjectOfType and cached; stays null if no presenter is in the scene.
		/// </summary>
		public static LaunchingPresenter Instance {
			get {
				if (!instance)
					instance = FindObjectOfType<LaunchingPresenter> ();
				return instance;
			}
		}
	}
}
