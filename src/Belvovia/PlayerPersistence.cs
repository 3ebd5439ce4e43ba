/*
 * Keeps the player's currencies, experience, director level and lifetime totals as UniRx reactive
 * properties, loads them from Persistence at start and writes each one back whenever it changes.
 * InitAwake creates the currency properties and wires the pause and offline-income streams, and
 * InitStart then loads saved values before subscribing the savers, so subscriptions must come
 * after InitAwake has replaced the properties. Spending and earning go through IsEnough, UseCost
 * and the Add methods, which also report to GameAnalytics and GlobalGameEvent. Experience feeds
 * LevelUp, which grants unlocks and perks from Database.DirectorLevel and recomputes the next
 * threshold. Losing focus saves time and credits pending offline income, and regaining it
 * recalculates offline coin from server time.
 */
using UnityEngine;
using UniRx;
using System;
using Belvovia.PopUp;
using GameAnalyticsSDK;
using Belvovia.Achievements;
using Belvovia.Ads;
using Newtonsoft.Json;
using Belvovia.Productions;
using Belvovia.Offices.Talent;
using Spine.Unity;
using MovementEffects;
using System.Collections.Generic;

namespace Belvovia
{
	/// <summary>
	/// Scene singleton reached through Instance, which finds and caches the first PlayerPersistence
	/// in the scene.
	/// </summary>
	public class PlayerPersistence : MonoBehaviour, InitializerAwake,InitializerStart{

		

		public DoubleReactiveProperty goldenTicket;
		public DoubleReactiveProperty coin;
		public DoubleReactiveProperty gem;
		public IntReactiveProperty directorLevel;
		public DoubleReactiveProperty starPoint;

		public StringReactiveProperty name;



		public double ShowCoin;

		private TopUIPresenter topUI{
			get{
				return TopUIPresenter.Instance;
			}
		}

		public DoubleReactiveProperty lifetimeSpendingCoin;

		[HideInInspector]
		public string offlineTime;
		public GameStatus gameStatus;

		string maxTalentKey = "player/maxTalent";


		public string TalentEvoNick;
		public int maxTalent = 5;

		public double incomeByDirector;

		/// <summary>
		/// Stops the level-up clip from restarting while it still plays; delaySound sets it back
		/// after the clip's length.
		/// </summary>
		private bool playLevelUpSound = true;

		/// <summary>
		/// Product of every TAP_EFF perk amount, or 1 when there are none; see CalculateTapEffect.
		/// </summary>
		public FloatReactiveProperty tapEffect;

		public SkeletonAnimation LevelUpEffect;

		public Animator TopUILevelEffect;

		public Animator levelupEffectAnim;

		public Animator opening;

		/// <summary>
		/// Product of every ALL_INCOME perk amount, or 1 when there are none; it scales
		/// incomeByDirector.
		/// </summary>
		public double movieProfitModifier;

		public void OpenGame()
        {
			Input.multiTouchEnabled = false;

			OpenCloud();

			// Written only when absent, so an existing story value is never overwritten.
			if (!Persistence.Exists("player/story"))
			{
				Persistence.SaveToString(true, "player/story");
			}



			// Background music starts here only once the studio tutorial key exists.
			if (Persistence.Exists("tutorial/startstudio"))
			{
				
				SettingPanelPresenter.Instance.bgmSource.Play();
			}
		}

		public void InitAwake(Action callback)
        {
			ParseAgent.createInstanceIfNeed();

			// A ReactiveProperty pushes its current value on Subscribe, so PauseUnpause(false)
			// runs here at once; its offline-coin step does nothing yet because init is still
			// false.
			this.isPause.TakeUntilDisable(this.gameObject).Subscribe(isPause =>
			{
				PauseUnpause(isPause);
			});

			cloudSave = CloudSavePersistence.Instance;


			// These new instances replace whatever the inspector assigned, so any subscription
			// made to the old ones before this line is lost.
			goldenTicket = new DoubleReactiveProperty(0f);

			coin = new DoubleReactiveProperty(0f);
			gem = new DoubleReactiveProperty(0f);

			
			name = new StringReactiveProperty(string.Empty);
			directorLevel = new IntReactiveProperty(1);
			lifetimeSpendingCoin = new DoubleReactiveProperty(0);

			
			// Loading before subscribing means the immediate first save writes back the stored
			// count rather than 0.
			if (Persistence.Exists(movieCountKey))
			{
				movieCount.Value = Utility.ObjectConversion<int>(Persistence.LoadObject(movieCountKey));
			}

			movieCount.TakeUntilDisable(this.gameObject).Subscribe(_ =>
			{
				this.SaveMovieCount();
			});


		
			// Values above 1 open the offline view and raise ProgressCount; PauseUnpause lowers it
			// again when it collects the income. A value of exactly 1 passes neither filter, 0 or
			// 0.5 close the view, and 250 opens it.
			this.offlineIncome.TakeUntilDisable(this.gameObject).Where(w => w > 1).Subscribe(_ => {
				CircleOfflinePresenter.Instance.view.Open();
				StudioPresenter.Instance.ProgressCount.Value++;
			});

			this.offlineIncome.TakeUntilDisable(this.gameObject).Where(w => w < 1).Subscribe(_ => {
				CircleOfflinePresenter.Instance.view.Close();
			});





			// Computed once here from the perks loaded so far; CalculateIncomeDirector reuses it
			// until this method is called again.
			CalculateMovieProfitModifier();


			if (callback != null)
			{
				callback();
			}
		}

