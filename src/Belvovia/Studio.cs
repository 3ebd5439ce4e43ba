using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UniRx;
using I2.Loc;
using MovementEffects;
using GameAnalyticsSDK;
using Belvovia.Ads;
using Belvovia.Bonus;
using Belvovia.PopUp;
using Belvovia.Achievements;

namespace Belvovia
{
	// One studio of the studio page (three, children of SelectStudioPresenter): START -> (genre, cast) PROGRESS
	// -> FINISH -> claimed through the Launching pop-up -> START. Studios 2 and 3 stay LOCKED_ADS until unlocked
	// for good (director level or purchase), or opened for one movie by an ad or by the third-talent tutorial.
	public class Studio : MonoBehaviour
	{
		[HideInInspector] public StudioItemView view;
		[HideInInspector] public StudioEffectView effectView;
		public CircleItemView circleItemView;
		public int studioNumber;
		public int tutorialBonus;

		public ReactiveProperty<StudioStatus> status = new ReactiveProperty<StudioStatus>(StudioStatus.START);
		public ReactiveProperty<Talent[]> featuring = new ReactiveProperty<Talent[]>(new Talent[0]);
		public ReactiveProperty<Genre> genre = new ReactiveProperty<Genre>();
		public ReactiveProperty<Sprite> icon = new ReactiveProperty<Sprite>();
		public FloatReactiveProperty durationTime = new FloatReactiveProperty(1f);
		public FloatReactiveProperty durationProgress = new FloatReactiveProperty(0f);
		public DoubleReactiveProperty incomeByDirector = new DoubleReactiveProperty(0);
		public FloatReactiveProperty gemToSkip = new FloatReactiveProperty(1f);
		public BoolReactiveProperty Notif = new BoolReactiveProperty(false);
		public double[] affinity = new double[3];

		public CompositeDisposable disposablesProgressing = new CompositeDisposable();
		public CompositeDisposable disposablesStateView = new CompositeDisposable();
		public CompositeDisposable disposablesStatusView = new CompositeDisposable();
		CompositeDisposable disposables = new CompositeDisposable();
		CompositeDisposable disposablesState = new CompositeDisposable();
		CompositeDisposable disposablesStatus = new CompositeDisposable();

		string statusKey, genreKey, featuringKey, durationTimeKey, durationProgressKey, incomeKey, finishKey, tutorialBonusKey, unlockKey, permanentKey;
		const string CurrentTimeKey = "player/currentTime";

		FSM FSM { get { return FSM.Instance; } }
		StudioPresenter studioPresenter { get { return StudioPresenter.Instance; } }
		PlayerPersistence playerPersistence { get { return PlayerPersistence.Instance; } }

		public Studio InitializeAndGet(StudioItemView view, StudioEffectView effectView, int number)
		{
			clearDisposable();
			this.view = view;
			this.effectView = effectView;
			studioNumber = number;

			string key = "studio/" + number + "/";
			statusKey = key + "status";
			genreKey = key + "genre";
			featuringKey = key + "featuring";
			durationTimeKey = key + "durationTime";
			durationProgressKey = key + "durationProgress";
			incomeKey = key + "incomeByDirector";
			finishKey = key + "finishMovieDuration";
			tutorialBonusKey = key + "tutorialBonus";
			unlockKey = "studio/unlockStudio" + (number + 1);
			permanentKey = unlockKey + "permanent";

			if (Persistence.Exists(tutorialBonusKey))
				tutorialBonus = Utility.ObjectConversion<int>(Persistence.LoadObject(tutorialBonusKey));
			LoadMovie();

			circleItemView.studio = this;
			circleItemView.Initialize();
			circleItemView.button.OnClickAsObservable().Subscribe(_ => BuildingScrollSnap.Instance.GotoBuilding(3)).AddTo(disposables);

			status.Subscribe(s =>
			{
				Listen(s == StudioStatus.PROGRESS);
				Notif.Value = s == StudioStatus.FINISH;
				if (s != StudioStatus.PROGRESS && s != StudioStatus.FINISH)
					ReleaseCast();
				Persistence.SaveToString((int)s, statusKey);
			}).AddTo(disposables);

			Notif.Subscribe(notif =>
			{
				circleItemView.innerNotif.isFinish = notif;
				if (notif) circleItemView.innerNotif.OpenNotif(); else circleItemView.innerNotif.CloseNotif();
				if (StudioNotifPresenter.Instance != null)
					StudioNotifPresenter.Instance.ChangeNotif();
			}).AddTo(disposables);

			durationProgress.Where(_ => status.Value == StudioStatus.PROGRESS)
				.Subscribe(progress => Persistence.SaveToString(progress, durationProgressKey)).AddTo(disposables);

			return this;
		}

