/*
 * Runs a repeating bonus car loop and is also the shared place where currency rewards are credited
 * and animated. After a random wait, AppearCarDelay picks a FREE or ADS type and shows the car.
 * Clicking the car opens a box, and the box's callback grants one reward. FREE rewards are picked
 * in AppearBox. ADS rewards are picked in adsChoice before the ad and granted in
 * afterWatchAdsDelay after it, and these two methods talk only through the RandomBonus field.
 * Timed rewards subscribe to TimeManager.onTickE and unsubscribe themselves once their progress
 * reaches the configured seconds. InitStart must run before appearCarDelay, because it is what
 * assigns car and box.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UniRx;
using UniRx.Triggers;
using MovementEffects;
using GameAnalyticsSDK;
using GameAnalyticsSDK.Setup;
using Belvovia.PopUp;
using Spine.Unity;
using I2.Loc;


namespace Belvovia.Bonus
{
	/// <summary>
	/// Scene singleton reached through Instance; it also implements the bonus and start-up
	/// initializer contracts used elsewhere in the game.
	/// </summary>
	public class BonusPresenter : MonoBehaviour, IBonus, InitializerStart
	{
		public BonusCarView carAds;
		public BonusCarView carFree;
		/// <summary>
		/// The car view in use; in this code only InitStart assigns it (to carAds), so both types
		/// are shown with the same car object.
		/// </summary>
		BonusCarView car;
		public BonusBoxView boxAds;
		public BonusBoxView boxFree;
		BonusBoxView box;
		public Transform bonusParent;
		public Transform coins;
		public Transform coinShow;
		public Transform[] studioSpread;
		public Animator[] showPropAnim;
		public Transform Gem;
		public int counter;
		public Transform StarPoint;
		List<BonusCoin> bonusCoins = new List<BonusCoin>();
		List<BonusCoin> bonusShowCoin = new List<BonusCoin>();
		public List<BonusCoin> bonusGems = new List<BonusCoin>();
		List<BonusCoin> bonusStarPoint = new List<BonusCoin>();
		/// <summary>
		/// Holds the single click subscription for the current car; it is created in OnEnable,
		/// cleared in DisappearCar and disposed in OnDisable.
		/// </summary>
		CompositeDisposable disposables;
		/// <summary>
		/// Written by adsChoice or showAccelerator. afterWatchAdsDelay checks only for "MovieCut"
		/// and "FreeGem", and any other value falls through to the coin reward.
		/// </summary>
		string RandomBonus;

		//HUD string
		public string BonusTitle;
		public string InfoBonus;

		public Animator[] coinAnim;
		public Animator[] gemAnim;
		public Animator[] ticketAnim;
		public Animator[] starAnim;

		[HideInInspector]
		public Sprite bonusIcon;
		BonusType currentType = BonusType.ADS;



		//Bonus tap
		public bool tapBonusFinish;
		public bool tvShowCutFinish;
		/// <summary>
		/// Seconds elapsed in each timed bonus, summed from tick deltas and set back to 0 when the
		/// configured length is reached; ShowSkill receives the current value when the toast opens.
		/// </summary>
		public FloatReactiveProperty TapBonusProgress = new FloatReactiveProperty(0f);
		public FloatReactiveProperty tvShowCutProgress = new FloatReactiveProperty(0f);

		public Spine.Unity.SkeletonAnimation DirectorsCutEffect;
		public GameObject TvShowCutEffect;
		/// <summary>
		/// Passed to FSM.PushState when the watch-ads popup opens. adsChoice sets it to false,
		/// while showAccelerator sets it to true.
		/// </summary>
		public bool Timebased;
		public float TapBonus;
		public double duration;
		double tempSpread;
		double tempLast;
		/// <summary>
		/// Multiplier read by show production: 1 means no boost, and it holds
		/// Database.BonusCar.showProductionBonus while the accelerator runs.
		/// </summary>
		public double tvShowProductionBonus = 1;
		public List<BonusCoin> BonusCoinTemp = new List<BonusCoin>();

		[Header("Audio Clip")]
		public AudioClip BoxClicked;
		public AudioClip CoinSound;
		public AudioClip CoinRainSound;
		public AudioClip gemSound;
		public AudioClip ButtonClick;
		public AudioClip DirectorCutSound;
		public AudioClip StarSound;
		public AudioClip ShowAcceleratorSound;
		//private
		static BonusPresenter instance;
		public static BonusPresenter Instance
		{
			get
			{
				// Unity's bool conversion is also false for a destroyed object, so a destroyed
				// instance triggers a new scene search.
				if (!instance)
					instance = FindObjectOfType<BonusPresenter>();
				return instance;
			}
		}

		void OnEnable()
		{
			// A fresh container each time the component is enabled, because UniRx disposes
			// anything added to an already-disposed CompositeDisposable straight away.
			disposables = new CompositeDisposable();
		}

		void OnDisable()
		{
			// Guard so a second disposal is skipped.
			if (!disposables.IsDisposed)
				disposables.Dispose();
		}

		/// <summary>
		/// Sets tapBonusFinish to true (no tap bonus running), initializes all four views, selects
		/// the ads car and box, and then reports completion through the optional callback.
		/// </summary>
		public void InitStart(Action callback)
		{
			tapBonusFinish = true;

			carAds.Initialize();
			carFree.Initialize();
			boxAds.Initialize();
			boxFree.Initialize();

			car = carAds;
			box = boxAds;

			if (callback != null) callback();
		}

		private FSM FSM
		{
			get
			{
				return FSM.Instance;
			}
		}

		private ToastPresenter toastPresenter
		{
			get
			{
				return ToastPresenter.Instance;
			}
		}

		public void appearCarDelay()
		{
			// Starts the car loop. Each appearance then schedules the next one through
			// DisappearCar, which the car calls back.
			Timing.RunCoroutine(AppearCarDelay());
		}

		void AppearCar()
		{
			car.Begin(DisappearCar, currentType);

			// Take(1) accepts only one click per appearance. For the ADS type, the ads box is
			// blocked from being pressed until AppearBonus_CarAds unblocks it.
			car.button.OnClickAsObservable().Take(1).Subscribe(_ =>
			{
				if (currentType == BonusType.ADS)
				{
					boxAds.cantPress.SetActive(true);
				}
				car.OnClick(AppearBox);
				SoundEffect.Instance.PlaySound(BoxClicked);
				
			}).AddTo(disposables);
		}

		/// <summary>
		/// Callback passed to car.Begin. It drops the old click subscription before the next
		/// AppearCar adds a new one, so clicks never stack up across appearances.
		/// </summary>
		void DisappearCar()
		{
			if (disposables.Count > 0)
				disposables.Clear();

			Timing.RunCoroutine(AppearCarDelay());
		}

		/// <summary>
		/// Picks and starts the box reward. FREE rolls depend on two facts: whether any studio is
		/// in PROGRESS and whether any show is UNPURCHASED. ADS defers the choice to
		/// AppearBonus_CarAds.
		/// </summary>
		void AppearBox()
		{
			if (currentType == BonusType.FREE)
			{
				GameAnalytics.NewDesignEvent("BUTTON:BONUSCAR:BOXCLICKED");
				bool HaveStudio = false;
				bool HaveShow = false;
				// Checks exactly the first three studios, so studios must hold at least three
				// entries.
				for (int i = 0; i < 3; i++)
				{
					if (SelectStudioPresenter.Instance.studios[i].status.Value == StudioStatus.PROGRESS)
					{
						HaveStudio = true;
					}
				}

				for (int j = 0; j < TVShowTablePresenter.Instance.shows.Count; j++)
				{
					if (TVShowTablePresenter.Instance.shows[j].status.Value == ShowStatus.UNPURCHASED)
					{
						HaveShow = true;
					}
				}

				// The integer Range excludes 100, so rand is 0–99. For example, rand <= 33 covers
				// 34 values, 34–66 covers 33 and 67–99 covers 33; with rand <= 50 the split is 51
				// to 49.
				int rand = UnityEngine.Random.Range(0, 100);
				double WorthCoin = StoreTablePresenter.Instance.GetWorthCoin(Database.BonusCar.freeCoinBonus);
				//Studio, bonus raining
				if (HaveStudio == true && HaveShow == true)
				{
					if (rand <= 33)
					{
						string bonusId = "bonus_00";
						// The box x is offset from the car by 2.5 times the car's x scale, so a
						// mirrored car flips the side. Example: car x 1, scale -1 gives 3.5; scale
						// 1 gives -1.5.
						box.Begin(car.transform.localPosition.x - 2.5f * car.transform.localScale.x, currentType, () =>
						{
							AppearBonus_Car(WorthCoin, LocalizationManager.GetTermTranslation("Bonus Car Name/" + bonusId));
						});

						// The coin toast is shown as soon as the box begins, while the coins are
						// credited only in the box callback.
						toastPresenter.Show(LocalizationManager.GetTermTranslation("Bonus Car Name/" + bonusId), string.Format(LocalizationManager.GetTermTranslation("Bonus Car Abilities/" + bonusId), Utility.ToAbbreviation(WorthCoin)), "Icon/Bonus/" + bonusId);
					}
					else if (rand <= 66)
					{
						string bonusId = "bonus_04";
						BonusTitle = LocalizationManager.GetTermTranslation("Bonus Car Name/" + bonusId);
						// The percentage is (multiplier − 1) × 100. Example: a bonus of 1.5 gives
						// "+50%". BonusTitle and InfoBonus are HUD strings read by other code.
						InfoBonus = string.Format(LocalizationManager.GetTermTranslation("Bonus Car Abilities/" + bonusId), "+" + (((Database.BonusCar.showProductionBonus - 1) / 1) * 100).ToString("G15") + "%");

						box.Begin(car.transform.localPosition.x - 2.5f * car.transform.localScale.x, currentType, () =>
						{
							showAccelerator(bonusId);
						});
					}
					else
					{
						string bonusId = "bonus_02";
						box.Begin(car.transform.localPosition.x - 2.5f * car.transform.localScale.x, currentType, () =>
						{
							// tapBonusFinish drops to false at once, but TapBonus is set and
							// ticking starts only 0.9 s later, in delayTapBonus.
							Timing.RunCoroutine(delayTapBonus());
							tapBonusFinish = false;
							toastPresenter.ShowSkill(LocalizationManager.GetTermTranslation("Bonus Car Name/" + bonusId), string.Format(LocalizationManager.GetTermTranslation("Bonus Car Abilities/" + bonusId), "+" + Database.BonusCar.freeTapBonus), TapBonusProgress.Value, Database.BonusCar.freeTapBonusSecond, "Icon/Bonus/" + bonusId, "Tap");
						});
					}
				}
				//bonus shows
				else if (HaveStudio == false && HaveShow == true)
				{
					// With no studio in progress, the roll is only between coins and the show
					// accelerator.
					if (rand <= 50)
					{
						string bonusId = "bonus_00";
						box.Begin(car.transform.localPosition.x - 2.5f * car.transform.localScale.x, currentType, () =>
						{
							AppearBonus_Car(WorthCoin, LocalizationManager.GetTermTranslation("Bonus Car Name/" + bonusId));
						});
						toastPresenter.Show(LocalizationManager.GetTermTranslation("Bonus Car Name/" + bonusId), string.Format(LocalizationManager.GetTermTranslation("Bonus Car Abilities/" + bonusId), Utility.ToAbbreviation(WorthCoin)), "Icon/Bonus/" + bonusId);
					}
					else
					{
						string bonusId = "bonus_04";
						box.Begin(car.transform.localPosition.x - 2.5f * car.transform.localScale.x, currentType, () =>
						{
							showAccelerator(bonusId);
						});
					}
				}
				//studio
				else if (HaveShow == false && HaveStudio == true)
				{
					// With no show left to buy, the roll is only between coins and the tap bonus.
					if (rand <= 50)
					{
						string bonusId = "bonus_00";
						box.Begin(car.transform.localPosition.x - 2.5f * car.transform.localScale.x, currentType, () =>
						{
							AppearBonus_Car(WorthCoin, LocalizationManager.GetTermTranslation("Bonus Car Name/" + bonusId));
						});
						toastPresenter.Show(LocalizationManager.GetTermTranslation("Bonus Car Name/" + bonusId), string.Format(LocalizationManager.GetTermTranslation("Bonus Car Abilities/" + bonusId), Utility.ToAbbreviation(WorthCoin)), "Icon/Bonus/" + bonusId);
					}
					else
					{
						string bonusId = "bonus_02";
						box.Begin(car.transform.localPosition.x - 2.5f * car.transform.localScale.x, currentType, () =>
						{
							Timing.RunCoroutine(delayTapBonus());
							tapBonusFinish = false;
							toastPresenter.ShowSkill(LocalizationManager.GetTermTranslation("Bonus Car Name/" + bonusId), string.Format(LocalizationManager.GetTermTranslation("Bonus Car Abilities/" + bonusId), "+" + Database.BonusCar.freeTapBonus), TapBonusProgress.Value, Database.BonusCar.freeTapBonusSecond, "Icon/Bonus/" + bonusId, "Tap");
						});
					}
				}
				else if (HaveShow == false && HaveStudio == false)
				{
					// With neither condition met, the FREE box always gives coins.
					string bonusId = "bonus_00";
					box.Begin(car.transform.localPosition.x - 2.5f * car.transform.localScale.x, currentType, () =>
					{
						AppearBonus_Car(WorthCoin, LocalizationManager.GetTermTranslation("Bonus Car Name/" + bonusId));
					});
					toastPresenter.Show(LocalizationManager.GetTermTranslation("Bonus Car Name/" + bonusId), string.Format(LocalizationManager.GetTermTranslation("Bonus Car Abilities/" + bonusId), Utility.ToAbbreviation(WorthCoin)), "Icon/Bonus/" + bonusId);
				}
			}
			else
				box.Begin(car.transform.localPosition.x - 2.5f * car.transform.localScale.x, currentType, AppearBonus_CarAds, true);
		}

		/// <summary>
		/// Starts the show-production boost. It sets the multiplier and subscribes tvShowCutSecond
		/// to ticks, and checkShowProductionFinish undoes both. It also turns on the acceleration
		/// effect for every show that is not LOCKED.
		/// </summary>
		void showAccelerator(string bonusId)
		{
			duration = Database.BonusCar.showProductionSecond;
			Timebased = true;
			RandomBonus = "TvShowCut";
			bonusIcon = Utility.GetIcon("Icon/Bonus/" + bonusId);
			tvShowCutFinish = false;
			TimeManager.onTickE += tvShowCutSecond;
			tvShowProductionBonus = Database.BonusCar.showProductionBonus;
			SoundEffect.Instance.PlaySound(ShowAcceleratorSound);
			for (int i = 0; i < TVShowTablePresenter.Instance.shows.Count; i++)
			{
				if (!(TVShowTablePresenter.Instance.shows[i].status.Value == ShowStatus.LOCKED))
				{
					TVShowTablePresenter.Instance.shows[i].view.ShowAcceleration.gameObject.SetActive(true);
					TVShowTablePresenter.Instance.shows[i].view.ShowAcceleration.Play("ShowAcceleration");
				}
			}
			TvShowCutEffect.SetActive(true);
			// The seconds are passed as an extra format argument, so the localized term may show
			// them.
			toastPresenter.ShowSkill(LocalizationManager.GetTermTranslation("Bonus Car Name/" + bonusId), string.Format(LocalizationManager.GetTermTranslation("Bonus Car Abilities/" + bonusId), "+" + (((Database.BonusCar.showProductionBonus - 1) / 1) * 100).ToString("G15") + "%", Database.BonusCar.showProductionSecond), tvShowCutProgress.Value, Database.BonusCar.showProductionSecond, "Icon/Bonus/" + bonusId, RandomBonus);
		}

		/// <summary>
		/// MEC coroutine: waits 0.9 s, sets the tap bonus value, then lets TapBonusProgressing
		/// advance the timer each tick.
		/// </summary>
		IEnumerator<float> delayTapBonus()
		{
			yield return Timing.WaitForSeconds(0.9f);
			TapBonus = Database.BonusCar.freeTapBonus;

			TimeManager.onTickE += TapBonusProgressing;
		}

		public void TapBonusProgressing(float deltaTime)
		{
			TapBonusProgress.Value += deltaTime;
			CheckIfFinish();
		}
		
		/// <summary>
		/// Once freeTapBonusSecond is reached, it unsubscribes, clears the bonus and progress, and
		/// resets the player's tapEffect to 1 before recalculating it.
		/// </summary>
		public void CheckIfFinish()
		{
			if (TapBonusProgress.Value >= Database.BonusCar.freeTapBonusSecond)
			{
				tapBonusFinish = true;
				TimeManager.onTickE -= TapBonusProgressing;

				TapBonus = 0;
				TapBonusProgress.Value = 0;
				PlayerPersistence.Instance.tapEffect.Value = 1;
				PlayerPersistence.Instance.CalculateTapEffect();
			}
		}

		public void tvShowCutSecond(float delta)
		{
			tvShowCutProgress.Value += delta;
			checkShowProductionFinish();
		}

		/// <summary>
		/// Ends the boost after showProductionSecond: it hides the effects on non-locked shows,
		/// sets the multiplier back to 1, unsubscribes and resets progress.
		/// </summary>
		public void checkShowProductionFinish()
		{
			if (tvShowCutProgress.Value >= Database.BonusCar.showProductionSecond)
			{
				for (int i = 0; i < TVShowTablePresenter.Instance.shows.Count; i++)
				{
					if (!(TVShowTablePresenter.Instance.shows[i].status.Value == ShowStatus.LOCKED))
					{
						TVShowTablePresenter.Instance.shows[i].view.ShowAcceleration.gameObject.SetActive(false);
					}
				}
				TvShowCutEffect.SetActive(false);
				tvShowCutFinish = true;
				tvShowProductionBonus = 1;
				TimeManager.onTickE -= tvShowCutSecond;
				tvShowCutProgress.Value = 0;
			}
		}

		/// <summary>
		/// Chooses the ADS reward before the ad plays. It fills the popup title, text and icon and
		/// records the choice in RandomBonus, and afterWatchAdsDelay grants it later. The MovieCut
		/// choice needs a studio in progress and also sets skipAds on WatchAdsPresenter.
		/// </summary>
		public void adsChoice()
		{
			bool HaveStudio = false;
			double WorthCoin = StoreTablePresenter.Instance.GetWorthCoin((float)Database.BonusCar.videoCoinBonus);

			for (int i = 0; i < 3; i++)
			{
				if (SelectStudioPresenter.Instance.studios[i].status.Value == StudioStatus.PROGRESS)
				{
					HaveStudio = true;
				}
			}

			int rand = UnityEngine.Random.Range(0, 100);
			// The watch-ads popup is always pushed with Timebased false for ADS rewards.
			Timebased = false;
			if (HaveStudio == true)
			{
				if (rand <= 33)
				{
					string bonusId = "bonus_05";
					BonusTitle = LocalizationManager.GetTermTranslation("Bonus Car Name/" + bonusId);
					// Example: videoCutMovieBonus 0.25 is shown as "-25%". G7 keeps the text
					// short.
					InfoBonus = string.Format(LocalizationManager.GetTermTranslation("Bonus Car Abilities/" + bonusId), "-" + (Database.BonusCar.videoCutMovieBonus * 100).ToString("G7") + "%");
					RandomBonus = "MovieCut";
					bonusIcon = Utility.GetIcon("Icon/Bonus/" + bonusId);
					WatchAdsPresenter.Instance.skipAds = true;
				}
				else if (rand <= 66)
				{
					string bonusId = "bonus_01";
					BonusTitle = LocalizationManager.GetTermTranslation("Bonus Car Name/" + bonusId);
					InfoBonus = string.Format(LocalizationManager.GetTermTranslation("Bonus Car Abilities/" + bonusId), Database.BonusCar.freeGemBonus);
					RandomBonus = "FreeGem";
					bonusIcon = Utility.GetIcon("Icon/Bonus/" + bonusId);
				}
				else
				{
					string bonusId = "bonus_03";
					BonusTitle = LocalizationManager.GetTermTranslation("Bonus Car Name/" + bonusId);
					InfoBonus = string.Format(LocalizationManager.GetTermTranslation("Bonus Car Abilities/" + bonusId), Utility.ToAbbreviation(WorthCoin));
					RandomBonus = "MoneyRain";
					bonusIcon = Utility.GetIcon("Icon/Bonus/" + bonusId);
				}
			}
			else
			{
				if (rand <= 50)
				{
					string bonusId = "bonus_01";
					BonusTitle = LocalizationManager.GetTermTranslation("Bonus Car Name/" + bonusId);
					InfoBonus = string.Format(LocalizationManager.GetTermTranslation("Bonus Car Abilities/" + bonusId), Database.BonusCar.freeGemBonus);
					RandomBonus = "FreeGem";
					bonusIcon = Utility.GetIcon("Icon/Bonus/" + bonusId);
				}
				else
				{
					string bonusId = "bonus_03";
					BonusTitle = LocalizationManager.GetTermTranslation("Bonus Car Name/" + bonusId);
					InfoBonus = string.Format(LocalizationManager.GetTermTranslation("Bonus Car Abilities/" + bonusId), Utility.ToAbbreviation(WorthCoin));
					RandomBonus = "MoneyRain";
					bonusIcon = Utility.GetIcon("Icon/Bonus/" + bonusId);
				}
			}

		}

		/// <summary>
		/// Entry point to call after the ad; it grants the reward recorded by the last adsChoice.
		/// </summary>
		public void AfterWatchAds()
		{
			Timing.RunCoroutine(afterWatchAdsDelay());
		}

		/// <summary>
		/// After 0.3 s it grants the recorded reward. MovieCut skips each in-progress studio by
		/// videoCutMovieBonus and plays the director effect. The coin value is worked out again
		/// here, so it reflects the store state at grant time.
		/// </summary>
		IEnumerator<float> afterWatchAdsDelay()
		{
			yield return Timing.WaitForSeconds(.3f);
			if (RandomBonus == "MovieCut")
			{
				for (int i = 0; i < 3; i++)
				{
					if (SelectStudioPresenter.Instance.studios[i].status.Value == StudioStatus.PROGRESS)
					{
						SelectStudioPresenter.Instance.studios[i].Skip(Database.BonusCar.videoCutMovieBonus, 0);
					}
				}
				string bonusId = "bonus_05";
				DirectorsCutEffect.gameObject.SetActive(true);
				SoundEffect.Instance.PlaySound(DirectorCutSound);
				DirectorsCutEffect.state.SetAnimation(0, "animation", false);
				toastPresenter.Show(LocalizationManager.GetTermTranslation("Bonus Car Name/" + bonusId), string.Format(LocalizationManager.GetTermTranslation("Bonus Car Abilities/" + bonusId), "-" + (Database.BonusCar.videoCutMovieBonus * 100).ToString("G7") + "%"), "Icon/Bonus/" + bonusId);
			}
			else if (RandomBonus == "FreeGem")
			{
				string bonusId = "bonus_01";
				// Gems rise from the box: 0.25 above it in the menu section, otherwise 0.5.
				AppearGem(Database.BonusCar.freeGemBonus, new Vector2(box.transform.position.x, box.transform.position.y + (FSM.Instance.isMenuSection.Value ? 0.25f : 0.5f)), LocalizationManager.GetTermTranslation("Bonus Car Name/" + bonusId));
				toastPresenter.Show(LocalizationManager.GetTermTranslation("Bonus Car Name/" + bonusId), string.Format(LocalizationManager.GetTermTranslation("Bonus Car Abilities/" + bonusId), Database.BonusCar.freeGemBonus), "Icon/Bonus/" + bonusId);
			}
			else
			{
				string bonusId = "bonus_03";
				double WorthCoin = StoreTablePresenter.Instance.GetWorthCoin((float)Database.BonusCar.videoCoinBonus);
				AppearBonus_Car(WorthCoin, LocalizationManager.GetTermTranslation("Bonus Car Name/" + bonusId));
				toastPresenter.Show(LocalizationManager.GetTermTranslation("Bonus Car Name/" + bonusId), string.Format(LocalizationManager.GetTermTranslation("Bonus Car Abilities/" + bonusId), Utility.ToAbbreviation(WorthCoin)), "Icon/Bonus/" + bonusId);
			}
		}

		/// <summary>
		/// Callback for opening the ADS box: it unblocks the box, picks the reward and opens the
		/// watch-ads popup.
		/// </summary>
		void AppearBonus_CarAds()
		{
			boxAds.cantPress.SetActive(false);
			adsChoice();
			FSM.PushState(FSM.statePopUpWatchAds, TransitionType.PopUp, Timebased);
		}

		/// <summary>
		/// Credits the amount to the player store for its currency and shakes that currency's top
		/// UI target (index 1 for coins, 2 for gems, 0 for tickets, 3 for stars). OFFLINE,
		/// MOVIECOIN, CHANCECOIN and SHOWCOIN also add the same amount as experience, while COIN
		/// and RAINOFCOIN do not. A type matching none of these branches does nothing.
		/// </summary>
		public void AppearCurrencies(RewardCategoryTypes Type, ItemTypes analyItem, object analyItemId, double amount, Vector2 pos = default(Vector2), int propNumber = 0)
		{
			if (Type == RewardCategoryTypes.COIN || Type == RewardCategoryTypes.RAINOFCOIN)
			{
				PlayerPersistence.Instance.AddCoin(amount, analyItem, analyItemId);
				TopUIPresenter.Instance.target[1].Shake();
				SoundEffect.Instance.PlaySound(CoinSound);

				if (Type == RewardCategoryTypes.COIN || Type == RewardCategoryTypes.RAINOFCOIN)
				{
					Timing.RunCoroutine(AnimateCurrencies(pos, coinAnim, "manyaction"));
				}
			}
			else if (Type == RewardCategoryTypes.OFFLINE || Type == RewardCategoryTypes.MOVIECOIN)
			{
				PlayerPersistence.Instance.AddCoin(amount, analyItem, analyItemId);
				PlayerPersistence.Instance.AddExp(amount);

				TopUIPresenter.Instance.target[1].Shake();
				SoundEffect.Instance.PlaySound(CoinSound);

				if (Type == RewardCategoryTypes.OFFLINE || Type == RewardCategoryTypes.MOVIECOIN)
				{
					Timing.RunCoroutine(AnimateCurrencies(pos, coinAnim, "manyaction"));
				}
			}
			else if (Type == RewardCategoryTypes.CHANCECOIN)
			{
				PlayerPersistence.Instance.AddCoin(amount, analyItem, analyItemId);
				PlayerPersistence.Instance.AddExp(amount);
				TopUIPresenter.Instance.target[1].Shake();
				SoundEffect.Instance.PlaySound(CoinSound);
				Timing.RunCoroutine(AnimateCurrencies(pos, coinAnim, "singleaction"));
			}
			else if (Type == RewardCategoryTypes.SHOWCOIN)
			{
				PlayerPersistence.Instance.AddCoin(amount, analyItem, analyItemId);
				PlayerPersistence.Instance.AddExp(amount);
				TopUIPresenter.Instance.target[1].Shake();
				// Show coins play no sound and use the show prop animator picked by propNumber
				// instead of pos.
				Timing.RunCoroutine(AnimateCurrencies(pos, propNumber));
			}
			//Gem
			else if (Type == RewardCategoryTypes.GEM)
			{
				PlayerPersistence.Instance.AddGem(amount, analyItem, analyItemId);
				TopUIPresenter.Instance.target[2].Shake();
				SoundEffect.Instance.PlaySound(gemSound);

				// Animation size follows the amount: above 5 plays "manyaction", above 1 plays
				// "mediumaction", otherwise "singleaction". Example: 3 gems gives mediumaction.
				if (amount > 5)
				{
					Timing.RunCoroutine(AnimateCurrencies(pos, gemAnim, "manyaction"));
				}
				else if (amount > 1)
				{
					Timing.RunCoroutine(AnimateCurrencies(pos, gemAnim, "mediumaction"));
				}
				else
				{
					Timing.RunCoroutine(AnimateCurrencies(pos, gemAnim, "singleaction"));
				}

			}
			else if (Type == RewardCategoryTypes.TICKET)
			{
				PlayerPersistence.Instance.AddGoldenTicket(amount, analyItem, analyItemId);
				TopUIPresenter.Instance.target[0].Shake();
				Timing.RunCoroutine(AnimateCurrencies(pos, ticketAnim, "mediumaction"));
			}
			else if (Type == RewardCategoryTypes.STARPOINT)
			{
				PlayerPersistence.Instance.AddStarpoint(amount, analyItem, analyItemId);
				TopUIPresenter.Instance.target[3].Shake();
				SoundEffect.Instance.PlaySound(StarSound);
				if (amount > 5)
				{
					Timing.RunCoroutine(AnimateCurrencies(pos, starAnim, "manyaction"));
				}
				else if (amount > 1)
				{
					Timing.RunCoroutine(AnimateCurrencies(pos, starAnim, "mediumaction"));
				}
				else
				{
					Timing.RunCoroutine(AnimateCurrencies(pos, starAnim, "singleaction"));
				}
			}
		}
		/// <summary>
		/// Treats the array as a small pool. It uses the first inactive animator, places it at pos
		/// with local z set to 0, plays the clip for 1.2 s and hides it again. If every animator is
		/// busy, nothing plays.
		/// </summary>
		IEnumerator<float> AnimateCurrencies(Vector2 pos, Animator[] anim, string animClip)
		{
			for (int j = 0; j < anim.Length; j++)
			{
				if (anim[j].gameObject.activeInHierarchy == true)
				{
					continue;
				}

				anim[j].transform.position = new Vector3(pos.x, pos.y);
				anim[j].transform.localPosition = new Vector3(anim[j].transform.localPosition.x, anim[j].transform.localPosition.y, 0);
				anim[j].gameObject.SetActive(true);
				anim[j].Play(animClip);
				yield return Timing.WaitForSeconds(1.2f);
				anim[j].gameObject.SetActive(false);
				break;
			}
		}

		/// <summary>
		/// Plays the "tvshowaction" clip on one show prop for 0.8 s; animClip must be a valid index
		/// into showPropAnim.
		/// </summary>
		IEnumerator<float> AnimateCurrencies(Vector2 pos, int animClip)
		{
			showPropAnim[animClip].gameObject.SetActive(true);
			showPropAnim[animClip].Play("tvshowaction");
			yield return Timing.WaitForSeconds(.8f);
			showPropAnim[animClip].gameObject.SetActive(false);
		}

		public void AppearBonus_Car(double amount, object bonusName)
		{
			// Credits the coins under the BONUSCAR item with the id "bonus_car", placed just above
			// the box.
			AppearCurrencies(RewardCategoryTypes.COIN, ItemTypes.BONUSCAR, "bonus_car", amount, new Vector2(box.transform.position.x, box.transform.position.y + (FSM.Instance.isMenuSection.Value ? 0.25f : 0.5f)));
		}

		public void AppearCoinMany(double amount, Vector2 pos)
		{
			AppearCurrencies(RewardCategoryTypes.COIN, ItemTypes.EXTRA, "ExtraCoin", amount, pos);
		}

		public void AppearCoinManyTutorial(double amount, Vector2 pos)
		{
			AppearCurrencies(RewardCategoryTypes.COIN, ItemTypes.EXTRA, "Tutorial", amount, pos);
		}

		public void AppearBonus_RainingCoin(double amount, ItemTypes itemtype, object itemid, Vector2 pos)
		{
			AppearCurrencies(RewardCategoryTypes.RAINOFCOIN, itemtype, itemid, amount, pos);
		}

		/// <summary>
		/// Amounts of 1 or less are ignored here and in AppearBonusGem_store.
		/// </summary>
		public void AppearBonus_store(double amount, object storename, Vector2 pos)
		{
			if (amount > 1)
			{
				AppearCurrencies(RewardCategoryTypes.RAINOFCOIN, ItemTypes.STORE, storename, amount, pos);
			}
		}

		public void AppearBonusGem_store(double amount, object itemid, Vector2 pos, ItemTypes item = ItemTypes.STORE)
		{
			if (amount > 1)
				AppearCurrencies(RewardCategoryTypes.GEM, item, itemid, amount, pos);
		}

		public void AppearBonusStar(double amount, ItemTypes itemtype, object itemid, Vector2 pos)
		{
			// Any positive star amount is credited, including fractions below 1.
			if (amount > 0)
			{
				AppearCurrencies(RewardCategoryTypes.STARPOINT, itemtype, itemid, amount, pos);
			}
		}

		public void AppearBonus_Movie(double amount, int studioNumber, Vector2 pos)
		{
			AppearCurrencies(RewardCategoryTypes.MOVIECOIN, ItemTypes.STUDIO, "STUDIO" + studioNumber, amount, pos);
		}

		public void AppearBonusOfflineIncome(double amount)
		{
			// Offline income always animates from a fixed world point, not from a caller's
			// position.
			AppearCurrencies(RewardCategoryTypes.OFFLINE, ItemTypes.STORE, "OFFLINE_INCOME", amount, new Vector2(0, 2.4f));
		}

		public void AppearGem(double amount, Vector2 pos, object name = null)
		{
			AppearCurrencies(RewardCategoryTypes.GEM, ItemTypes.BONUSCAR, name, amount, pos);
		}

		public void AppearShow_Coin(double amount, int propNumber, object itemid)
		{
			// Show coins pass the default position, since their animation uses propNumber.
			AppearCurrencies(RewardCategoryTypes.SHOWCOIN, ItemTypes.TVSHOW, itemid, amount, default(Vector2), propNumber);
		}

		public void AppearChanceIncome_Coin(double amount, Vector2 pos)
		{
			AppearCurrencies(RewardCategoryTypes.CHANCECOIN, ItemTypes.STUDIO, "FINGER_OF_GOLD", amount, new Vector2(pos.x, pos.y));
		}

		/// <summary>
		/// Waits a random time between bonusCarMin and bonusCarMax, then rolls 0–100 against
		/// freeBonusChance as a percentage. Example: a chance of 30 makes about 30% of appearances
		/// FREE.
		/// </summary>
		IEnumerator<float> AppearCarDelay()
		{
			yield return Timing.WaitForSeconds(UnityEngine.Random.Range(Database.BonusCar.bonusCarMin, Database.BonusCar.bonusCarMax));

			if (UnityEngine.Random.Range(0.0f, 100.0f) <= Database.BonusCar.freeBonusChance)
				currentType = BonusType.FREE;
			else
				currentType = BonusType.ADS;

			AppearCar();
		}
	}
}