		public void OpenCloud()
        {
			Timing.RunCoroutine(delayOpening());
			
		}

		/// <summary>
		/// Runs as a MEC coroutine: the opening object shows, "Action" plays after 0.2 s, and
		/// SoundEffect is initialised 0.5 s later, about 0.7 s after the start.
		/// </summary>
		IEnumerator<float> delayOpening()
        {
			firstTutor.CheckTutorial();
			opening.gameObject.SetActive(true);
			yield return Timing.WaitForSeconds(0.2f);
			opening.Play("Action");
			yield return Timing.WaitForSeconds(0.5f);
			SoundEffect.Instance.Init();
		}

		public void InitStart(Action callback)
        {
			// Set before loading so the Add methods, which ignore calls in LOAD, accept the AddExp
			// made inside LoadExp.
			gameStatus = GameStatus.NORMAL;

			//director level listener
			directorLevel.TakeUntilDisable(this.gameObject).Subscribe(level =>
			{
				// Fires on subscribe and on every level change, including the one
				// LoadDirectorLevel makes, since this subscription exists before
				// SaveLoadInitialize runs.
				CalculateIncomeDirector();
				TrophyTablePresenter.Instance.CalculateIncomeGoldenTicket();
				topUI.RefreshExpAmount();
			});

			SaveLoadInitialize();

			this.tapEffect.Value = 1f;
			// CalculateTapEffect resets the value to 1 itself before multiplying in the perks.
			CalculateTapEffect();

			if (Persistence.Exists(CurrentTimeKey)){
				CurrentTime = Utility.ObjectConversion<DateTime>(Persistence.LoadObject(CurrentTimeKey));
			}

			// From here on CalculateOfflineCoin is allowed to run.
			init = true;

			if (callback != null)
			{
				callback();
			}
		}

		public void RateUs()
        {
			Timing.RunCoroutine(RateUsDelay());
           
        }

		/// <summary>
		/// Summons the rate-us prompt 0.1 s after RateUs is called.
		/// </summary>
		IEnumerator<float> RateUsDelay()
        {
			yield return Timing.WaitForSeconds(0.1f);
			RateUsPresenter.Instance.SummonRateUs();
		}

		/// <summary>
		/// Every value is loaded first and only then given a saver, because each Subscribe
		/// immediately saves the current value. LoadTotalDirector must precede LoadDirectorLevel,
		/// which compares the level table with TotalDirector. LoadDirectorLevel must precede
		/// LoadExp, which needs the threshold set by RefreshCurrentExp.
		/// </summary>
		private void SaveLoadInitialize()
        {
			//Load
			LoadGoldenTicket();
			LoadCoin();
			LoadGem();
			LoadCurrentBarSlot();
			LoadName();
			LoadTotalDirector();
			LoadDirectorLevel();
			LoadLifetimeSpendingCoin();
			LoadExp();
			LoadTotalRevenue();

			LoadStarPoint();
			LoadTotalExp();
			LoadTotalGem(); 
			LoadTotalGoldenTicket();

			

			// Shows the experience needed for the current level in the secondary top UI, refreshed
			// whenever the threshold changes.
			currentTotalExp.TakeUntilDisable(this.gameObject).Subscribe(currTotal =>
			{
				topUI.secondaryView.TotalExp.text = Utility.ToAbbreviation(currentTotalExp.Value, false);
			});


			currentBarSlot.TakeUntilDisable(this.gameObject).Subscribe(_ =>
			{
				SaveCurrentBarSlot();
			});

			goldenTicket.TakeUntilDisable(this.gameObject).Subscribe(_ =>
			{
				SaveGoldenTicket();
			});

			name.TakeUntilDisable(this.gameObject).Subscribe(_ =>
			{
				SaveName();
			});

			coin.TakeUntilDisable(this.gameObject).Subscribe(_ =>
			{
				SaveCoin();
			});

			starPoint.TakeUntilDisable(this.gameObject).Subscribe(_ =>
			{
				SaveStarPoint();
			});

			gem.TakeUntilDisable(this.gameObject).Subscribe(_ =>
			{
				SaveGem();
			});

			exp.TakeUntilDisable(this.gameObject).Subscribe(_ =>
			{
				SaveExp();
			});

			directorLevel.TakeUntilDisable(this.gameObject).Subscribe(_ =>
			{
				SaveDirectorLevel();
			});

			lifetimeSpendingCoin.TakeUntilDisable(this.gameObject).Subscribe(_ =>
			{
				SaveLifetimeSpendingCoin();
			});

			TotalRevenue.TakeUntilDisable(this.gameObject).Subscribe(_ =>
			{
				SaveTotalRevenue();
			});

			TotalExp.TakeUntilDisable(this.gameObject).Subscribe(_ =>
			{
				SaveTotalExp();
			});

			TotalGem.TakeUntilDisable(this.gameObject).Subscribe(_ =>
			{
				SaveTotalGem();
			});

			TotalDirector.TakeUntilDisable(this.gameObject).Subscribe(_ =>
			{
				SaveTotalDirector();
			});

			TotalGolden.TakeUntilDisable(this.gameObject).Subscribe(_ =>
			{
				SaveTotalGoldenTicket();
			});
		}