		public void Open()
		{
			disposablesStatus.Clear();
			status.Subscribe(ChangeObserver).AddTo(disposablesStatus);
		}

		public void Close()
		{
			disposablesState.Clear();
			disposablesStatus.Clear();
		}

		public void clearDisposable()
		{
			disposables.Clear();
			disposablesState.Clear();
			disposablesStatus.Clear();
			disposablesStateView.Clear();
			disposablesStatusView.Clear();
			disposablesProgressing.Clear();
			Listen(false);
		}

		void OnDestroy()
		{
			Listen(false);
		}

		// the movie advances each second, on taps on the studio page, and catches up after a pause
		void Listen(bool progressing)
		{
			TimeManager.onTickE -= Progressing;
			TapAnywherePresenter.onTapE -= tapProgressing;
			TimeManager.PauseEvent -= PauseMovieDuration;
			TimeManager.unPauseEvent -= UnPauseMovieDuration;
			if (!progressing)
				return;
			TimeManager.onTickE += Progressing;
			TapAnywherePresenter.onTapE += tapProgressing;
			TimeManager.PauseEvent += PauseMovieDuration;
			TimeManager.unPauseEvent += UnPauseMovieDuration;
		}

		void ChangeObserver(StudioStatus nextStatus)
		{
			disposablesState.Clear();

			switch (nextStatus)
			{
				case StudioStatus.START:
					view.makeAMovieBtn_start.OnClickAsObservable().Subscribe(_ =>
					{
						SoundEffect.Instance.PlaySound(studioPresenter.ButtonSound);
						studioPresenter.studioChosen = this;
						FSM.PushState(FSM.stateSelectGenre, TransitionType.Building);
					}).AddTo(disposablesState);
					break;
				case StudioStatus.PROGRESS:
					gemToSkip.Subscribe(_ => RefreshSkipGem()).AddTo(disposablesState);
					playerPersistence.gem.Subscribe(_ => RefreshSkipGem()).AddTo(disposablesState);
					durationProgress.Subscribe(progress =>
					{
						view.adSkipText.text = durationTime.Value - progress <= Database.World.videoAdsCutTime
							? LocalizationManager.GetTermTranslation("Extra/FINISH")
							: string.Format(LocalizationManager.GetTermTranslation("Extra/SKIPTIMER"), Database.World.videoAdsCutTime / 60);
					}).AddTo(disposablesState);
					view.skipGemBtn_progress.OnClickAsObservable().Subscribe(_ =>
					{
						SoundEffect.Instance.PlaySound(studioPresenter.ButtonSound);
						SkipGemConfirm();
					}).AddTo(disposablesState);
					view.skipAdBtn_progress.OnClickAsObservable().Subscribe(_ =>
					{
						SoundEffect.Instance.PlaySound(studioPresenter.ButtonSound);
						AdsManager.Instance.showVideoAds(SkipAds, AdsType.Skip_Movie, true);
						GameAnalytics.NewDesignEvent("BUTTON:SKIP:MOVIE_ADS");
					}).AddTo(disposablesState);
					break;
				case StudioStatus.FINISH:
					view.finishBtn_finish.OnClickAsObservable().Subscribe(_ =>
					{
						SoundEffect.Instance.PlaySound(studioPresenter.ButtonSound);
						Finish();
					}).AddTo(disposablesState);
					break;
				case StudioStatus.LOCKED_ADS:
					view.unlockBtn_lockedAds.OnClickAsObservable().Subscribe(_ =>
					{
						SoundEffect.Instance.PlaySound(studioPresenter.ButtonSound);
						WatchAdsPresenter.Instance.adsType = "Studio";
						FSM.PushState(FSM.statePopUpWatchAds, TransitionType.PopUp, this);
					}).AddTo(disposablesState);
					view.unlockPermanent.OnClickAsObservable().Subscribe(_ =>
					{
						SoundEffect.Instance.PlaySound(studioPresenter.ButtonSound);
						// studio 3 costs gems and asks first; studio 2 costs coins
						if (studioNumber == 2)
						{
							BuyConfirmationPresenter.Instance.buyType = "Studio";
							FSM.PushState(FSM.statePopUpBuyConfirmation, TransitionType.PopUp, this);
						}
						else
						{
							UnlockPermanent();
						}
					}).AddTo(disposablesState);
					break;
			}
		}

