/*
 * Runs one TV show's lifecycle: locked, unlocked and producing coins, evolving toward a next
 * season, and finished evolving awaiting a claim. The `status` reactive property drives
 * everything. Its subscriptions swap which `TimeManager` tick handler runs (`Progressing` for coin
 * payouts, `ProgressingEvolution` for the season timer) and, through `Open`, which view buttons
 * are bound. Changes to `level` recompute price, collect time, yield and evolvability.
 * `Initialize` must run to build the `show/<G2U_ID>/...` persistence keys, load saved state and
 * hook the save-on-change subscriptions. Season timing survives pauses by storing a server-time
 * finish timestamp and rebuilding progress from it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using DG.Tweening;
using I2.Loc;
using MovementEffects;
using GameAnalyticsSDK;
using Belvovia.Bonus;
using Belvovia.Ads;
using Belvovia.PopUp;
using Belvovia.Achievements;

namespace Belvovia
{
	/// <summary>
	/// Being a MonoBehaviour, its subscriptions are created in `OnEnable` and `Initialize` and torn
	/// down in `OnDisable`.
	/// </summary>
	public class Show : MonoBehaviour {
		public TVShowModel model;
		public ShowItemView view;

		/// <summary>
		/// Starts `LOCKED`. UniRx reactive properties push their current value to each new
		/// subscriber, so every status subscription below runs once at once for the present status.
		/// </summary>
		public IReactiveProperty<ShowStatus> status = new ReactiveProperty<ShowStatus>(ShowStatus.LOCKED);
        /// <summary>
        /// Set by `CheckNextMilestone`. While true, the unlocked view offers the next-season button
        /// instead of the hold-to-upgrade button.
        /// </summary>
        public BoolReactiveProperty isEvolvable = new BoolReactiveProperty(false);
        public IntReactiveProperty level = new IntReactiveProperty(0);
		/// <summary>
		/// Seconds of production needed per coin payout. `CalculateCollectTime` keeps it at 1 or
		/// more.
		/// </summary>
		public double collectTime;
		public DoubleReactiveProperty yieldPerCollect = new DoubleReactiveProperty();

		/// <summary>
		/// Accumulated production seconds toward `collectTime`. It is reset to 0 at each payout and
		/// by `Finish`.
		/// </summary>
		public DoubleReactiveProperty durationProgress = new DoubleReactiveProperty();
		/// <summary>
		/// Evolution progress and total length, both in seconds. The remaining time is their
		/// difference, which drives the gem price, the ad label and finishing.
		/// </summary>
		public FloatReactiveProperty durationProgressEvolving = new FloatReactiveProperty();
		public FloatReactiveProperty durationTimeEvolving = new FloatReactiveProperty();
        public DoubleReactiveProperty upgradePrice = new DoubleReactiveProperty();

		public string name;
		public Sprite icon;
		public List<PerkModel> perkModel = new List<PerkModel>();
		/// <summary>
		/// Index into `showMilestoneModels` for the next season. `Finish` increments it, so it also
		/// counts completed seasons.
		/// </summary>
		public int milestone;
		/// <summary>
		/// One-based, because `StartNextSeason` and `LoadShow` read
		/// `Database.ShowWaiting[season.Value - 1]`.
		/// </summary>
		public IntReactiveProperty season = new IntReactiveProperty(1);
		public FloatReactiveProperty gemToSkip = new FloatReactiveProperty();
        /// <summary>
        /// Groups: Progressing holds long-lived subscriptions from `OnEnable` and `Initialize`.
        /// State holds per-status button bindings, rebuilt on every status change. Status holds the
        /// subscription made by `Open`. Evolve holds the next-season button.
        /// </summary>
        public CompositeDisposable disposablesProgressing;
        public CompositeDisposable disposablesState;
        public CompositeDisposable disposablesStatus;
        public CompositeDisposable disposablesEvolve;
		public CompositeDisposable disposablesStateView;
		public CompositeDisposable disposablesStatusView;
		public CompositeDisposable disposablesEvolveView;
		public CompositeDisposable disposablesStatusTwoView;
		/// <summary>
		/// Set to 1 in `FINISHEVOLVING` and to 0 otherwise. Each change asks `TVShowNotifPresenter`
		/// to recheck notifications.
		/// </summary>
		public IntReactiveProperty Notif = new IntReactiveProperty(0);
		public List<PerkModel> perkList = new List<PerkModel>();
        private CloudSavePersistence cloudSave;
        /// <summary>
        /// Stores the last server time received. `LoadShow` compares it with the last login to
        /// advance evolution progress.
        /// </summary>
        string CurrentTimeKey = "player/currentTime";
		private DateTime CurrentTime;
		Dictionary <string,object> skipPopUpParam;
		/// <summary>
		/// Backing values are computed in full before one assignment publishes them to the reactive
		/// properties.
		/// </summary>
		private double _upgradePrice;
		private double _yieldPerCollect;
		private double _collectTime;

		#region helper
		BonusPresenter bonusPres {
			get { return BonusPresenter.Instance; }
		}
		FSM FSM {
        	get { return Belvovia.FSM.Instance; }
        }
        PlayerPersistence playerPersistence {
        	get { return PlayerPersistence.Instance; }
        }
        TVShowTablePresenter tvShowTablePresenter {
        	get { return TVShowTablePresenter.Instance; }
        }
        Prize prize {
        	get { return Prize.Instance; }
        }
		#endregion

		#region Interface
		/// <summary>
		/// Handlers remove a delegate before adding it, because C# events keep duplicate handlers
		/// and each copy would fire. Entering `EVOLVING` twice would otherwise double tap and pause
		/// handling.
		/// </summary>
		void OnEnable() {
            DeclareDisposable();

            status
                .Where(status => status == ShowStatus.UNLOCKED)
                .Subscribe(_ => {
                    // Coin production runs only while unlocked. The `LOCKED`, `EVOLVING` and
                    // `FINISHEVOLVING` handlers remove it again.
                    TimeManager.onTickE += Progressing;
                })
                .AddTo(disposablesProgressing);
            status
                .Where(status => status == ShowStatus.LOCKED)
                .Subscribe(_ => {
                    TimeManager.onTickE -= Progressing;
                })
                .AddTo(disposablesProgressing);
            status
                .Where(status => status == ShowStatus.EVOLVING)
                .Subscribe(_ => {
                    TimeManager.onTickE -= Progressing;
                    TimeManager.onTickE += ProgressingEvolution;
                    TimeManager.PauseEvent -= PauseMovieDuration;
                    TimeManager.unPauseEvent -= UnPauseMovieDuration;
                    TapAnywherePresenter.onTapE -= tapProgressing;
                    TimeManager.PauseEvent += PauseMovieDuration;
                    TimeManager.unPauseEvent += UnPauseMovieDuration;
                    TapAnywherePresenter.onTapE += tapProgressing;
                })
                .AddTo(disposablesProgressing);
            status
                .Where(status => status == ShowStatus.FINISHEVOLVING)
                .Subscribe(_ => {
                    TimeManager.onTickE -= Progressing;
                    TimeManager.onTickE -= ProgressingEvolution;
                    TimeManager.PauseEvent -= PauseMovieDuration;
                    TimeManager.unPauseEvent -= UnPauseMovieDuration;
                    TapAnywherePresenter.onTapE -= tapProgressing;
                })
                .AddTo(disposablesProgressing);
            // Any level change, including the first emitted value, recomputes price, collect time
            // and yield, then re-evaluates whether the milestone level cap is reached.
            level
                .Subscribe(_ => {
                    CalculateUpgradePrice();
                    CalculateCollectTime();
                    CalculateYield();
                    CheckNextMilestone();
                })
                .AddTo(disposablesProgressing);
		}

        /// <summary>
        /// Disposed CompositeDisposables cannot be reused: items added later are disposed at once.
        /// Resetting `isDeclared` makes the next `OnEnable` or `Initialize` create fresh groups.
        /// </summary>
        void OnDisable() {
			TimeManager.PauseEvent -= CloudSaveShow;
            if (!disposablesProgressing.IsDisposed) disposablesProgressing.Dispose();
            if (!disposablesState.IsDisposed) disposablesState.Dispose();
            if (!disposablesStatus.IsDisposed) disposablesStatus.Dispose();
            if (!disposablesEvolve.IsDisposed) disposablesEvolve.Dispose();
            if (!disposablesStateView.IsDisposed) disposablesStateView.Dispose();
            if (!disposablesStatusView.IsDisposed) disposablesStatusView.Dispose();
            if (!disposablesEvolveView.IsDisposed) disposablesEvolveView.Dispose();
            if (!disposablesStatusTwoView.IsDisposed) disposablesStatusTwoView.Dispose();
            // In the other statuses, the status subscriptions have already removed `Progressing`,
            // so it is removed here only when unlocked.
            if (status.Value == ShowStatus.UNLOCKED) {
                TimeManager.onTickE -= Progressing;
            }
            TimeManager.onTickE -= ProgressingEvolution;
            TimeManager.PauseEvent -= PauseMovieDuration;
            TimeManager.unPauseEvent -= UnPauseMovieDuration;
            TapAnywherePresenter.onTapE -= tapProgressing;
            isDeclared = false;
        }

        bool isDeclared = false;
        /// <summary>
        /// Called from both `OnEnable` and `Initialize`, since either may run first. The flag keeps
        /// a second call from replacing groups that already hold subscriptions.
        /// </summary>
        void DeclareDisposable() {
            if (!isDeclared) {
                disposablesProgressing = new CompositeDisposable();
                disposablesState = new CompositeDisposable();
                disposablesStatus = new CompositeDisposable();
                disposablesEvolve = new CompositeDisposable();
				disposablesStateView = new CompositeDisposable();
				disposablesStatusView = new CompositeDisposable();
				disposablesEvolveView = new CompositeDisposable();
				disposablesStatusTwoView = new CompositeDisposable();
                isDeclared = true;
            }
        }

		/// <summary>
		/// `this.model` must be non-null afterwards, either passed in or set earlier, because name,
		/// icon and all calculations read `G2U_ID` and base values. Assigning `status` first fires
		/// any `OnEnable` status handlers before the model and view are swapped in.
		/// </summary>
		public void Initialize(ShowStatus status, TVShowModel model = null, ShowItemView view = null) {
			DeclareDisposable();
            cloudSave = MonoBehaviourSingleton<CloudSavePersistence>.Instance;

            this.status.Value = status;
            if (model != null) this.model = model;
			if (view != null) this.view = view;
			
			name = LocalizationManager.GetTermTranslation("Show Name/" + this.model.G2U_ID);
			icon = Utility.GetIcon("Icon/TV Show/" + this.model.G2U_ID);
            CalculateUpgradePrice();
			CalculateCollectTime();
			CalculateYield();
            CheckNextMilestone();
			
			// Bound to the GameObject's disable rather than a disposable group, so it ends with
			// `OnDisable` like the groups do.
			this.Notif.TakeUntilDisable(gameObject).Subscribe( _ => {
                    TVShowNotifPresenter.Instance.CheckNotif();
            });

			// The keys are built only when a model argument is passed. Without one, `LoadShow` and
			// every save method work with unset keys.
			if(model != null) {

				durationProgressKey = "show/" + model.G2U_ID + "/durationProgress";
				levelKey = "show/" + model.G2U_ID + "/level";
				milestoneKey = "show/" + model.G2U_ID + "/milestone";
                seasonKey = "show/" + model.G2U_ID + "/season";
                showStatusKey = "show/" + model.G2U_ID + "/status";
				finishdurationTimeKey = "show/" + model.G2U_ID + "/finishduration";
				durationTimeEvolvingKey = "show/" + model.G2U_ID + "/durationTimeEvolving";
				durationProgressEvolvingKey = "show/" + model.G2U_ID + "/durationProgressEvolving";

                // The duration-progress key serves as the marker that this show was saved before.
                if (Persistence.Exists(durationProgressKey)) {
                    LoadShow();
                }
				SaveSeasonShow ();
					
				// Each save subscription also writes once immediately with the current, possibly
				// just loaded, value. The save methods themselves check the status.
				durationProgress
					.Subscribe(_ => {
						SaveDurationProgressShow();
                    })
                    .AddTo(disposablesProgressing);
				level
					.Subscribe(_ => {
						SaveLevelShow();
                    })
                    .AddTo(disposablesProgressing);
				gemToSkip
					.Subscribe(_ => {
						this.view.skipGemTxt.text = gemToSkip.Value.ToString ();
					}).AddTo (disposablesProgressing);
				durationProgressEvolving
					.Subscribe (_ => {
						SaveDurationProgressEvolutionShow();
					})
					.AddTo (disposablesProgressing);
				
				durationTimeEvolving
					.Subscribe (_ => {
						SaveDurationTimeShow();
					})
					.AddTo (disposablesProgressing);
			}

			// These two filters together keep `Notif` mirroring whether a finished season is
			// waiting to be claimed.
			this.status
				.Where(stat => stat == ShowStatus.FINISHEVOLVING)
				.Subscribe(stat => {
					Notif.Value = 1;
				})
				.AddTo(disposablesProgressing);
			this.status
				.Where(stat => stat != ShowStatus.FINISHEVOLVING)
				.Subscribe(stat => {
					Notif.Value = 0;
				})
				.AddTo(disposablesProgressing);
			// Repeats the pause, unpause and tap wiring from `OnEnable` so it also holds when
			// `Initialize` runs on an already enabled object. Remove-then-add keeps one
			// registration.
			this.status
				.Where(stat => stat == ShowStatus.EVOLVING)
				.Subscribe(stat => {
					TimeManager.PauseEvent -= PauseMovieDuration;
					TimeManager.unPauseEvent -= UnPauseMovieDuration;
					TapAnywherePresenter.onTapE -= tapProgressing;
					TimeManager.PauseEvent += PauseMovieDuration;
					TimeManager.unPauseEvent += UnPauseMovieDuration;
					TapAnywherePresenter.onTapE += tapProgressing;
				})
				.AddTo(disposablesProgressing);
			this.status
				.Where(stat => stat != ShowStatus.EVOLVING)
				.Subscribe(stat => {
					TimeManager.PauseEvent -= PauseMovieDuration;
					TimeManager.unPauseEvent -= UnPauseMovieDuration;
					TapAnywherePresenter.onTapE -= tapProgressing;
				})
				.AddTo(disposablesProgressing);
			// Plays the acceleration animation on each switch to unlocked unless `tvShowCutFinish`
			// is set in the bonus presenter.
			this.status
				.Where(stat => stat == ShowStatus.UNLOCKED)
				.Subscribe(stat => {
                    if(!bonusPres.tvShowCutFinish){
					    this.view.ShowAcceleration.gameObject.SetActive(true);
					    this.view.ShowAcceleration.Play("ShowAcceleration");
                    }
				})
				.AddTo(disposablesProgressing);
			
		}
		
		/// <summary>
		/// The first emission binds buttons for the current status at once. Later changes rebind
		/// through `ChangeObserver`. Each call adds another subscription, so calls should pair with
		/// `Close`.
		/// </summary>
		public void Open() {
			status
				.Subscribe(status => {
					ChangeObserver(status);
                })
                .AddTo(disposablesStatus);
		}

		/// <summary>
		/// Uses `Clear` rather than `Dispose` so the same groups can be reused by the next `Open`.
		/// </summary>
		public void Close() {
			if(disposablesState.Count > 0) disposablesState.Clear();
            if (disposablesStatus.Count > 0) disposablesStatus.Clear();
            if (disposablesEvolve.Count > 0) disposablesEvolve.Clear();
			RemoveHoldListener();
        }
		
		/// <summary>
		/// On pause, hands the evolving total, progress and finish key to
		/// `TimeManager.saveDurationTime` so time spent away can be rebuilt on unpause.
		/// </summary>
		public void PauseMovieDuration() {
			if(status.Value == ShowStatus.EVOLVING) {
				TimeManager.Instance.saveDurationTime(durationTimeEvolving.Value,durationProgressEvolving.Value,finishdurationTimeKey);
			}
		}

		/// <summary>
		/// Progress is rebuilt only when a stored finish timestamp exists. The server time arrives
		/// asynchronously in `unPauseMovieDuration`.
		/// </summary>
		public void UnPauseMovieDuration()
		{
			if(Persistence.Exists(finishdurationTimeKey) && status.Value == ShowStatus.EVOLVING) {
                TimeManager.Instance.getServerTime(unPauseMovieDuration);
            }
		}

		/// <summary>
		/// Rebuilds progress as total minus the time left until the stored finish. Example: total
		/// 600 s, finish 10:10:00, server 10:07:30 leaves 150 s, so progress becomes 450. Past the
		/// finish, progress equals the total, and the next `ProgressingEvolution` call moves the
		/// status on.
		/// </summary>
		public void unPauseMovieDuration(bool success, DateTime? currTime) {
			if (status.Value == ShowStatus.EVOLVING && success == true) {
                CurrentTime = (DateTime)currTime;
                Persistence.SaveToString(CurrentTime, CurrentTimeKey);

				//check apakah waktu sekarang sudah lewat dari waktu save habisnya durasidurasi
				DateTime FinalTime = Utility.ObjectConversion<DateTime>(Persistence.LoadObject(finishdurationTimeKey));
				if (System.DateTime.Compare(CurrentTime, FinalTime) >= 0)
                {
					durationProgressEvolving.Value = durationTimeEvolving.Value;
				}
				else if (System.DateTime.Compare(CurrentTime, FinalTime) < 0)
				{
                    TimeSpan timeCheck = FinalTime - CurrentTime;
					durationProgressEvolving.Value = durationTimeEvolving.Value - (float)timeCheck.TotalSeconds;
				}
			}
		}
		
		/// <summary>
		/// Runs each tick while evolving, and also from taps with a larger step. `CheckIfFinish`
		/// runs after every step.
		/// </summary>
		void ProgressingEvolution(float deltaTime) {
			durationProgressEvolving.Value += deltaTime;
			// Once the remaining time is no more than one ad's cut, the ad button reads FINISH.
			// Otherwise it shows the cut in minutes using integer division, so 300 s shows 5.
			if ((durationTimeEvolving.Value - durationProgressEvolving.Value) <= Database.World.videoAdsCutTime) {
				view.skipAdsTxt.text = LocalizationManager.GetTermTranslation("Extra/FINISH");
			} else {
				view.skipAdsTxt.text = string.Format(LocalizationManager.GetTermTranslation("Extra/SKIPTIMER"),(Database.World.videoAdsCutTime/60));
			}
			// Gem price is the remaining seconds over `gemsDivider`, rounded up and clamped to 1
			// through `gemsMaxCut`. Example: 250 s left with divider 60 gives ceil(4.17) = 5.
			gemToSkip.Value = Mathf.CeilToInt((durationTimeEvolving.Value - durationProgressEvolving.Value) / Database.World.gemsDivider);
			if (gemToSkip.Value >= Database.World.gemsMaxCut) {
				gemToSkip.Value = Database.World.gemsMaxCut;
			} else if (gemToSkip.Value < 1) {
				gemToSkip.Value = 1;
			}
			CheckIfFinish ();
		}

		/// <summary>
		/// Transitions only out of `EVOLVING`, so repeat calls after finishing do nothing.
		/// </summary>
		void CheckIfFinish() {
			if ((durationProgressEvolving.Value >= durationTimeEvolving.Value) && status.Value == ShowStatus.EVOLVING) {
				status.Value = ShowStatus.FINISHEVOLVING;
				// A gem-skip confirmation popup, marked by `buyType` "Skip", is closed when the
				// season ends under it while the FSM's `buildingNumber` is 5.
				if(Belvovia.FSM.Instance.current == Belvovia.FSM.Instance.statePopUpBuyConfirmation && BuyConfirmationPresenter.Instance.buyType == "Skip" && Belvovia.FSM.Instance.buildingNumber.Value == 5){
					Belvovia.FSM.Instance.PopState(TransitionType.PopUp);
				}
				saveStatus();
			}
		}

		/// <summary>
		/// Passed to the ad manager as the reward callback. MEC `Timing` waits one second, then
		/// deducts `videoAdsCutTime` seconds.
		/// </summary>
		public void SkipAds() {
			Timing.RunCoroutine(skipads());
		}

		IEnumerator<float> skipads() {
			yield return Timing.WaitForSeconds(1f);
			
			Skip(0f,Database.World.videoAdsCutTime);
		}

		/// <summary>
		/// Chooses the amount in order: a positive `timeDeduction` wins. Otherwise a `timePercent`
		/// of 0 skips all remaining time, and a positive percent takes that fraction of the total,
		/// capped at the remainder. Example: total 1000, progress 300, percent 0.25 gives 250. The
		/// later clamp stops a fixed deduction from overshooting the total. The achievement point
		/// is added on every call.
		/// </summary>
		public void Skip(float timePercent = 0f, int timeDeduction = 0) {
			float calculate = 0;
			float calculateTimeRemainder = durationTimeEvolving.Value - durationProgressEvolving.Value;
			if (timeDeduction > 0) {
				calculate = (float)timeDeduction;
			} else if (timePercent == 0f) {
				calculate = calculateTimeRemainder;
			} else if (timePercent > 0f) {
				calculate = durationTimeEvolving.Value * timePercent;
				if (calculate > calculateTimeRemainder) {
					calculate = calculateTimeRemainder;
				}
			}
			durationProgressEvolving.Value += calculate;
            AchievementPresenter.Instance.AddPoint(AchievementTypes.SKIP, 1f);
			
			if (durationProgressEvolving.Value > durationTimeEvolving.Value) {
				durationProgressEvolving.Value = durationTimeEvolving.Value;
			}
			CheckIfFinish ();
		}

		/// <summary>
		/// Claimed from the finish button. Status returns to `UNLOCKED` first, which restarts coin
		/// production and passes the unlocked-only checks in the milestone and season saves below.
		/// </summary>
		void Finish() {
			durationProgress.Value = 0;
			status.Value = ShowStatus.UNLOCKED;
			// Uses the current milestone before it is incremented. `SavePerk` derives the
			// perk-array index the same way as below.
			SavePerk(tvShowTablePresenter.showMilestoneModels[milestone]);

			// The perk arrays are indexed by the show's position in `Database.TVShow` minus one.
			int index = Array.FindIndex(Database.TVShow.ToArray(), w => w.G2U_ID == model.G2U_ID) - 1;

			// Converts a multiplier to a percent change. Only its sign is used: 1.2 gives 20 and
			// "+", 0.9 gives -10 and "-".
			double temp = (((tvShowTablePresenter.showMilestoneModels[milestone].perkAmounts[index])-1d)/1d)*100;
			string perkString = "";
			if(temp > 0){
				perkString = "+";
			}else{
				perkString = "-";
			}
			perkString += LocalizationManager.GetTermTranslation("Abilities TV Show Name/" + tvShowTablePresenter.showMilestoneModels[milestone].perkTypes[index]).ToUpper();

			TVShowPresenter.Instance.StartNextSeason (index,perkString);
			view.unlockPerkText.text = perkString;
			view.iconImg_unlocked.GetComponent<Animator>().Play("NextSeasonEffect");
			season.Value++;


			AchievementPresenter.Instance.AddPoint(AchievementTypes.SEASON_TVSHOW, 1f);
			// `CheckNextMilestone` runs after this increment, so evolvability reflects the next
			// milestone's level cap.
			milestone++;
			SaveMilestoneShow();
            SaveSeasonShow();
            CheckNextMilestone();
			saveStatus ();
            GlobalGameEvent.OnSendCloudNextSeasonTvShow();
		}

		/// <summary>
		/// Stores the status as its integer value, which `LoadShow` casts back.
		/// </summary>
		void saveStatus() {
			Persistence.SaveToString(((int)status.Value), showStatusKey);
			TVShowTablePresenter.Instance.CheckOpenMenu ();
		}

        /// <summary>
        /// Same formula as in `ProgressingEvolution`, but the value is clamped before it is
        /// published.
        /// </summary>
        public void CalculateGemSkip() {
            int temp = Mathf.CeilToInt((durationTimeEvolving.Value - durationProgressEvolving.Value) / Database.World.gemsDivider);
			if (temp >= Database.World.gemsMaxCut) {
				gemToSkip.Value = Database.World.gemsMaxCut;
			} else if (temp < 1) {
				gemToSkip.Value = 1;
			} else {
				gemToSkip.Value = temp;
			}
        }
		#endregion

		#region observer controller
		/// <summary>
		/// Clearing the previous bindings and the hold handlers first leaves only the buttons for
		/// `nextStatus` active.
		/// </summary>
		public void ChangeObserver(ShowStatus nextStatus)
		{			
			if(disposablesState.Count > 0) disposablesState.Clear();
			RemoveHoldListener();
			switch(nextStatus){
				case ShowStatus.EVOLVING:
				view.toProfileBtn_unlocked.OnClickAsObservable().Subscribe(_ => {
						OpenProfile();
						SoundEffect.Instance.PlaySound(tvShowTablePresenter.ButtonClick);
						})
						.AddTo(disposablesState);
				view.skipAdsBtn.OnClickAsObservable().Subscribe(_ => {
						AdsManager.Instance.showVideoAds(SkipAds, AdsType.Skip_Season);
						GameAnalytics.NewDesignEvent("BUTTON:SKIP:TVSHOW_NEXTSEASON_ADS");
						SoundEffect.Instance.PlaySound(tvShowTablePresenter.ButtonClick);
					})
					.AddTo(disposablesState);
                // Interactability is re-evaluated whenever the gem balance emits, against the gem
                // price at that moment.
                playerPersistence.gem
                    .Select(gem => gem >= gemToSkip.Value)
                    .Subscribe(isEnough => {
                            view.skipGemBtn.interactable = isEnough;         
                     })
                     .AddTo(disposablesState);
				view.skipGemBtn.OnClickAsObservable()
						.Subscribe(_ => {
							SoundEffect.Instance.PlaySound(tvShowTablePresenter.ButtonClick);
							SkipGemConfirm();
						})
						.AddTo(disposablesState);
				break;

			case ShowStatus.FINISHEVOLVING:
				view.finishBtn.OnClickAsObservable().Subscribe(w => {
						Finish();
						SoundEffect.Instance.PlaySound(view.ImportantClaim);
					})
					.AddTo(disposablesState);
				break;

			// `isEvolvable` emits at once, so `EvolveListen` immediately picks either the upgrade
			// hold or the next-season button. It switches again on each change.
			case ShowStatus.UNLOCKED:
				view.holdUpgradeBtn_unlocked.transform.localScale = new Vector2(1f,1f);
				view.toProfileBtn_unlocked.OnClickAsObservable().Subscribe(_ => {
						OpenProfile();
						SoundEffect.Instance.PlaySound(tvShowTablePresenter.ButtonClick);
					})
					.AddTo(disposablesState);
				isEvolvable.Subscribe(x => EvolveListen(x)).AddTo(disposablesState);
				break;

			case ShowStatus.LOCKED:
                view.unlockBtn_locked.OnClickAsObservable().Subscribe(_ => {
						// Unlocking is ignored during the `TUTORIALEVOLVE` game status.
						if(playerPersistence.gameStatus != GameStatus.TUTORIALEVOLVE){
							Unlock ();
							SoundEffect.Instance.PlaySound(tvShowTablePresenter.ButtonClick);
						}
					})
					.AddTo(disposablesState);

                // Previews level-1 earnings per collect: base yield times base collect time, with
                // `ALL_INCOME` perks and matching `CAST_YIELD` perks multiplied in. Example: 2/s
                // for 5 s with one 1.5 `ALL_INCOME` perk gives 15.
                double tempBaseYield = model.baseYieldPerSec;
                for(int i=0;i<PerkPersistence.SavedPerk.Count;i++) {
                    PerkModel tempPerk = PerkPersistence.SavedPerk[i];
                    if(tempPerk.type == PerkType.ALL_INCOME) {
                        tempBaseYield = tempBaseYield*tempPerk.amount;
                    } else if(tempPerk.type == PerkType.CAST_YIELD) { 
                        for (int j = 0; j < tempPerk.targetID.Length; j++) {
                            // A target matches when it is empty, this show's ID or "all". The
                            // break makes a perk apply at most once even if several targets match.
                            if (tempPerk.targetID[j] == string.Empty || tempPerk.targetID[j] == model.G2U_ID || tempPerk.targetID[j] == "all") {
                                tempBaseYield = tempBaseYield * tempPerk.amount;
                                break;
                            }
                        }
                    }
                }

                view.earnsTxt_locked.text = Utility.ToAbbreviation(tempBaseYield * 1 * model.baseCollectTime);
				break;
				
			}
		}
		#endregion

		#region observer method
        /// <summary>
        /// Only unlocked shows earn, and only when `CurrentTime` is after the saved last login.
        /// </summary>
        public void CalculateOfflineCoin(DateTime CurrentTime) {
			if(Persistence.Exists("player/lastlogin") && status.Value == ShowStatus.UNLOCKED && DateTime.Compare(CurrentTime, playerPersistence.LoadLastLogin()) > 0){
				TimeSpan loginElapsed = CurrentTime - playerPersistence.LoadLastLogin();

				// if time elapsed more than 90 seconds, then show offline income
				if(loginElapsed.TotalSeconds > 90f){
					bool offlineMoreThanMaxHour = false;
					// Casting to int drops fractional seconds. Income is base yield times level
					// times offline seconds, capped at `offlineCoinsMaxSecond`, times
					// `worthCoinsMultiplier`, then perks. Example: 2/s, level 3, 1000 s and
					// multiplier 1 give 6000.
					double offlineSecond = (int)loginElapsed.TotalSeconds;
					double durationSave = durationProgress.Value + offlineSecond;

					double offlineIncome = 0;
					offlineIncome = model.baseYieldPerSec;
					offlineIncome *= level.Value;
					if(offlineSecond >= Database.World.offlineCoinsMaxSecond){
						offlineMoreThanMaxHour = true;
						offlineIncome *= Database.World.offlineCoinsMaxSecond;
					}else{
						offlineIncome *= offlineSecond;
					}
					offlineIncome *= Database.World.worthCoinsMultiplier;

					//bonus stats
					perkList = PerkPersistence.SavedPerk;
					for(int i=0;i<PerkPersistence.SavedPerk.Count;i++) {
						PerkModel tempPerk = PerkPersistence.SavedPerk[i];
						if(tempPerk.type == PerkType.ALL_INCOME) {
							offlineIncome = offlineIncome*tempPerk.amount;
						} else if(tempPerk.type == PerkType.CAST_YIELD) { 
							for (int j = 0; j < tempPerk.targetID.Length; j++) {
								if (tempPerk.targetID[j] == string.Empty || tempPerk.targetID[j] == model.G2U_ID || tempPerk.targetID[j] == "all") {
									offlineIncome = offlineIncome * tempPerk.amount;
									break;
								}
							}
						}
					}

                    Debug.LogFormat("<color=orange>offline time: {0} seconds, total offline income: {1}</color>", offlineSecond, offlineIncome);

					//save result
					if(offlineMoreThanMaxHour){
						playerPersistence.offlineTime = string.Format(I2.Loc.LocalizationManager.GetTermTranslation("UI/POPUP_OFFLINEINCOME_MORETHANMAXHOUR"), Utility.ToDayTime(Database.World.offlineCoinsMaxSecond));
					}else{
						playerPersistence.offlineTime = Utility.ToDayTime((float)offlineSecond);
					}
					// Adds rather than assigns, so the totals of all unlocked shows accumulate in
					// one value.
					playerPersistence.offlineIncome.Value += offlineIncome;
				}
			}
        }

		/// <summary>
		/// `buyType` "Skip" is what `CheckIfFinish` checks to close this popup if the season ends
		/// while it is open.
		/// </summary>
		void SkipGemConfirm(){
			skipPopUpParam = new Dictionary<string, object>();
			BuyConfirmationPresenter.Instance.buyType = "Skip";
		System.Action skipGemAct = () =>{
				SkipGem();
			};
			skipPopUpParam.Add("curr", gemToSkip.Value);
			skipPopUpParam.Add("callback", skipGemAct);
			FSM.Instance.PushState(FSM.Instance.statePopUpBuyConfirmation,TransitionType.PopUp,skipPopUpParam);
		}

		/// <summary>
		/// The status is rechecked because the season may have finished while the popup was open. A
		/// failed `UseCost` skips nothing. `Skip` with defaults removes all remaining time.
		/// </summary>
		void SkipGem () {
			if(status.Value != ShowStatus.FINISHEVOLVING){
				if ( playerPersistence.UseCost(CostType.GEM, gemToSkip.Value, ItemTypes.TVSHOW, ItemID.SKIPNEXTSEASON) ) {
					Skip();
					GameAnalytics.NewDesignEvent("BUTTON:SKIP:TVSHOW_NEXTSEASON_GEM");
				}
			}
		}

		void OpenProfile() {
			FSM.PushState(FSM.stateTVShowProfile, TransitionType.Building, this);
		}

		/// <summary>
		/// Bound to the hold button's `onHoldE`. Each successful purchase raises the level, and the
		/// level subscription recomputes `upgradePrice` for the next purchase.
		/// </summary>
		void Upgrade () {
			if(playerPersistence.UseCost(CostType.COIN, upgradePrice.Value, ItemTypes.TVSHOW, ItemID.UPGRADE)){
				level.Value++;
				GlobalGameEvent.OnUnlockTVShow(name, false, level.Value);
				int index = Array.FindIndex(Database.TVShow.ToArray(), w => w.G2U_ID == model.G2U_ID) - 1;
				TVShowPresenter.Instance.UpgradeShow(index);

				view.iconImg_unlocked.GetComponent<Animator>().Play("LevelUpEffect");
			}
		}

		/// <summary>
		/// Unlocking costs the level-0 `upgradePrice`. Raising the level to 1 gives a nonzero
		/// yield.
		/// </summary>
		void Unlock () {
			if(playerPersistence.UseCost(CostType.COIN, upgradePrice.Value, ItemTypes.TVSHOW, ItemID.UNLOCKTVSHOW)){
				view.UnlockAnim.Play("UnlockEffect");
				tvShowTablePresenter.UnlockNewShow();
				GlobalGameEvent.OnUnlockTVShow(name, true, level.Value);

				level.Value++;
				SaveMilestoneShow();
			}
		}

		/// <summary>
		/// Rebinds from scratch on each change, so only one of the two controls is live at a time.
		/// </summary>
		void EvolveListen(bool isEvolvable) {
            bool boolean = true;
			view.EvolveView(isEvolvable);
			if(disposablesEvolve.Count > 0) disposablesEvolve.Clear();
			RemoveHoldListener();
            if (isEvolvable == false) {
                view.holdUpgradeBtn_unlocked.onHoldE += Upgrade;
                view.holdUpgradeBtn_unlocked.onHoldUp += CloudSaveShow;
            }
            else if (isEvolvable == boolean) {
                view.nextSeasonBtn_unlocked.OnClickAsObservable().Subscribe(_ => {
                    StartNextSeason();
                }).AddTo(disposablesEvolve);
            }
		}

		/// <summary>
		/// Removing a handler that was never added is a no-op for C# events, so this is called
		/// unconditionally before rebinding.
		/// </summary>
		void RemoveHoldListener() {
			view.holdUpgradeBtn_unlocked.onHoldE -= Upgrade;
			view.holdUpgradeBtn_unlocked.onHoldUp -= CloudSaveShow;
		}
		#endregion

		#region main method
		void tapProgressing() {
			// Taps count only when the FSM's `buildingNumber` is 5 and the finger-of-time flag is
			// set. Each tap adds `tapEffect` plus `TapBonus` seconds to the season timer.
			if(FSM.buildingNumber.Value == 5 && StoreTablePresenter.Instance.fingerofTime){
				// tapping with finger of time
				AchievementPresenter.Instance.AddPoint(AchievementTypes.TAP, 1f);
				ProgressingEvolution(playerPersistence.tapEffect.Value + BonusPresenter.Instance.TapBonus);
				// `Random.Range` with ints excludes 100, so `goldChance` reads as a percentage.
				if (UnityEngine.Random.Range(0,100) < SelectStudioPresenter.Instance.goldChance) {
                    TapEffectCollection.Instance.playEffect(true);
				}
			}
		}

		/// <summary>
		/// Production seconds are scaled by the production bonus. On reaching `collectTime`,
		/// progress resets to 0 and any excess is dropped, so at most one payout happens per tick.
		/// Example: collect time 5, bonus 2, tick 0.5 pays every 5 ticks.
		/// </summary>
		void Progressing (float deltaTime) {
			durationProgress.Value += deltaTime * bonusPres.tvShowProductionBonus;
			if(durationProgress.Value >= collectTime){
				durationProgress.Value = 0;
				int index = Array.FindIndex(Database.TVShow.ToArray(), w => w.G2U_ID == model.G2U_ID) - 1;
				BonusPresenter.Instance.AppearShow_Coin(yieldPerCollect.Value, index, model.showName);
			}
		}

		/// <summary>
		/// The show becomes evolvable once its level reaches the current milestone's level cap.
		/// With no milestones left, it never does.
		/// </summary>
		void CheckNextMilestone() {
			if(milestone < Database.ShowMilestone.Count){
				if(level.Value >= tvShowTablePresenter.showMilestoneModels[milestone].levelCap){
					isEvolvable.Value = true;
				}else{
					isEvolvable.Value = false;
				}
			}else{
				isEvolvable.Value = false;
			}
		}

		void StartNextSeason() {
			// The next-season price comes from `EvolvePrice`. Nothing changes if the coin charge
			// fails.
			if (!playerPersistence.UseCost(CostType.COIN, EvolvePrice, ItemTypes.TVSHOW, ItemID.NEXTSEASON)) return;
			durationTimeEvolving.Value = Database.ShowWaiting[season.Value-1].WaitingTime;
			durationProgressEvolving.Value = 0;
			SaveFinishDuration();
			CalculateGemSkip();
			// Setting `EVOLVING` swaps `Progressing` for `ProgressingEvolution` through the
			// `OnEnable` subscription and persists the new status.
			status.Value = ShowStatus.EVOLVING;
			saveStatus ();
		}

		/// <summary>
		/// Perk targets depend on type. Cost, time and cast-yield perks target this show's ID.
		/// Genre and talent perks take the milestone's target ID. All others get an empty target,
		/// which the matching loops treat as applying to every show.
		/// </summary>
		void SavePerk(TVShowMilestoneModel milestoneModel) {
			int index = Array.FindIndex(Database.TVShow.ToArray(), w => w.G2U_ID == model.G2U_ID) - 1;

			PerkModel tempPerkModel;

			if ( milestoneModel.perkTypes[index] == PerkType.TV_COST || milestoneModel.perkTypes[index] == PerkType.TV_TIME || milestoneModel.perkTypes[index] == PerkType.CAST_YIELD) {
				tempPerkModel = new PerkModel(milestoneModel.perkTypes[index], milestoneModel.perkAmounts[index], new string[] { model.G2U_ID });
			}else if ( milestoneModel.perkTypes[index] == PerkType.GENRE_MULT || milestoneModel.perkTypes[index] == PerkType.TALENT_YIELD) {
				tempPerkModel = new PerkModel(milestoneModel.perkTypes[index], milestoneModel.perkAmounts[index], new string[] { milestoneModel.targetID[index] });
			}else{
				tempPerkModel = new PerkModel(milestoneModel.perkTypes[index], milestoneModel.perkAmounts[index], new string[] { string.Empty });
			}	
			perkModel
				.Add(tempPerkModel);
			
			prize.SavePerk(tempPerkModel);
		}
		#endregion

		#region calculate
        /// <summary>
        /// Price is base times multiplier raised to the level, times each matching `TV_COST` perk,
        /// then rounded. Example: base 100, multiplier 1.15, level 2 gives 132.25, rounded to 132.
        /// </summary>
        public void CalculateUpgradePrice() {
            _upgradePrice = model.baseUpgradePrice;

			_upgradePrice *=  Math.Pow (model.priceMultiplier, level.Value);
        	for (int i = 0; i < PerkPersistence.SavedPerk.Count; i++) {
                PerkModel tempPerk = PerkPersistence.SavedPerk [i];
                if (tempPerk.type == PerkType.TV_COST) {
                    for (int j = 0; j < tempPerk.targetID.Length; j++) {
                        if (tempPerk.targetID[j] == string.Empty || tempPerk.targetID[j] == model.G2U_ID || tempPerk.targetID[j] == "all") {
                            _upgradePrice = _upgradePrice * tempPerk.amount;
                            break;
                        }
                    }
                }
			}
            _upgradePrice = Math.Round(_upgradePrice);
            upgradePrice.Value = _upgradePrice;
        }

		public double EvolvePrice {
			get { return upgradePrice.Value * Database.World.evoCostMultiplier; }
		}

        public ShowItemView GetItemView {
            get { return view; }
        }

		/// <summary>
		/// Yield per payout is base per second times level times base collect time, then income
		/// perks. Level 0 yields 0. `TV_TIME` perks shorten `collectTime` but do not reduce this
		/// amount.
		/// </summary>
		public void CalculateYield() {
        	_yieldPerCollect = model.baseYieldPerSec;
        	_yieldPerCollect *= level.Value;
            _yieldPerCollect *= model.baseCollectTime;

        	for (int i = 0; i < PerkPersistence.SavedPerk.Count; i++) {
                
                PerkModel tempPerk = PerkPersistence.SavedPerk[i];
                if(tempPerk.type == PerkType.ALL_INCOME) {
                    _yieldPerCollect = _yieldPerCollect*tempPerk.amount;
                } else if(tempPerk.type == PerkType.CAST_YIELD) { 
                    for (int j = 0; j < tempPerk.targetID.Length; j++) {
                        if (tempPerk.targetID[j] == string.Empty || tempPerk.targetID[j] == model.G2U_ID || tempPerk.targetID[j] == "all") {
                            _yieldPerCollect = _yieldPerCollect * tempPerk.amount;
                            break;
                        }
                    }
                }
        	}
            yieldPerCollect.Value = _yieldPerCollect;
        }

		/// <summary>
		/// Applies matching `TV_TIME` multipliers with a 1-second floor. Example: base 3 s times a
		/// 0.25 perk gives 0.75, which is raised to 1.
		/// </summary>
		public void CalculateCollectTime() {
			_collectTime = model.baseCollectTime;
			
			for (int i = 0; i < PerkPersistence.SavedPerk.Count; i++) {
        		PerkModel tempPerk = PerkPersistence.SavedPerk[i];
				if(tempPerk.type == PerkType.TV_TIME) {
                    for (int j = 0; j < tempPerk.targetID.Length; j++) {
                        if (tempPerk.targetID[j] == string.Empty || tempPerk.targetID[j] == model.G2U_ID || tempPerk.targetID[j] == "all") {
                            _collectTime = _collectTime * tempPerk.amount;
                            break;
                        }
                    }
                }
			}

			if(_collectTime < 1){
				collectTime = 1;
			}else{
				collectTime = _collectTime;
			}
		}
		#endregion

		#region save and load
		
        
        void CloudSaveShow () {
			if(status.Value == ShowStatus.UNLOCKED){
			}
		}

		#region save
		/// <summary>
		/// Progress and level are written only while unlocked, so a locked or evolving show keeps
		/// its last unlocked values on disk.
		/// </summary>
		void SaveDurationProgressShow () {
			if(status.Value == ShowStatus.UNLOCKED){
				Persistence.SaveToString(durationProgress.Value, durationProgressKey);
			}
		}

		void SaveLevelShow() {
			if (status.Value == ShowStatus.UNLOCKED) {
				Persistence.SaveToString(level.Value, levelKey);
			}
		}

		/// <summary>
		/// Rebuilds `perkModel` from every passed milestone whose level cap the current level
		/// reaches.
		/// </summary>
		public void LoadPerk() {
			perkModel.Clear ();
			for (int i = 0; i < milestone; i++) {
				if ( level.Value >= tvShowTablePresenter.showMilestoneModels[i].levelCap && i < milestone) {
					SavePerk (tvShowTablePresenter.showMilestoneModels [i]);
				}
			}
		}

		void SaveMilestoneShow() {
			if (status.Value == ShowStatus.UNLOCKED) {
				Persistence.SaveToString(milestone, milestoneKey);
			}
		}

		void SaveSeasonShow() {
			if (status.Value == ShowStatus.UNLOCKED) {
				Persistence.SaveToString(season.Value, seasonKey);
			}
		}
		
		/// <summary>
		/// Evolution values may also be written while unlocked, so `StartNextSeason`'s reset
		/// reaches storage before the status changes.
		/// </summary>
		public void SaveDurationProgressEvolutionShow() {
			if(status.Value == ShowStatus.UNLOCKED || status.Value == ShowStatus.EVOLVING) {
				Persistence.SaveToString(durationProgressEvolving.Value,durationProgressEvolvingKey);
			}
		}
		
		public void SaveDurationTimeShow() {
			if(status.Value == ShowStatus.UNLOCKED || status.Value == ShowStatus.EVOLVING) {
				Persistence.SaveToString(durationTimeEvolving.Value,durationTimeEvolvingKey);
			}
		}
		
		public void SaveFinishDuration(){
			if (status.Value == ShowStatus.EVOLVING) {
                TimeManager.Instance.getServerTime(saveFinishDuration);
			}
		}

		/// <summary>
		/// The finish timestamp is server time plus the remaining seconds. Example: total 600,
		/// progress 100, now 12:00:00 gives 12:08:20. `unPauseMovieDuration` reads it back.
		/// </summary>
		void saveFinishDuration(bool success, DateTime? timeTemp) {
			if (success == true) {
                CurrentTime = (DateTime)timeTemp;
                Persistence.SaveToString(CurrentTime, CurrentTimeKey);
				DateTime futureTime = timeTemp.Value.AddSeconds(durationTimeEvolving.Value - durationProgressEvolving.Value);
				Persistence.SaveToString (futureTime, finishdurationTimeKey);
			}
		}
        #endregion
        #region load

        /// <summary>
        /// Each loaded value is written back through its status-gated save. The level is loaded
        /// before the milestone and status, so the explicit `CheckNextMilestone` below re-evaluates
        /// with all three in place.
        /// </summary>
        public void LoadShow() {
			if(Persistence.Exists(durationProgressKey)) {
				durationProgress.Value = Utility.ObjectConversion<double>(Persistence.LoadObject(durationProgressKey));
                SaveDurationProgressShow();
            }
            if(Persistence.Exists(levelKey)) {
                level.Value = Utility.ObjectConversion<int>(Persistence.LoadObject(levelKey));
				SaveLevelShow();
			} 
            if(Persistence.Exists(milestoneKey)) {
                milestone = Utility.ObjectConversion<int>(Persistence.LoadObject(milestoneKey));
                SaveMilestoneShow();
            }
            if (Persistence.Exists(seasonKey)) {
                season.Value = Utility.ObjectConversion<int>(Persistence.LoadObject(seasonKey));
                SaveSeasonShow();
            }
            if (Persistence.Exists(showStatusKey)) {
                status.Value = (ShowStatus)Utility.ObjectConversion<int>(Persistence.LoadObject(showStatusKey));
                saveStatus();
            }

            CheckNextMilestone();

            if (status.Value == ShowStatus.EVOLVING) {
                if (Persistence.Exists(durationTimeEvolvingKey)) {
                    durationTimeEvolving.Value = Utility.ObjectConversion<float>(Persistence.LoadObject(durationTimeEvolvingKey));
                } else {
                    durationTimeEvolving.Value = Database.ShowWaiting[season.Value - 1].WaitingTime;
                }
                durationProgressEvolving.Value = Utility.ObjectConversion<float>(Persistence.LoadObject(durationProgressEvolvingKey));
                // While evolving, progress is advanced by the span between the saved server time
                // and the saved last login.
                if (Persistence.Exists(CurrentTimeKey) && Persistence.Exists("player/lastlogin")) {
                    CurrentTime = Utility.ObjectConversion<DateTime>(Persistence.LoadObject(CurrentTimeKey));
                    System.TimeSpan timecheck;

                    DateTime lastLogin = Utility.ObjectConversion<DateTime>(Persistence.LoadObject("player/lastlogin"));
                    timecheck = CurrentTime - lastLogin;
                    durationProgressEvolving.Value += (float)timecheck.TotalSeconds;
                }
                CalculateGemSkip();
            }
        }


		#endregion
		#endregion

		#region key saving
		/// <summary>
		/// Built in `Initialize` from the model's `G2U_ID` as `show/&lt;id&gt;/&lt;field&gt;`.
		/// </summary>
		string durationProgressKey;
		string levelKey;
		string milestoneKey;
        string seasonKey;
		string finishdurationTimeKey;
        string showStatusKey;
		string durationProgressEvolvingKey;
		string durationTimeEvolvingKey;
		#endregion
	}
}
