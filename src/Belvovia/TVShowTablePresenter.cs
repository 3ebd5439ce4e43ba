/*
 * Keeps the list of Show objects behind the TV show table and serves as that table's FSM state. On
 * awake it builds rows from Database.TVShow starting at index 1. Each show with a saved
 * durationProgress key is created unlocked, and the first show without one is created locked and
 * ends the loop. UnlockNewShow promotes that locked show and appends the next model, while Clear
 * deletes saved keys and rebuilds. Entering and leaving through Building transitions opens or
 * closes the table view and the shows, and GetWorthCoin totals what unlocked shows earn over a
 * given number of seconds.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using Bedivere.FSM;
using Debug = UnityEngine.Debug;
using System.Linq;
using UniRx;

namespace Belvovia
{
	public class TVShowTablePresenter : MonoBehaviour, IBFSMState, InitializerAwake, InitializerStart
	{
		public List<Show> shows;
		public TVShowTableView view;
        [Header("------------AudioClip-------------")]
        public AudioClip ButtonClick;
		public static List<Show> Shows{ get{ return Instance.shows; } }
        public List<TVShowMilestoneModel> showMilestoneModels { get { return Database.ShowMilestone; } }
        private List<TVShowModel> showModels{ get { return Database.TVShow;} }
		private static TVShowTablePresenter instance;
        CloudSavePersistence cloudSave;

        /// <summary>
        /// Builds the shows before the view's Initialize. Initialize invokes the callback itself,
        /// so the callback runs before view.Initialize.
        /// </summary>
        public void InitAwake(Action callback)
        {
			cloudSave = CloudSavePersistence.Instance;

			shows = new List<Show>();

			Initialize (callback);
            view.Initialize();
        }

        public void InitStart(Action callback)
        {
			CheckOpenMenu ();
			if (callback != null)
				callback.Invoke ();
        }
		public bool canOpenMenu = true;
		/// <summary>
		/// canOpenMenu becomes false only when the store's fingerofTime flag is set and some show
		/// is EVOLVING; in every other case it is true.
		/// </summary>
		public void CheckOpenMenu(){
			if (StoreTablePresenter.Instance.fingerofTime) {
				for (int i = 0; i < shows.Count; i++) {
					if (shows [i].status.Value == ShowStatus.EVOLVING) {
						canOpenMenu = false;
						return;
					}
				}
			}
			canOpenMenu = true;
		}

		

        /// <summary>
        /// Only Building transitions open the table view and every show; other transition types do
        /// nothing here.
        /// </summary>
        public void OnEnter(IBFSMState previous, System.Object customData, TransitionCause cause, TransitionType type)
		{
			if (type == TransitionType.Building) {
				view.Open();
				for (int i = 0; i < shows.Count; i++) {
					shows[i].Open();
				}
			}
		}

		/// <summary>
		/// Leaving by Push closes the table view and leaving by Pop reopens it. In both cases every
		/// show is closed.
		/// </summary>
		public void OnExit(TransitionCause cause, TransitionType type)
		{
			if (type == TransitionType.Building) {
				if (cause == TransitionCause.Push) {
					view.Close();
				} else if (cause == TransitionCause.Pop) {
					view.Open();
				}
				for (int i = 0; i < shows.Count; i++) {
					shows[i].Close();
				}
			}
		}

		public void Initialize(Action callback = null)
		{
			shows.Clear();
			TVShowPresenter.Instance.viewInitialize();
			// Index 0 of Database.TVShow is skipped, so shows[i - 1] holds model i, and i - 1 is
			// the index passed to UnlockShow.
			for (int i = 1; i < Database.TVShow.Count; i++) {
				ShowItemView view = Utility.InstantiateItemView<ShowItemView>("Show");
				Show show;
				string key = "show/" + Database.TVShow[i].G2U_ID + "/durationProgress";
				if (Persistence.Exists(key))
				{
					show = Utility.InstantiateShow(showModels[i], view, this.transform, ShowStatus.UNLOCKED);
					TVShowPresenter.Instance.UnlockShow (i - 1);
				} else
				{
					show = Utility.InstantiateShow(showModels[i], view, this.transform, ShowStatus.LOCKED);
				}
				shows.Add(show);
				this.view.AddView(view, show);
				// Stops after the first locked show, so later models get no row until
				// UnlockNewShow adds them. For example, if models 1 and 2 are saved and 3 is not,
				// three rows are built: two unlocked and one locked.
				if (!Persistence.Exists (key)) {
					break;
				}
			}
			if (callback != null)
				callback.Invoke ();
		}

		/// <summary>
		/// Deletes the durationProgress, milestone and season keys of every show whose
		/// durationProgress exists, then rebuilds. With no keys left, the rebuild stops at model 1,
		/// which becomes the only show and is locked.
		/// </summary>
		public void Clear()
		{
			shows.Clear();
			for (int i = 1; i < Database.TVShow.Count; i++) {
				string key = "show/" + Database.TVShow [i].G2U_ID + "/durationProgress";
				string key2 = "show/" + Database.TVShow [i].G2U_ID + "/milestone";
				string key3 = "show/" + Database.TVShow [i].G2U_ID + "/season";
				if (Persistence.Exists(key)) {
					Persistence.Delete (key);
					Persistence.Delete (key2);
					Persistence.Delete (key3);
				}
			}
			Initialize (null);
		}
		
		/// <summary>
		/// Expects the last show to be the locked one: it unlocks that show, reports its index to
		/// TVShowPresenter, and appends the next model as locked if any remain. For example, with 6
		/// models (5 playable) and 3 shows, model 4 is created, opened and listed.
		/// </summary>
		public void UnlockNewShow()
		{
			Show show = shows.Last ();
			show.Initialize (ShowStatus.UNLOCKED, null, null);
            TVShowPresenter.Instance.UnlockNewShow (shows.Count - 1);
            if (shows.Count < showModels.Count - 1)
            {
				ShowItemView view = Utility.InstantiateItemView<ShowItemView>("Show");
				Show show2 = Utility.InstantiateShow(showModels [shows.Count + 1], view, this.transform, ShowStatus.LOCKED);
				shows.Add (show2);
				this.view.AddView (view, show2);
				show2.Open ();
				view.Open ();
            }

		}

		double _worthCoin;double showTemp;
		/// <summary>
		/// Each unlocked show yields baseYieldPerSec × second × level. That yield is multiplied by
		/// every ALL_INCOME perk, and by each PER_SHOW perk at most once, when one of its targets
		/// is empty, "all" or the show's ID. The result is baseCoins × second plus the summed
		/// yields × worthCoinsMultiplier. For example, base 2/s, 10 s, level 3 and one ×1.5 perk
		/// give a show yield of 90.
		/// </summary>
		public double GetWorthCoin(float second)
		{
            _worthCoin = 0;
            showTemp = 0;
            for (int i = 0; i < shows.Count; i++) {
				
                if (shows[i].status.Value == ShowStatus.UNLOCKED)
                {
                    double showYield = shows[i].model.baseYieldPerSec * second * shows[i].level.Value;
	                for (int j = 0; j < PerkPersistence.SavedPerk.Count; j++)
	                {
		                PerkModel perk = PerkPersistence.SavedPerk[j];
		                if (perk.type == PerkType.ALL_INCOME)
			                showYield *= perk.amount;
		                else if (perk.type == PerkType.PER_SHOW)
		                {
			                for (int k = 0; k < perk.targetID.Length; k++)
			                {
				                if (perk.targetID[k] == string.Empty || perk.targetID[k] == shows[i].model.G2U_ID ||
				                    perk.targetID[k] == "all")
				                {
					                showYield *= perk.amount;
					                break;
				                }
			                }
		                }
	                }
	                showTemp += showYield;
                }
            }

            _worthCoin = Database.World.baseCoins * second + showTemp * Database.World.worthCoinsMultiplier;
            return _worthCoin;
		}

        /// <summary>
        /// Finds the scene's presenter on first access and caches it. Unity's null check makes it
        /// search again once the cached object has been destroyed.
        /// </summary>
        public static TVShowTablePresenter Instance
        {
            get
            {
                if (!instance)
                    instance = FindObjectOfType<TVShowTablePresenter>();

                return instance;
            }
        }
	}
}