		void RefreshSkipGem()
		{
			view.gemSkipText.text = gemToSkip.Value.ToString();
			view.skipGemBtn_progress.interactable = playerPersistence.gem.Value >= gemToSkip.Value;
		}

		public void StartMakingMovie(Genre genre, Talent[] cast, float duration)
		{
			this.genre.Value = genre;
			featuring.Value = cast;
			icon.Value = genre.icon;
			durationTime.Value = duration;
			durationProgress.Value = 0;
			effectView.InitializeEffect(genre);
			if (tutorialBonus > 0 && !Persistence.Exists(permanentKey))
				SetTutorialBonus(tutorialBonus - 1);
			GetIncomeByDirector(false);
			CalculateGemSkip();

			Persistence.SaveToString(genre.model.G2U_ID, genreKey);
			Persistence.SaveToString(string.Join(",", cast.Select(t => t.id.ToString()).ToArray()), featuringKey);
			Persistence.SaveToString(duration, durationTimeKey);
			Persistence.SaveToString(0f, durationProgressKey);
			Persistence.SaveToString(incomeByDirector.Value, incomeKey);
			TimeManager.Instance.saveDurationTime(duration, 0f, finishKey);
			status.Value = StudioStatus.PROGRESS;

			GlobalGameEvent.OnSendCloudMakeMovie();
			if (playerPersistence.movieCount.Value > 0)
				studioPresenter.skipmovieTutorial.Initialize(this);
		}

		// coins of the movie: (talents' income + director income) per production second, times the production time
		// (duration x timeDivider, as LaunchingView shows it), the match bonus of the cast's genre affinity, and the
		// genre perks. A talent counts its affinity once per movie (LaunchingView zeroes repeats).
		public double GetIncomeByDirector(bool discoverNew)
		{
			Talent[] cast = featuring.Value;
			int genreIndex = Database.Genre.FindIndex(w => w.G2U_ID == genre.Value.model.G2U_ID);
			double talentIncome = 0;
			for (int i = 0; i < affinity.Length; i++)
			{
				affinity[i] = 0;
				if (i < cast.Length)
				{
					talentIncome += cast[i].income.Value;
					if (Array.FindIndex(cast, 0, i, w => w.model.G2U_ID == cast[i].model.G2U_ID) < 0)
						affinity[i] = cast[i].model.affinity[genreIndex];
				}
			}

			int match = (int)(affinity[0] + affinity[1] + affinity[2]);
			if (discoverNew)
				match += LaunchingPresenter.Instance.secretMovieModel.affinityBonus;
			match = Mathf.Clamp(match, 0, Database.MovieMatch.Count - 1);

			float productionTime = durationTime.Value * (float)Database.TVShow[0].timeDivider;
			double income = talentIncome * productionTime + playerPersistence.GetIncomeByDirector(productionTime);
			income *= Database.MovieMatch[match].matchBonus;

			for (int i = 0; i < PerkPersistence.SavedPerk.Count; i++)
			{
				PerkModel perk = PerkPersistence.SavedPerk[i];
				if (perk.type == PerkType.GENRE_MULT && perk.targetID.Any(id => id == string.Empty || id == "all" || id == genre.Value.model.G2U_ID))
					income *= perk.amount;
			}

			incomeByDirector.Value = income;
			return income;
		}

		void Progressing(float deltaTime)
		{
			durationProgress.Value += deltaTime;
			CalculateGemSkip();
			CheckIfFinish();
		}