		/// <summary>
		/// True only when the cost type matches and the balance is at least the amount, so a
		/// balance of 100 covers 100 but not 100.01; any other cost type returns false.
		/// </summary>
		public bool IsEnough(CostType cost, double amount)
        {
			if (cost == CostType.GOLDEN_TICKET && goldenTicket.Value >= amount)
			{
				return true;
			}
			else if (cost == CostType.COIN && coin.Value >= amount)
			{
				return true;
			}
			else if (cost == CostType.GEM && gem.Value >= amount)
			{
				return true;
			}
			else if (cost == CostType.STARPOINT && starPoint.Value >= amount)
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// On enough balance, deducts the amount, plays the matching clip and raises
		/// OnCurrencyChange with true for a spend; otherwise returns false with no change. itemId
		/// must not be null on success, since ToString is called on it.
		/// </summary>
		public bool UseCost(CostType cost, double amount, ItemTypes itemType, object itemId)
		{
			bool success = true;


			if (cost == CostType.GOLDEN_TICKET && goldenTicket.Value >= amount)
			{
				goldenTicket.Value -= amount;
				SoundEffect.Instance.PlaySound(UsingTicket);
				GlobalGameEvent.OnCurrencyChange(CostType.GOLDEN_TICKET, true, amount);
			}
			else if (cost == CostType.COIN && coin.Value >= amount)
			{
				coin.Value -= amount;
				// Only coin spending is added to the lifetime spending total.
				lifetimeSpendingCoin.Value += amount;
				SoundEffect.Instance.PlaySound(UsingCoin);
				GlobalGameEvent.OnCurrencyChange(CostType.COIN, true, amount);
			}
			else if (cost == CostType.GEM && gem.Value >= amount)
			{
				gem.Value -= amount;
				SoundEffect.Instance.PlaySound(UsingDiamond);
				GlobalGameEvent.OnCurrencyChange(CostType.GEM, true, amount);
			}
			else if(cost == CostType.STARPOINT && starPoint.Value >= amount)
			{
				starPoint.Value -= amount;
				SoundEffect.Instance.PlaySound(UsingStar);
				GameAnalytics.NewDesignEvent("BUTTON:RESEARCHFACTORY:LOOTBOX_PURCHASE");
				GlobalGameEvent.OnCurrencyChange(CostType.STARPOINT, true, amount);
			}

			else
			{
				success = false;
				return false;
			}

			// Golden tickets are reported as "GOLDENTICKET"; other currencies use the enum name.
			if( cost == CostType.GOLDEN_TICKET)
			{
				GameAnalytics.NewResourceEvent(GAResourceFlowType.Sink, "GOLDENTICKET", (float)amount, itemType.ToString(), itemId.ToString());
			}
			else
			{
				GameAnalytics.NewResourceEvent(GAResourceFlowType.Sink, cost.ToString(), (float)amount, itemType.ToString(), itemId.ToString());
			}


			

			return success;
		}

		

		/// <summary>
		/// Ignored while gameStatus is LOAD. Coins tagged "Tutorial" skip TotalRevenue, so
		/// AddCoin(50, x, "Tutorial") raises coin by 50 only. With a null itemId revenue still
		/// grows but no resource or currency-change event is sent.
		/// </summary>
		public void AddCoin(double amount, ItemTypes item, object itemId)
		{
			if (gameStatus != GameStatus.LOAD)
			{
				coin.Value += amount;
				if (itemId == null || itemId.ToString() != "Tutorial"){
					TotalRevenue.Value += amount;
				}
				GameAnalytics.NewProgressionEvent(GAProgressionStatus.Complete, "TOTAl_REVENUE", (int)TotalRevenue.Value);
				if (itemId != null)
				{
					GameAnalytics.NewResourceEvent(GAResourceFlowType.Source, CostType.COIN.ToString(), (float)amount, item.ToString(), itemId.ToString());
					GlobalGameEvent.OnCurrencyChange(CostType.COIN, false, amount);
				}
				
			}
		}

		/// <summary>
		/// Same flow as AddCoin, except every gem also counts toward TotalGem with no tutorial
		/// exception.
		/// </summary>
		public void AddGem(double amount, ItemTypes item, object itemId)
		{
			if (gameStatus != GameStatus.LOAD)
			{
				gem.Value += amount;
				TotalGem.Value += amount;
				
				GameAnalytics.NewProgressionEvent(GAProgressionStatus.Complete, "TOTAl_GEM", (int)TotalGem.Value);
				if (itemId != null)
				{
					GameAnalytics.NewResourceEvent(GAResourceFlowType.Source, CostType.GEM.ToString(), (float)amount, item.ToString(), itemId.ToString());
					GlobalGameEvent.OnCurrencyChange(CostType.GEM, false, amount);
				}
				
			}
		}

		/// <summary>
		/// Unlike AddCoin and AddGem, itemId has no null check here and must be non-null.
		/// </summary>
		public void AddGoldenTicket(double amount, ItemTypes item, object itemId)
		{
			if (gameStatus != GameStatus.LOAD)
			{
				goldenTicket.Value += amount;
				TotalGolden.Value += amount;

				GameAnalytics.NewResourceEvent(GAResourceFlowType.Source, "GOLDENTICKET", (float)amount, item.ToString(), itemId.ToString());
				GlobalGameEvent.OnCurrencyChange(CostType.GOLDEN_TICKET, false, amount);
			}
		}

		public void AddStarpoint(double point, ItemTypes item, object itemId)
		{
			if (gameStatus != GameStatus.LOAD)
			{
				starPoint.Value += point;
				GameAnalytics.NewResourceEvent(GAResourceFlowType.Source, CostType.STARPOINT.ToString(), (float)point, item.ToString(), itemId.ToString());
			}

			// Raised even in LOAD, outside the guard that adds the points.
			GlobalGameEvent.OnCurrencyChange(CostType.STARPOINT, false, point);

		}

		/// <summary>
		/// When exp plus amount reaches the threshold, the surplus becomes the new exp and LevelUp
		/// runs; LevelUp calls CheckExp, so one large gain can cross several levels. With base 100
		/// and multiplier 1.5, adding 300 at level 1 leaves 200 at level 2 (threshold 150), then 50
		/// at level 3 (threshold 225).
		/// </summary>
		public void AddExp(double amount)
		{

			if(gameStatus != GameStatus.LOAD)
			{
                double _exp = exp.Value + amount;

                if(_exp >= currentTotalExp.Value){
                    _exp -= currentTotalExp.Value;
                    exp.Value = _exp;
                    LevelUp();
                }
                else{
                    exp.Value += amount;
                }

                TotalExp.Value += amount;
			}
		}

		public void LevelUp()
		{
			
			directorLevel.Value++;
			GlobalGameEvent.OnUpdateDirectoreLevel(directorLevel.Value);
			// TotalDirector holds the highest level ever reached, so the progression event and
			// achievement points fire only on a new high.
			if (directorLevel.Value > TotalDirector.Value)
			{
				TotalDirector.Value = directorLevel.Value;
				GameAnalytics.NewProgressionEvent(GAProgressionStatus.Complete, "DIRECTOR_LEVEL", (int)TotalDirector.Value);
				AchievementPresenter.Instance.AddPoint(AchievementTypes.LEVEL, TotalDirector.Value);
			}

			

			// Entries below the new level are unlocked unless their "director/unlock" key already
			// exists; an entry equal to the new level opens the popup and ends the loop. With
			// table levels 2, 5, 10 and new level 5, entry 2 is unlocked, entry 5 only opens its
			// popup, and entry 5 is unlocked once the level reaches 6.
			for (int i = 0; i < Database.DirectorLevel.Count; i++){
				if (directorLevel.Value > Database.DirectorLevel[i].level){

					if (!Persistence.Exists("director/unlock"+ Database.DirectorLevel[i].G2U_ID))
					{
						var unlock = Database.DirectorLevel[i];

						UnlockPersistence.Instance.Unlock(unlock.unlocks, unlock.G2U_ID, unlock.UnlockType);
						PropsPresenter.Instance.DecorPopUp(unlock.unlocks);

						if (unlock.RewardType == RewardTypes.TAP)
						{
							PerkPersistence.Instance.savedLevelUpPerks.Add(new PerkModel(PerkType.TAP_EFF, unlock.amount, new string[] { string.Empty }));
						}
						else if(unlock.RewardType == RewardTypes.PROMINENCE)
						{
							PerkPersistence.Instance.savedLevelUpPerks.Add(new PerkModel(PerkType.GOLDEN_TICKET, unlock.amount, new string[] { string.Empty }));
						}

					}
					

				}

				if (directorLevel.Value == Database.DirectorLevel[i].level){

					DirectorPopUpPresenter.Instance.Open(i);
					ProfilePanelPresenter.Instance.currentRewardIndex = i;
					break;
				}
			}

			// Only one level-up sound plays per clip length, even when several levels are gained
			// at once.
			if (playLevelUpSound)
			{
				SoundEffect.Instance.PlaySound(DirectorLevelUp);
				playLevelUpSound = false;
				Timing.RunCoroutine(delaySound());
			}

			LevelUpEffect.gameObject.SetActive(true);
			LevelUpEffect.state.SetAnimation(0, "animation", false);

			levelupEffectAnim.Play("talent_level_up");
			TopUILevelEffect.Play("DirectorEffectAnimation");


			// The threshold is the first entry's exp times its multiplier to the power of level −
			// 1, for example 100 × 1.5² = 225 at level 3.
			currentTotalExp.Value = Database.DirectorLevel[0].exp * Math.Pow(Database.DirectorLevel[0].expMultiplier, (directorLevel.Value - 1));
			// Re-tests the carried-over surplus against the new threshold.
			CheckExp();
			CheckCompensation();
			GlobalGameEvent.OnSendCloudLevelUp();
		}

		IEnumerator<float> delaySound()
        {
			yield return Timing.WaitForSeconds(DirectorLevelUp.length);
			playLevelUpSound = true;
		}

		/// <summary>
		/// Runs once: level must reach the world compensation level, a temp gem amount must be
		/// stored, and compensateKey must be absent; saving compensateKey blocks any repeat.
		/// </summary>
		void CheckCompensation()
        {
			if (directorLevel.Value >= Database.World.compensationReward && !Persistence.Exists(compensateKey) && Persistence.Exists(compensateTempGem))
			{
				CompensatePlayerGem();
				CompensateMentors();

				Persistence.SaveToString(true, compensateKey);
				FSM.Instance.PushState(FSM.Instance.statePopupCompensation, TransitionType.PopUp);
				CompensationCircleView.Instance.CheckAvailbility();
			}
		}

		/// <summary>
		/// Adds the stored amount straight to gem and TotalGem, bypassing AddGem, so no resource
		/// event is sent; the temp key is kept and compensateKey stops a second payout.
		/// </summary>
		void CompensatePlayerGem() //Compensate from load
        {
			if (Persistence.Exists(compensateTempGem))
            {
				double compensatedGem = Persistence.LoadFromString<double>(compensateTempGem);
				TotalGem.Value += compensatedGem;
				gem.Value += compensatedGem;
				GlobalGameEvent.OnCompensation(CompensationEvent.Gem, string.Empty, compensatedGem);
			}
        }

		void CompensateMentors()
        {
			int count = MentorPresenter.Instance.mentors.Length;
			for (int i = 0; i < count; i++)
			{
				MentorPresenter.Instance.mentors[i].CompensateMentor();
			}
		}


		/// <summary>
		/// Same formula as LevelUp; also stores it in ExpBase.
		/// </summary>
		public void RefreshCurrentExp()
		{
			var tempExp = Database.DirectorLevel[0].exp * Math.Pow(Database.DirectorLevel[0].expMultiplier, (directorLevel.Value - 1));
			currentTotalExp.Value = tempExp;
			this.ExpBase = tempExp;
		}

		/// <summary>
		/// Adds nothing, only re-runs the threshold test; it does nothing while gameStatus is LOAD.
		/// </summary>
		public void CheckExp()
		{
			AddExp(0f);
		}

		/// <summary>
		/// incomeByDirector is per second, so 12 per second over 0.5 s gives 6.
		/// </summary>
		public double GetIncomeByDirector(float deltaTime)
		{
			
			double coin = incomeByDirector * deltaTime;

			return coin;
		}

		/// <summary>
		/// Base yield of the first TV show × director level × movieProfitModifier, for example 2 ×
		/// 4 × 1.5 = 12 per second.
		/// </summary>
		public void CalculateIncomeDirector()
		{
			incomeByDirector = Database.TVShow[0].baseYieldPerSec;

			incomeByDirector *= directorLevel.Value;

			incomeByDirector *= movieProfitModifier;
		}

		public void CalculateTapEffect()
		{
			tapEffect.Value = 1;
			// Perk amounts multiply, so TAP_EFF perks of 2 and 1.5 give a tap effect of 3.
			for (int i = 0; i < PerkPersistence.SavedPerk.Count; i++)
			{
				var pr = PerkPersistence.SavedPerk[i];

				if(pr.type == PerkType.TAP_EFF)
				{
					tapEffect.Value *= (float)pr.amount;
				}
			}
		}

		public void CalculateMovieProfitModifier()
		{
			movieProfitModifier = 1;
			for (int i = 0; i < PerkPersistence.SavedPerk.Count; i++)
			{
				var pr = PerkPersistence.SavedPerk[i];

				if (pr.type == PerkType.ALL_INCOME)
				{
					movieProfitModifier *= pr.amount;
				}
			}
		}



		/// <summary>
		/// Unity focus message; ReactiveProperty skips repeated equal values, so PauseUnpause runs
		/// only when the state actually flips.
		/// </summary>
		void OnApplicationFocus(bool hasFocus)
		{
			isPause.Value = !hasFocus;
		}

		/// <summary>
		/// Pausing stores time, play time and progress, pushes a cloud save, then collects offline
		/// income above 1 as coin and the same amount of exp. Unpausing resumes the timer unless an
		/// ad asked to skip it, then recomputes offline coin once perks are reinitialised.
		/// </summary>
		void PauseUnpause(bool Paused)
		{
			if (Paused)
			{
				
				SaveLastLogin();
				GlobalGameEvent.OnSendUserProgression();
				TimeManager.Pause();
				TimeManager.Instance.SavePlayTime();

				if (cloudSave != null)
				{
					cloudSave.SendToServer();
				}

				if (offlineIncome.Value > 1)
				{
					// The non-null itemId means this income is counted in TotalRevenue and sends
					// analytics and a currency event.
					AddCoin(offlineIncome.Value, ItemTypes.STORE, "OFFLINE_INCOME");
					AddExp(offlineIncome.Value);
					StudioPresenter.Instance.ProgressCount.Value--;
					// Setting 0 passes the below-1 filter from InitAwake and closes the offline
					// view.
					offlineIncome.Value = 0;
				}
			}
			else
			{
				if (!AdsManager.Instance.skipTimer)
				{
					TimeManager.unPause();	
				}
				PerkPersistence.Instance.Initialize(() =>
				{
					CalculateOfflineCoin();
				});

				Debug.Log("<color=orange>UNPAUSE</color>");

			}
		}

		/// <summary>
		/// Resets offlineIncome, which closes the offline view, and then asks for server time
		/// asynchronously.
		/// </summary>
		public void CalculateOfflineCoin()
		{
			if(this.init){
				this.offlineIncome.Value = 0;
				TimeManager.Instance.getServerTime(calculateOfflineCoin);

			}
		}

		/// <summary>
		/// On success stores the server time as the current time and lets every show compute its
		/// own offline coin from it; on failure only the log line runs. TimeTemp is read as
		/// non-null when success is true.
		/// </summary>
		private void calculateOfflineCoin(bool success, DateTime? TimeTemp)
        {
			Debug.LogFormat("<color=orange>Calculate offline coin get time: {0}</color>", success.ToString());

			if (success)
			{
               
				Persistence.SaveToString(TimeTemp, CurrentTimeKey);
				for (int i = 0; i < TVShowTablePresenter.Instance.shows.Count; i++)
				{
					TVShowTablePresenter.Instance.shows[i].CalculateOfflineCoin(TimeTemp.Value);
				}
			}
		}

		void SaveTotalGem()
		{
			Persistence.SaveToString(TotalGem.Value, totalGemKey);
		}

		/// <summary>
		/// If the ES2 store holds a positive total gem and no temp gem is stored yet, that total is
		/// copied into compensateTempGem for CheckCompensation, before TotalGem is loaded from
		/// Persistence and saved back.
		/// </summary>
		void LoadTotalGem()
		{
			if (ES2.Exists(totalGemKey) && !Persistence.Exists(compensateTempGem))
			{
				double previousGem = Utility.ObjectConversion<double>(ES2.LoadObject(totalGemKey));
				if (previousGem > 0){
					Persistence.SaveToString(previousGem, compensateTempGem);
				}
			}
			if (Persistence.Exists(totalGemKey))
			{
				TotalGem.Value = Utility.ObjectConversion<double>(Persistence.LoadObject(totalGemKey));
			}

			SaveTotalGem();
			CompensationCircleView.Instance.CheckAvailbility();
		}

		void SaveTotalGoldenTicket()
		{
			Persistence.SaveToString(TotalGolden.Value, totalGoldenTicketKey);
		}

		void LoadTotalGoldenTicket()
		{
			if (Persistence.Exists(totalGoldenTicketKey))
			{
				TotalGolden.Value = Utility.ObjectConversion<double>(Persistence.LoadObject(totalGoldenTicketKey));
			}
			SaveTotalGoldenTicket();
		}

		//Popup showed at splash
		public bool IsDataWipeNotificationAvailable()
		{
			// True only while neither the compensation-finished nor the warning key exists and a
			// temp gem is stored or the ES2 store holds a positive total gem.
			bool showNotif = false;
			if (!Persistence.Exists(compensateKey) && !Persistence.Exists(warningCompensate)) //normal user
			{
				
				if (Persistence.Exists(compensateTempGem)) //compensate
				{
					showNotif = true;
				}
				else if (ES2.Exists(totalGemKey)) //pre-compensate
				{
					double previousGem = Utility.ObjectConversion<double>(ES2.LoadObject(totalGemKey));
					if (previousGem > 0)
					{
						showNotif = true;
					}
				}
			}
			return showNotif;
		}
		
		public void SetDataWipeNotification()
		{
			// Writing the warning key makes IsDataWipeNotificationAvailable return false from then
			// on.
			bool notif = true;
			Persistence.SaveToString(notif, warningCompensate);
		}

		void SaveTotalDirector()
		{
			Persistence.SaveToString(TotalDirector.Value, highestDirectorLevelKey);
		}

		void LoadTotalDirector()
		{
			if (Persistence.Exists(highestDirectorLevelKey))
			{
				TotalDirector.Value = Utility.ObjectConversion<double>(Persistence.LoadObject(highestDirectorLevelKey));
			}

			SaveTotalDirector();
		}

		void SaveStarPoint()
		{
			Persistence.SaveToString(starPoint.Value, starPointKey);
		}

		/// <summary>
		/// A pending "temp/star" amount is added once and deleted; it is applied only when a saved
		/// star point value already exists. The same pattern is used for coin, gem and golden
		/// ticket.
		/// </summary>
		void LoadStarPoint()
		{
			if (Persistence.Exists(starPointKey))
			{
				starPoint.Value = Utility.ObjectConversion<double>(Persistence.LoadObject(starPointKey));


				#region TEMP_RESEARCH
				if (Persistence.Exists("temp/star"))
				{
					starPoint.Value = starPoint.Value + Persistence.LoadFromString<double>("temp/star");
					Persistence.Delete("temp/star");
				}
				#endregion
				
			}
		}

		void SaveCurrentBarSlot()
		{
			Persistence.SaveToString(currentBarSlot.Value, currentBarCountKey);
		}

		void LoadCurrentBarSlot()
		{
			if (Persistence.Exists(currentBarCountKey))
			{
				currentBarSlot.Value = Utility.ObjectConversion<int>(Persistence.LoadObject(currentBarCountKey));
			}
		}

		void SaveGoldenTicket()
		{
			Persistence.SaveToString(goldenTicket.Value, goldenTicketKey);
		}

		void SaveName()
		{
			Persistence.SaveToString(name.Value, nameKey);
		}


		void LoadGoldenTicket()
		{
			

			if (Persistence.Exists(goldenTicketKey))
			{
				goldenTicket.Value = Utility.ObjectConversion<double>(Persistence.LoadObject(goldenTicketKey));

				#region TEMP_PROMO_TICKET
				if (Persistence.Exists("temp/ticket"))
				{
					goldenTicket.Value = goldenTicket.Value + Persistence.LoadFromString<double>("temp/ticket");
					Persistence.Delete("temp/ticket");
				}
				#endregion
				
			}
		}

		void LoadName()
		{
			if (Persistence.Exists(nameKey))
			{
				this.name.Value = Utility.ObjectConversion<String>(Persistence.LoadObject(nameKey));
			}
		}

		void SaveCoin()
		{
			Persistence.SaveToString(coin.Value, coinKey);
		}

		void LoadCoin()
		{
			if (Persistence.Exists(coinKey))
			{
				coin.Value = Utility.ObjectConversion<double>(Persistence.LoadObject(coinKey));

				#region TEMP_PROMO_COIN
				if (Persistence.Exists("temp/coin"))
				{
					coin.Value = coin.Value + Persistence.LoadFromString<double>("temp/coin");
					Persistence.Delete("temp/coin");
				}
				#endregion
				

			}
		}

		void SaveGem()
		{
			Persistence.SaveToString(gem.Value, gemKey);
		}

		void LoadGem()
		{
			if (Persistence.Exists(gemKey))
			{
				gem.Value = Utility.ObjectConversion<double>(Persistence.LoadObject(gemKey));

				#region TEMP_PROMO_GEM
				if (Persistence.Exists("temp/gem"))
				{
					gem.Value = gem.Value + Persistence.LoadFromString<double>("temp/gem");
					Persistence.Delete("temp/gem");
				}
				#endregion
				
			}
		}

		void SaveDirectorLevel()
		{
			Persistence.SaveToString(directorLevel.Value, directorLevelKey);
		}

		void SaveMovieCount()
		{
			Persistence.SaveToString(movieCount.Value, movieCountKey);
		}

		/// <summary>
		/// After restoring the level, every table entry at or below the highest level ever reached
		/// is replayed: perks are re-added, unlocks re-applied and the reward index left at the
		/// last match. With TotalDirector 6 and entry levels 2, 5, 10, the first two entries replay
		/// and the index ends at 1. Without a saved level nothing runs and the level stays 1.
		/// </summary>
		void LoadDirectorLevel()
		{
			if (Persistence.Exists(directorLevelKey))
			{
				directorLevel.Value = Utility.ObjectConversion<int>(Persistence.LoadObject(directorLevelKey));

				RefreshCurrentExp();

				for (int i = 0; i < Database.DirectorLevel.Count; i++){
					if (Database.DirectorLevel[i].level <= TotalDirector.Value){
						ProfilePanelPresenter.Instance.currentRewardIndex = i;

						if (Database.DirectorLevel[i].RewardType == RewardTypes.TAP)
						{
							PerkPersistence.Instance.savedLevelUpPerks.Add(new PerkModel(PerkType.TAP_EFF, Database.DirectorLevel[i].amount, new string[] { string.Empty }));
						}
						else if (Database.DirectorLevel[i].RewardType == RewardTypes.PROMINENCE)
						{
							PerkPersistence.Instance.savedLevelUpPerks.Add(new PerkModel(PerkType.GOLDEN_TICKET, Database.DirectorLevel[i].amount, new string[] { string.Empty }));
						}

						UnlockPersistence.Instance.Unlock(Database.DirectorLevel[i].unlocks, Database.DirectorLevel[i].G2U_ID, Database.DirectorLevel[i].UnlockType);
						PropsPresenter.Instance.DecorPopUp(Database.DirectorLevel[i].unlocks);

					}
				}
			}
		}

		void SaveLifetimeSpendingCoin()
		{
			Persistence.SaveToString(lifetimeSpendingCoin.Value, lifetimeSpendingCoinKey);
		}

		void SaveTotalRevenue()
		{
			Persistence.SaveToString(TotalRevenue.Value, totalRevenueKey);
		}

		void SaveTotalExp()
		{
			Persistence.SaveToString(TotalExp.Value, totalExpKey);
		}

		void LoadTotalExp()
		{
			if (Persistence.Exists(totalExpKey))
			{
				TotalExp.Value = Utility.ObjectConversion<double>(Persistence.LoadObject(totalExpKey));
			}
			SaveTotalExp();
		}

		/// <summary>
		/// Saved here only when missing; otherwise the later subscription writes the loaded value
		/// back.
		/// </summary>
		void LoadTotalRevenue()
		{
			if(Persistence.Exists(totalRevenueKey)){
				TotalRevenue.Value = Utility.ObjectConversion<double>(Persistence.LoadObject(totalRevenueKey));
			}
			else
			{
				SaveTotalRevenue();
			}
		}


		void LoadLifetimeSpendingCoin()
		{
			if (Persistence.Exists(lifetimeSpendingCoinKey))
			{
				lifetimeSpendingCoin.Value = Utility.ObjectConversion<double>(Persistence.LoadObject(lifetimeSpendingCoinKey));
			}
		}

		/// <summary>
		/// Both keys are rewritten only if a current time was stored before; otherwise lastLoginKey
		/// stays deleted.
		/// </summary>
		void SaveLastLogin()
		{
			Persistence.Delete(lastLoginKey);

			if (Persistence.Exists(CurrentTimeKey)){
				Persistence.SaveToString(TimeManager.Instance.CurrentTimePlusInGame(), CurrentTimeKey);
				Persistence.SaveToString(TimeManager.Instance.CurrentTimePlusInGame(), lastLoginKey);
			}
		}

		void SaveExp()
		{
			Persistence.SaveToString(exp.Value, expKey);
		}

		/// <summary>
		/// A pending "temp/exp" amount goes through AddExp, so it can cause level-ups and counts
		/// toward TotalExp before the key is deleted.
		/// </summary>
		void LoadExp()
		{
			if (Persistence.Exists(expKey))
			{
				exp.Value = Utility.ObjectConversion<double>(Persistence.LoadObject(expKey));
				if (Persistence.Exists("temp/exp"))
				{
					AddExp(Persistence.LoadFromString<double>("temp/exp"));
					Persistence.Delete("temp/exp");
				}
			}
			SaveExp();
		}
		/// <summary>
		/// Returns the time last written under lastLoginKey by SaveLastLogin.
		/// </summary>
		public DateTime LoadLastLogin()
		{
			var lastLogin = Utility.ObjectConversion<DateTime>(Persistence.LoadObject(lastLoginKey));

			return lastLogin;
		}

		private static PlayerPersistence instance;

		public static PlayerPersistence Instance{
			get{
				if (!instance)
				{
					instance = FindObjectOfType<PlayerPersistence>();
				}
				return instance;
			}
		}

		/// <summary>
		/// Save keys for Persistence; changing a string leaves existing saves under the old name
		/// unread.
		/// </summary>
		const string goldenTicketKey = "player/goldentTicket";
		const string nameKey = "player/name";
		const string coinKey = "player/coin";
		const string gemKey = "player/gem";
		public const string totalGemKey = "player/totalgem";
		public const string totalExpKey = "player/totalexp";
		public const string totalGoldenTicketKey = "player/totalgolden";
		public const string highestDirectorLevelKey = "player/totaldirector";
		const string directorLevelKey = "player/directorLevel";
		public const string expKey = "player/exp";
		const string lifetimeSpendingCoinKey = "player/lifetimeCoin";
		const string lastLoginKey = "player/lastlogin";
		public const string totalRevenueKey = "player/revenue";
		const string movieCountKey = "player/moviecount";
		const string starPointKey = "player/starpoint";
		public const string trophycountkey = "player/trophycount";
		const string currentBarCountKey = "player/currentbarslot";
		const string globalAdsSkipKey = "player/globaladsskip";
		const string compensateTempGem = "compensate/tempGem";
		const string warningCompensate = "compensate/warning";

		const string comensateTempMentor = "compensate/tempMentor";

		const string compensateKey = "compensate/finish";

		string CurrentTimeKey = "player/currentTime";


		/// <summary>
		/// Set at the end of InitStart; CalculateOfflineCoin does nothing until then.
		/// </summary>
		bool init;

		[Header("Audio Sound")]
		public AudioClip DirectorLevelUp;
		public AudioClip UsingCoin, UsingDiamond, UsingTicket,UsingStar;

		public DoubleReactiveProperty exp = new DoubleReactiveProperty(0);

		/// <summary>
		/// Pending offline coin; values above 1 show the offline view until PauseUnpause collects
		/// them.
		/// </summary>
		public DoubleReactiveProperty offlineIncome = new DoubleReactiveProperty(0);

		public BoolReactiveProperty isPause = new BoolReactiveProperty(false);

		public DoubleReactiveProperty TotalRevenue = new DoubleReactiveProperty(0);
		public DoubleReactiveProperty TotalExp = new DoubleReactiveProperty(0);
		public DoubleReactiveProperty TotalGolden = new DoubleReactiveProperty(0);
		public DoubleReactiveProperty TotalDirector = new DoubleReactiveProperty(0);
		public DoubleReactiveProperty TotalGem = new DoubleReactiveProperty(0);
		public IntReactiveProperty movieCount = new IntReactiveProperty(0);

		/// <summary>
		/// Experience needed to reach the next director level, set by RefreshCurrentExp and
		/// LevelUp.
		/// </summary>
		public DoubleReactiveProperty currentTotalExp = new DoubleReactiveProperty(0);
		public IntReactiveProperty currentBarSlot = new IntReactiveProperty(0);

		private int totalBar;
		private double ExpBase,ExpMultiplier;
		public int currentBar;
		public StoreAdsCircleView adsCircle;

		public DateTime CurrentTime;
		CloudSavePersistence cloudSave;

		public EnterNameTutorialPresenter firstTutor;
	}
}