		void tapProgressing()
		{
			if (FSM.buildingNumber.Value != 3)
				return;

			// one achievement point and one finger-of-gold roll per tap, however many studios are filming
			bool first = SelectStudioPresenter.Instance.studios.Find(s => s.status.Value == StudioStatus.PROGRESS) == this;
			Progressing(playerPersistence.tapEffect.Value + BonusPresenter.Instance.TapBonus);
			if (first)
			{
				AchievementPresenter.Instance.AddPoint(AchievementTypes.TAP, 1);
				if (UnityEngine.Random.Range(0, 100) < SelectStudioPresenter.Instance.goldChance)
					TapEffectCollection.Instance.playEffect(true);
			}
		}

		void CalculateGemSkip()
		{
			int gems = Mathf.CeilToInt((durationTime.Value - durationProgress.Value) / Database.World.gemsDivider);
			gemToSkip.Value = Mathf.Clamp(gems, 1, Database.World.gemsMaxCut);
		}

		void CheckIfFinish()
		{
			if (status.Value == StudioStatus.PROGRESS && durationProgress.Value >= durationTime.Value)
			{
				durationProgress.Value = durationTime.Value;
				status.Value = StudioStatus.FINISH;

				if (FSM.current == FSM.statePopUpBuyConfirmation && BuyConfirmationPresenter.Instance.buyType == "Skip" && FSM.buildingNumber.Value == 3)
					FSM.PopState(TransitionType.PopUp);
			}
		}

		// Skip() finishes the movie; otherwise cut a fraction of the whole time (director's cut) or some seconds (ad)
		public void Skip(float timePercent = 0f, int timeDeduction = 0)
		{
			if (status.Value != StudioStatus.PROGRESS)
				return;

			float left = durationTime.Value - durationProgress.Value;
			float cut = left;
			if (timeDeduction > 0)
				cut = Math.Min(timeDeduction, left);
			else if (timePercent > 0f)
				cut = Math.Min(durationTime.Value * timePercent, left);

			durationProgress.Value += cut;
			AchievementPresenter.Instance.AddPoint(AchievementTypes.SKIP, 1);
			CalculateGemSkip();
			CheckIfFinish();
		}

		void SkipAds()
		{
			Timing.RunCoroutine(skipads());
		}

		IEnumerator<float> skipads()
		{
			yield return Timing.WaitForSeconds(1f);
			Skip(0f, Database.World.videoAdsCutTime);
		}

		void SkipGemConfirm()
		{
			BuyConfirmationPresenter.Instance.buyType = "Skip";
			Action skipGemCallback = SkipGem;
			var skipPopUpParam = new Dictionary<string, object>();
			skipPopUpParam.Add("curr", gemToSkip.Value);
			skipPopUpParam.Add("callback", skipGemCallback);
			FSM.PushState(FSM.statePopUpBuyConfirmation, TransitionType.PopUp, skipPopUpParam);
		}

		void SkipGem()
		{
			if (status.Value == StudioStatus.PROGRESS && playerPersistence.UseCost(CostType.GEM, gemToSkip.Value, ItemTypes.STUDIO, "SKIPMOVIE"))
			{
				Skip();
				GameAnalytics.NewDesignEvent("BUTTON:SKIP:MOVIE_GEM");
			}
		}

		// the movie is claimed: the studio is free again (or locks again after a sponsored movie) and the
		// Launching pop-up pays it out from this studio's genre, cast and time
		void Finish()
		{
			bool open = studioNumber == 0 || tutorialBonus > 0 || Persistence.Exists(permanentKey);
			if (!open)
			{
				Persistence.SaveToString(false, unlockKey);
				studioPresenter.CloseGate(studioNumber);
			}
			status.Value = open ? StudioStatus.START : StudioStatus.LOCKED_ADS;
			FSM.PushState(FSM.statePopUpLaunching, TransitionType.PopUp, this);
		}

		// a free studio holds no cast
		void ReleaseCast()
		{
			Talent[] held = featuring.Value.Where(t => t.studio.Value == this).ToArray();
			if (held.Length > 0)
				studioPresenter.FinishMakingMovie(held);
		}

		public void AfterWatchAds()
		{
			Unlock();
		}

		public void UnlockPermanent()
		{
			bool gem = studioNumber == 2;
			double cost = gem ? Database.Studio[1].gemPrice : Database.Studio[0].coinPrice;
			if (!playerPersistence.UseCost(gem ? CostType.GEM : CostType.COIN, cost, ItemTypes.STUDIO, "UNLOCKSTUDIO" + (studioNumber + 1)))
				return;

			Persistence.SaveToString(true, permanentKey);
			if (gem) UnlockPersistence.Instance.studio3 = true; else UnlockPersistence.Instance.studio2 = true;
			Unlock();
		}

		// hiring the third talent opens studio 2 for a few free movies
		public void TutorialThirdTalent()
		{
			if (Persistence.Exists(permanentKey))
				return;
			SetTutorialBonus(Database.World.openStudioTutorial);
			if (status.Value == StudioStatus.LOCKED_ADS)
				Unlock();
		}

		void Unlock()
		{
			Persistence.SaveToString(true, unlockKey);
			studioPresenter.OpenGate(studioNumber);
			status.Value = StudioStatus.START;
		}

		void SetTutorialBonus(int bonus)
		{
			tutorialBonus = bonus;
			Persistence.SaveToString(bonus, tutorialBonusKey);
			if (bonus > 0)
				view.WriteStudioTutorialBonus();
			else
				view.studioTutorialBonus.text = string.Empty;
		}

		void PauseMovieDuration()
		{
			TimeManager.Instance.saveDurationTime(durationTime.Value, durationProgress.Value, finishKey);
		}

		void UnPauseMovieDuration()
		{
			TimeManager.Instance.getServerTime((success, now) =>
			{
				if (success)
					CatchUp(now.Value);
			});
		}

		void CatchUp(DateTime now)
		{
			if (status.Value != StudioStatus.PROGRESS || !Persistence.Exists(finishKey))
				return;
			DateTime finish = Utility.ObjectConversion<DateTime>(Persistence.LoadObject(finishKey));
			durationProgress.Value = Math.Max(durationProgress.Value, durationTime.Value - (float)(finish - now).TotalSeconds);
			CalculateGemSkip();
			CheckIfFinish();
		}

		// a movie saved in progress or finished comes back with its genre, cast (back in the studio) and time
		void LoadMovie()
		{
			if (!Persistence.Exists(statusKey) || !Persistence.Exists(genreKey))
				return;
			var saved = (StudioStatus)Utility.ObjectConversion<int>(Persistence.LoadObject(statusKey));
			if (saved != StudioStatus.PROGRESS && saved != StudioStatus.FINISH)
				return;

			string genreId = Utility.ObjectConversion<string>(Persistence.LoadObject(genreKey));
			genre.Value = Utility.InstantiateGenre(Database.Genre.Find(w => w.G2U_ID == genreId), null, transform);
			icon.Value = genre.Value.icon;
			List<Talent> talents = TalentTablePresenter.Instance.talents;
			featuring.Value = Utility.ObjectConversion<string>(Persistence.LoadObject(featuringKey)).Split(',')
				.Select(id => talents.Find(t => t.id.ToString() == id)).Where(t => t != null).ToArray();
			durationTime.Value = Utility.ObjectConversion<float>(Persistence.LoadObject(durationTimeKey));
			if (Persistence.Exists(durationProgressKey))
				durationProgress.Value = Utility.ObjectConversion<float>(Persistence.LoadObject(durationProgressKey));
			incomeByDirector.Value = Utility.ObjectConversion<double>(Persistence.LoadObject(incomeKey));

			for (int i = 0; i < featuring.Value.Length; i++)
				featuring.Value[i].studio.Value = this;
			studioPresenter.AfterGate(featuring.Value);
			if (effectView.effects != null && effectView.effects.Length > 0)
				effectView.InitializeEffect(genre.Value);

			status.Value = saved;
			if (Persistence.Exists(CurrentTimeKey))
				CatchUp(TimeManager.Instance.CurrentTimePlusInGame());
			CalculateGemSkip();
		}
	}
}
