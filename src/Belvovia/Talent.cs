/*
 * Models one talent slot in a management game as a Unity component. The slot can be empty, hired,
 * evolving or finished evolving, and its stats, prices and timers live in reactive properties that
 * other subscriptions and the view react to. Initialize builds per-slot persistence keys from id,
 * restores saved state and wires change-driven saves. Open feeds each status change into
 * ChangeObserver, which rebinds the view's buttons for that state; Close undoes it. Hold-button
 * upgrades spend coins and raise level, which re-prices everything. An evolve runs StartEvolve,
 * then EVOLVING (advanced by ticks, taps, skips and offline time), then FINISHEVOLVING, then
 * Finish and FinishEvolve, which advances the milestone or the model tier.
 */
using System;
using System.Collections.Generic;
using Belvovia.PopUp;
using Belvovia.Bonus;
using Belvovia.Achievements;
using Belvovia.Ads;
using UnityEngine;
using UniRx;
using I2.Loc;
using MovementEffects;
using GameAnalyticsSDK;



namespace Belvovia
{
    /// <summary>
    /// Holds the talent's own state, while prices, milestones and world constants are read from the
    /// shared Database tables and singleton presenters.
    /// </summary>
    public class Talent : MonoBehaviour
    {
        /// <summary>
        /// Current talent definition, replaced only through ChangeModel so that clas and icon
        /// follow it; its G2U_ID is persisted and matched against perk target IDs.
        /// </summary>
        public TalentsModel model;

        /// <summary>
        /// Evolution target picked by CalculateNextModel in Finish and applied in FinishEvolve; it
        /// is null when no listed evolution has its stat requirements met.
        /// </summary>
        private TalentsModel evoModel;

        /// <summary>
        /// Drives the slot: subscriptions in Initialize keep Notif and the evolving time hooks in
        /// sync with it, and Open routes every change to ChangeObserver.
        /// </summary>
        public IReactiveProperty<TalentStatus> status = new ReactiveProperty<TalentStatus>();

        /// <summary>
        /// Written by CheckEvolve; while HIRED, ChangeObserver subscribes EvolveListen to it so the
        /// view switches between upgrade and evolve mode.
        /// </summary>
        public BoolReactiveProperty isEvolvable = new BoolReactiveProperty(false);
        /// <summary>
        /// Every change re-prices, recomputes income and rechecks evolve through the OnEnable
        /// subscription; load, rollback and disband set it to physical + charisma + acting + 1.
        /// </summary>
        public IntReactiveProperty level = new IntReactiveProperty(0);
        public IntReactiveProperty physical = new IntReactiveProperty(0);
        public IntReactiveProperty charisma = new IntReactiveProperty(0);
        public IntReactiveProperty acting = new IntReactiveProperty(0);
        /// <summary>
        /// Running total of coins spent on upgrades and evolves, which Rollback pays back as coins
        /// before zeroing it.
        /// </summary>
        public DoubleReactiveProperty rollbackMoney = new DoubleReactiveProperty(0);
        public DoubleReactiveProperty income = new DoubleReactiveProperty();
        public ReactiveProperty<Studio> studio = new ReactiveProperty<Studio>();

        /// <summary>
        /// Elapsed seconds of the current evolve; it grows with tick deltas, taps, skips and
        /// offline time, and the evolve ends when it reaches durationTime.
        /// </summary>
        public FloatReactiveProperty durationProgress = new FloatReactiveProperty();
        /// <summary>
        /// Total seconds the current evolve needs, taken from the milestone's WaitingTime when the
        /// evolve starts.
        /// </summary>
        public FloatReactiveProperty durationTime = new FloatReactiveProperty();



        private TalentItemView view;

        /// <summary>
        /// Restored from talentCountKey in Initialize when that key exists.
        /// </summary>
        public IntReactiveProperty countID = new IntReactiveProperty();
        /// <summary>
        /// Gets a random two-part localized name in OnEnable, which LoadTalent replaces with the
        /// saved name.
        /// </summary>
        public StringReactiveProperty name = new StringReactiveProperty();
        public StringReactiveProperty clas = new StringReactiveProperty();
        public IReactiveProperty<Sprite> icon = new ReactiveProperty<Sprite>();
        public IntReactiveProperty tier = new IntReactiveProperty(0);
        /// <summary>
        /// 1 while the evolve is finished and waiting to be claimed, otherwise 0; each change asks
        /// the notification presenter to recount.
        /// </summary>
        public IntReactiveProperty Notif = new IntReactiveProperty(0);

        public DoubleReactiveProperty upgradePrice = new DoubleReactiveProperty();
        public DoubleReactiveProperty hirePrice = new DoubleReactiveProperty();
        /// <summary>
        /// Gem cost of skipping the rest of an evolve, kept between 1 and gemsMaxCut by Progressing
        /// and CalculateGemSkip.
        /// </summary>
        public FloatReactiveProperty gemToSkip = new FloatReactiveProperty();

        /// <summary>
        /// Singleton shortcuts that read Instance again on each access.
        /// </summary>
        private FSM FSM { get { return FSM.Instance; } }
        private SoundEffect soundEffect { get { return SoundEffect.Instance; } }
        private PlayerPersistence playerPersistence { get { return PlayerPersistence.Instance; } }
        private TalentTablePresenter talentTablePresenter { get { return TalentTablePresenter.Instance; } }
        private EvolvePresenter evolvePresenter { get { return EvolvePresenter.Instance; } }
        private Prize prize { get { return Prize.Instance; } }

        /// <summary>
        /// Subscription groups sorted by lifetime: Level holds the long-lived ones from OnEnable
        /// and Initialize, State and Evolve are cleared on each status change, Status is filled by
        /// Open, Studio is filled once, and disposable serves the one-shot hire tutorial hook.
        /// </summary>
        public CompositeDisposable disposablesLevel, disposablesEvolve, disposablesState, disposablesStatus, disposablesStudio, disposablesEvolveView, disposablesStateView, disposablesStatusView, disposable;

        /// <summary>
        /// First TV show entry, whose baseUpgradePrice seeds CalculateUpgradePrice.
        /// </summary>
        private TVShowModel upgradeModel;
        /// <summary>
        /// Tells DeclareDisposable whether the groups were created yet.
        /// </summary>
        bool isDeclared = false;
        /// <summary>
        /// Prefix for every persistence key ("talent/{id}/..."), so it must be set before
        /// Initialize is called with a model.
        /// </summary>
        public int id;

        /// <summary>
        /// Assigns upgradeModel before subscribing to level, because a UniRx ReactiveProperty
        /// pushes its current value on Subscribe, so the three calculations run immediately and
        /// need the base price.
        /// </summary>
        private void OnEnable()
        {
            DeclareDisposable();

            upgradeModel = Database.TVShow[0];

            level.Subscribe(_ =>
            {
                CalculateUpgradePrice();
                CalculateIncome();
                CheckEvolve();
            }).AddTo(disposablesLevel);

            // Random.Range with integer bounds excludes the upper bound, so each index stays
            // inside its list; the front and back terms are translated and joined with a space.
            name.Value = LocalizationManager.GetTermTranslation(talentTablePresenter.randomizeFrontName[UnityEngine.Random.Range(0, talentTablePresenter.randomizeFrontName.Count)]);
            name.Value += " " + LocalizationManager.GetTermTranslation(talentTablePresenter.randomizeBackName[UnityEngine.Random.Range(0, talentTablePresenter.randomizeBackName.Count)]);
        }

        /// <summary>
        /// Disposes the groups so their subscriptions stop while the object is inactive; the next
        /// OnEnable or Initialize sees disposablesLevel disposed and recreates every group.
        /// </summary>
        private void OnDisable(){
            if (!disposablesLevel.IsDisposed)
            {
                disposablesLevel.Dispose();
            }
            if (!disposablesState.IsDisposed)
            {
                disposablesState.Dispose();
            }
            if (!disposablesStatus.IsDisposed)
            {
                disposablesStatus.Dispose();
            }
            if (!disposablesEvolve.IsDisposed)
            {
                disposablesEvolve.Dispose();
            }
            if (!disposablesStudio.IsDisposed)
            {
                disposablesStudio.Dispose();
            }
            if (!disposablesStateView.IsDisposed)
            {
                disposablesState.Dispose();
            }
            if (!disposablesStatusView.IsDisposed)
            {
                disposablesStatusView.Dispose();
            }
            if (!disposablesEvolveView.IsDisposed)
            {
                disposablesEvolve.Dispose();
            }
            if(!disposable.IsDisposed){
                disposable.Dispose();
            }
        }

        /// <summary>
        /// A disposed CompositeDisposable disposes anything added to it later, so all nine groups
        /// are rebuilt together when none exist yet or after OnDisable. Because both OnEnable and
        /// Initialize call this, whichever runs second keeps the groups the first one made.
        /// </summary>
        private void DeclareDisposable()
        {
            if (!isDeclared || disposablesLevel.IsDisposed)
            {
                disposablesLevel = new CompositeDisposable();
                disposablesState = new CompositeDisposable();
                disposablesStatus = new CompositeDisposable();
                disposablesEvolve = new CompositeDisposable();
                disposablesStudio = new CompositeDisposable();
                disposablesStateView = new CompositeDisposable();
                disposablesStatusView = new CompositeDisposable();
                disposablesEvolveView = new CompositeDisposable();
                disposable = new CompositeDisposable();
                isDeclared = true;
            }
        }

        /// <summary>
        /// The parameter status shadows the field, which is why the field is reached through
        /// this.status throughout the method.
        /// </summary>
        public void Initialize(TalentStatus status,TalentsModel model = null,TalentItemView view = null){
            DeclareDisposable();

            // Tied to the GameObject's disable instead of a group, so this subscription ends on
            // disable without any Dispose call.
            this.Notif.TakeUntilDisable(gameObject).Subscribe(_ => {
                TalentNotificationPresenter.Instance.CheckNotif();
            });

            // The two filtered subscriptions together set Notif on every status value, including
            // the one present at subscription time.
            this.status.Where(stat => stat == TalentStatus.FINISHEVOLVING).Subscribe(stat=>{
                Notif.Value = 1;
            }).AddTo(disposablesLevel);
            this.status.Where(stat => stat != TalentStatus.FINISHEVOLVING).Subscribe(stat => {
                Notif.Value = 0;
            }).AddTo(disposablesLevel);

            if (model != null)
            {
                ChangeModel(model);
            }

            if (view != null)
            {
                this.view = view;
            }

            // Assigned only after the Notif subscriptions exist, so they already see the starting
            // status.
            this.status.Value = status;

            if (status == TalentStatus.EMPTY)
            {
                // Hire price is indexed by how many talents the table presenter already holds;
                // with three talents the cost comes from TalentCost[3].
                hirePrice.Value = Database.TalentCost[talentTablePresenter.talents.Count].talentCost;
            }

            CalculateUpgradePrice();

            // Only a slot with a model gets a character, persistence keys and save-on-change
            // wiring; an empty slot skips all of it.
            if (model != null)
            {
                cloudSave = CloudSavePersistence.Instance;
                TimeManager.PauseEvent += SaveonCloud;

                // Spawns the talent's character and sends it to the academy building.
                character = Utility.InstantiateCharacter(model);
                BuildingSpotManager.Instance.ForceSomeoneToMove(character,BuildingType.ACADEMY);

                // Keys come from id, so id 4 gives keys such as "talent/4/level" and
                // "talent/4/talentstatus".
                G2U_IDKey = "talent/" + id + "/G2U_ID";
                levelKey = "talent/" + id + "/level";
                tierKey = "talent/" + id + "/tier";
                phyKey = "talent/" + id + "/phy";
                chaKey = "talent/" + id + "/cha";
                actKey = "talent/" + id + "/act";
                nameKey = "talent/" + id + "/name";
                durationProgressKey = "talent/" + id + "/durationProgress";
                evolvingStatusKey = "talent/" + id + "/evolvestatus";
                durationTimeKey = "talent/" + id + "/durationTime";
                finishdurationTimeKey = "talent/" + id + "/finishdurationTime";
                talentStatusKey = "talent/" + id + "/talentstatus";
                rollbackMoneyKey = "talent/" + id + "/rollbackmoney";
                talentCountKey = "talent/" + id + "/count";
                milestoneKey = "talent/" + id + "/milestone";
                evolveLeftOverKey = "talent/" + id + "/evolvingleftover";

                // Saved data is loaded only when a model ID was stored, and SaveModelTalent writes
                // that ID only while HIRED.
                if (Persistence.Exists(G2U_IDKey))
                {
                    LoadTalent();
                }

                // While EVOLVING, ticks and taps feed Progressing, and pause and unpause store and
                // restore the remaining time; any other status removes the same handlers, so each
                // handler is added only once per entry into EVOLVING.
                this.status.Where(stat => stat == TalentStatus.EVOLVING).Subscribe(stat =>
                {
                    TimeManager.PauseEvent += PauseMovieDuration;
                    TimeManager.unPauseEvent += UnPauseMovieDuration;
                    TimeManager.onTickE += Progressing;
                    TapAnywherePresenter.onTapE += tapProgressing;
                }).AddTo(disposablesLevel);
                this.status.Where(stat => stat != TalentStatus.EVOLVING).Subscribe(stat =>
                {
                    TimeManager.PauseEvent -= PauseMovieDuration;
                    TimeManager.unPauseEvent -= UnPauseMovieDuration;
                    TimeManager.onTickE -= Progressing;
                    TapAnywherePresenter.onTapE -= tapProgressing;
                }).AddTo(disposablesLevel);

                if (Persistence.Exists(talentCountKey))
                {
                    countID.Value = Utility.ObjectConversion<int>(Persistence.LoadObject(talentCountKey));
                }

                // Mirrors the skip cost into the view text, so a view must be set before the first
                // emission.
                gemToSkip.Subscribe(_ => {
                    this.view.skipGemText.text = gemToSkip.Value.ToString();
                }).AddTo(disposablesLevel);

                // Each stat change is written to persistence right away, including the current
                // value at subscription; the Save methods themselves decide by status whether
                // anything is written.
                level.Subscribe(_ => {
                    SaveLevelTalent();
                }).AddTo(disposablesLevel);
                physical.Subscribe(_ => {
                    SavePhyTalent();
                }).AddTo(disposablesLevel);
                charisma.Subscribe(_ => {
                    SaveChaTalent();
                }).AddTo(disposablesLevel);
                acting.Subscribe(_ => {
                    SaveActTalent();
                }).AddTo(disposablesLevel);
                name.Subscribe(_ => {
                    SaveNameTalent();
                }).AddTo(disposablesLevel);
                durationProgress.Subscribe(_ => {
                    SaveDurationProgressTalent();
                }).AddTo(disposablesLevel);
                durationTime.Subscribe(_ => {
                    SaveDurationTimeTalent();
                }).AddTo(disposablesLevel);
                rollbackMoney.Subscribe(_ => {
                    SaveRollbackMoney();
                }).AddTo(disposablesLevel);
                evolvingLeftOver.Subscribe(_ => {
                    saveEvolvingLeftOver();
                }).AddTo(disposablesLevel);
            }

            if(view != null){
                view.CalculateTotalSizeBar();
            }

            // Counting the Studio group keeps repeated Initialize calls from stacking a second
            // studio subscription.
            if (disposablesStudio.Count <= 0)
            {
                this.studio.Subscribe(studio =>
                {
                    UsedListen(studio);
                }).AddTo(disposablesStudio);
            }
        }

        /// <summary>
        /// Each status emission, including the current one, rebinds the view's buttons through
        /// ChangeObserver; Close reverses this.
        /// </summary>
        public void Open()
        {
            this.status.Subscribe(status => {
                ChangeObserver(status);
            }).AddTo(disposablesStatus);
        }

        /// <summary>
        /// Clear disposes the contained subscriptions but leaves the groups usable, unlike Dispose,
        /// so Open can fill them again later.
        /// </summary>
        public void Close()
        {
            if (disposablesState.Count > 0)
            {
                disposablesState.Clear();
            }
            if (disposablesStatus.Count > 0)
            {
                disposablesStatus.Clear();
            }
            if (disposablesEvolve.Count > 0)
            {
                disposablesEvolve.Clear();
            }
            RemoveHoldListener();
        }

        /// <summary>
        /// On pause during an evolve, TimeManager stores the remaining timing under
        /// finishdurationTimeKey so it can be resumed from real time.
        /// </summary>
        public void PauseMovieDuration()
        {
            if(status.Value == TalentStatus.EVOLVING){
                TimeManager.Instance.saveDurationTime(durationTime.Value, durationProgress.Value, finishdurationTimeKey);
            }
        }

        /// <summary>
        /// Asks for server time only when a finish time was saved and the evolve is still running;
        /// the result is handled by unPauseMovieDuration.
        /// </summary>
        public void UnPauseMovieDuration(){
            if (Persistence.Exists(finishdurationTimeKey) && status.Value == TalentStatus.EVOLVING)
            {
                TimeManager.Instance.getServerTime(unPauseMovieDuration);
            }
        }

        /// <summary>
        /// Rebuilds progress from the stored finish time instead of from elapsed ticks. For
        /// example, with durationTime 600, finish at 12:10:00 and server time 12:08:00, the
        /// difference is 120 s and progress becomes 480. Once past the finish time, progress is set
        /// to the full duration, and the next Progressing call completes the evolve.
        /// </summary>
        public void unPauseMovieDuration(bool success,DateTime? currTime)
        {
            if (Persistence.Exists(finishdurationTimeKey) && status.Value == TalentStatus.EVOLVING && success){
                
                // Reading currTime.Value is reached only when success is true.
                CurrentTime = currTime.Value;

                Persistence.SaveToString<DateTime>(CurrentTime, CurrentTimeKey);

                DateTime result = Utility.ObjectConversion<DateTime>(Persistence.LoadObject(finishdurationTimeKey));


                if (DateTime.Compare(CurrentTime, result) >= 0)
                {
                    durationProgress.Value = durationTime.Value;
                }
                else if (DateTime.Compare(CurrentTime, result) < 0)
                {
                    TimeSpan dif = result - CurrentTime;
                    durationProgress.Value = durationTime.Value - (float)dif.TotalSeconds;
                }
            }
        }

        /// <summary>
        /// Taps count only in building 2 and when the store's fingerofTime flag is on. Each tap
        /// adds the player's tap effect plus bonus as seconds of progress, and plays the gold
        /// effect with a goldChance-percent probability, since Random.Range(0,100) yields 0 to 99.
        /// </summary>
        void tapProgressing()
        {
            if(FSM.buildingNumber.Value == 2 && StoreTablePresenter.Instance.fingerofTime){
                AchievementPresenter.Instance.AddPoint(AchievementTypes.TAP, 1);
                Progressing(playerPersistence.tapEffect.Value + BonusPresenter.Instance.TapBonus);
                if(UnityEngine.Random.Range(0,100) < SelectStudioPresenter.Instance.goldChance){
                    TapEffectCollection.Instance.playEffect(true);
                }
            }
        }

        /// <summary>
        /// Advances progress by deltaTime seconds, refreshes the skip label and gem cost, then
        /// checks for completion.
        /// </summary>
        void Progressing(float deltaTime)
        {
            durationProgress.Value += deltaTime;

            // When the remaining time is no more than what one ad cuts, the ad button reads as
            // finish; otherwise it shows the cut in minutes, for example 300 / 60 = 5.
            if(durationTime.Value - durationProgress.Value <= Database.World.videoAdsCutTime)
            {
                view.skipAdsText.text = LocalizationManager.GetTermTranslation("Extra/FINISH");
            }else{
                view.skipAdsText.text = string.Format(LocalizationManager.GetTermTranslation("Extra/SKIPTIMER"),Database.World.videoAdsCutTime / 60);
            }

            // Gem cost is the remaining seconds over gemsDivider, rounded up; with 250 s left and
            // a divider of 60 it is ceil(4.17) = 5, then clamped to the range 1 to gemsMaxCut.
            gemToSkip.Value = Mathf.CeilToInt((durationTime.Value - durationProgress.Value) / Database.World.gemsDivider);

            if(gemToSkip.Value >= Database.World.gemsMaxCut){
                gemToSkip.Value = Database.World.gemsMaxCut;
            }else if(gemToSkip.Value < 1){
                gemToSkip.Value = 1;
            }

            CheckIfFinish();
        }

        /// <summary>
        /// The EVOLVING check makes the switch to FINISHEVOLVING happen once. If the gem-skip
        /// confirmation for building 2 is open at that moment, it is popped, because there is
        /// nothing left to skip.
        /// </summary>
        void CheckIfFinish()
        {
            if (durationProgress.Value >= durationTime.Value && status.Value == TalentStatus.EVOLVING)
            {
                status.Value = TalentStatus.FINISHEVOLVING;

                if (FSM.Instance.current == FSM.Instance.statePopUpBuyConfirmation && PopUp.BuyConfirmationPresenter.Instance.buyType == "Skip" && FSM.Instance.buildingNumber.Value == 2)
                {
                    FSM.Instance.PopState(TransitionType.PopUp);
                }
                
                saveStatus();
            }
        }

        /// <summary>
        /// Runs through the MEC Timing scheduler and waits one second before cutting
        /// videoAdsCutTime seconds off the evolve.
        /// </summary>
        public void SkipAds(){
            Timing.RunCoroutine(skipads());
        }

        System.Collections.Generic.IEnumerator<float> skipads()
        {
            yield return Timing.WaitForSeconds(1);
            Skip(0, Database.World.videoAdsCutTime);
        }

        /// <summary>
        /// Picks the skipped amount by priority: a positive timeDeduction is used as is; otherwise
        /// a timePercent of 0 skips everything left; otherwise a positive timePercent skips that
        /// fraction of the full duration, capped at what remains. With duration 1000, progress 900
        /// and 0.25, 250 is capped to 100. A negative percent skips nothing, though the achievement
        /// point is still added.
        /// </summary>
        public void Skip(float timePercent = 0, int timeDeduction = 0)
        {
            float result = 0;
            float diff = durationTime.Value - durationProgress.Value;
            if(timeDeduction > 0){
                result = timeDeduction;
            }
            else if(timePercent == 0)
            {
                result = diff;
            }
            else if(timePercent > 0)
            {
                result = durationTime.Value * timePercent;
                if(result > diff){
                    result = diff;
                }
            }
            durationProgress.Value += result;

            // Clamps progress so it never exceeds the duration, since a fixed deduction can
            // overshoot.
            if (durationProgress.Value >= durationTime.Value)
            {
                durationProgress.Value = durationTime.Value;
            }
            AchievementPresenter.Instance.AddPoint(AchievementTypes.SKIP, 1);
            CheckIfFinish();
        }

        /// <summary>
        /// Runs when the finished evolve is claimed; status returns to HIRED first. An EVO
        /// milestone or a pending leftover picks the next model and lets the evolve presenter play
        /// its sequence, calling FinishEvolve at the end; a training milestone calls FinishEvolve
        /// directly.
        /// </summary>
        void Finish()
        {
            status.Value = TalentStatus.HIRED;
            saveStatus();

            if (Database.TalentMilestone[milestone].perkTypes == PerkType.EVO || evolvingLeftOver.Value){
                evoModel = CalculateNextModel();
                evolvePresenter.StartEvolve(FinishEvolve, model, evoModel);
            }else{
                FinishEvolve();
            }
        }

        /// <summary>
        /// Drops the previous state's button bindings and hold handlers, then binds only the
        /// buttons that apply to nextStatus; hold upgrades come back for HIRED through the
        /// isEvolvable subscription.
        /// </summary>
        public void ChangeObserver(TalentStatus nextStatus)
        {
            if (disposablesState.Count > 0)
            {
                disposablesState.Clear();
            }
            if (disposablesEvolve.Count > 0)
            {
                disposablesEvolve.Clear();
            }

            RemoveHoldListener();

            switch (nextStatus)
            {
                case TalentStatus.EVOLVING:
                    // During an evolve the profile buttons stay usable next to the ad and gem skip
                    // buttons.
                    view.toProfileBtn_hired.OnClickAsObservable()
                            .Subscribe(_ =>
                            {
                                OpenProfile();
                                SoundEffect.Instance.PlaySound(talentTablePresenter.ButtonClick);
                            })
                            .AddTo(disposablesState);
                    view.usedButton.OnClickAsObservable()
                            .Subscribe(_ =>
                            {
                                OpenProfile();
                                SoundEffect.Instance.PlaySound(talentTablePresenter.ButtonClick);
                            })
                            .AddTo(disposablesState);
                    view.skipAds.OnClickAsObservable()
                        .Subscribe(_ => {
                            // Skip by ad: the ad manager gets SkipAds as its callback, along with
                            // the skip type used for reporting.
                            MonoBehaviourSingleton<AdsManager>.Instance.showVideoAds(SkipAds,AdsType.Skip_Evolve,true);
		                    GameAnalytics.NewDesignEvent ("BUTTON:SKIP:TALENT_EVOLVE_ADS");
                            soundEffect.PlaySound(talentTablePresenter.ButtonClick);
                        })
                        .AddTo(disposablesState);
                    // The gem skip button is enabled only when the gem balance covers gemToSkip;
                    // this is re-evaluated whenever the gem balance emits.
                    playerPersistence.gem.Select(gem => gem >= gemToSkip.Value)
                                .Subscribe(isEnough => {
                                    view.skipGem.interactable = isEnough;
                                }).AddTo(disposablesState);
                    view.skipGem.OnClickAsObservable()
                                .Subscribe(_ =>
                                {
                                    SkipGemConfirm();
                                    soundEffect.PlaySound(talentTablePresenter.ButtonClick);
                                })
                                .AddTo(disposablesState);
                break;
                // Marks the notification and binds the claim button into the Evolve group, which
                // EvolveListen and Close clear.
                case TalentStatus.FINISHEVOLVING:
                    Notif.Value = 1;
                    view.finishEvolve.OnClickAsObservable()
                            .Subscribe(w => {
                                Finish();
                                soundEffect.PlaySound(view.ImportantClaim);
                            })
                            .AddTo(disposablesEvolve);
                    break;
                case TalentStatus.HIRED:
                    view.toProfileBtn_hired.OnClickAsObservable()
                            .Subscribe(_ =>
                            {
                                OpenProfile();
                                SoundEffect.Instance.PlaySound(talentTablePresenter.ButtonClick);
                            })
                            .AddTo(disposablesState);
                    view.usedButton.OnClickAsObservable()
                            .Subscribe(_ =>
                            {
                                OpenProfile();
                                SoundEffect.Instance.PlaySound(talentTablePresenter.ButtonClick);
                            })
                            .AddTo(disposablesState);
                    // isEvolvable emits its current value on subscribe, so EvolveListen sets up
                    // either the hold upgrades or the evolve button right away.
                    isEvolvable.Subscribe(x =>
                    {
                        EvolveListen(x);
                    }).AddTo(disposablesState);
                break;
                // An empty slot only offers hiring.
                case TalentStatus.EMPTY:
                    view.hireBtn_empty.OnClickAsObservable()
                            .Subscribe(_ =>
                            {
                                Hire();
                                SoundEffect.Instance.PlaySound(talentTablePresenter.ButtonClick);
                            })
                            .AddTo(disposablesState);
                break;
            }
        }

        /// <summary>
        /// Opens the profile screen and passes this talent as the state argument.
        /// </summary>
        private void OpenProfile(){
            FSM.PushState(FSM.stateTalentProfile, TransitionType.Building, this);
        }

        /// <summary>
        /// Argument for the buy-confirmation popup: "curr" holds the gem cost and "callback" the
        /// action to run on confirm.
        /// </summary>
        Dictionary<string,object> skipPopUpParam;
        /// <summary>
        /// Sets buyType to "Skip" so CheckIfFinish can close this popup if the evolve ends while it
        /// is open.
        /// </summary>
        private void SkipGemConfirm()
        {
            skipPopUpParam = new Dictionary<string, object>();
            PopUp.BuyConfirmationPresenter.Instance.buyType = "Skip";
            Action skipGemCallback = () =>
            {
                SkipGem();
            };

            skipPopUpParam.Add("curr", gemToSkip.Value);
            skipPopUpParam.Add("callback", skipGemCallback);

            FSM.Instance.PushState(FSM.Instance.statePopUpBuyConfirmation, TransitionType.PopUp, skipPopUpParam);
        }

        /// <summary>
        /// Rechecks status at confirm time so no gems are spent on an evolve that ended while the
        /// popup was up; a skip happens only when UseCost succeeds, and then the whole remaining
        /// time is skipped.
        /// </summary>
        private void SkipGem()
        {
            if(status.Value != TalentStatus.FINISHEVOLVING && playerPersistence.UseCost(CostType.GEM, gemToSkip.Value, ItemTypes.TALENT, ItemID.SKIPEVO))
            {
                Skip(0);
		        GameAnalytics.NewDesignEvent ("BUTTON:SKIP:TALENT_EVOLVE_GEM");
            }
        }

        /// <summary>
        /// A null studio means the talent left its studio, so its character is sent back.
        /// </summary>
        private void UsedListen(Studio studio)
        {
            if (studio == null)
            {
                if(character != null){
                    character.BackFromStudio();
                }
            }
        }

        /// <summary>
        /// Blocked during the evolve tutorial. A successful coin payment of upgradePrice raises the
        /// stat and, through AddLevel, the level, which re-prices the next upgrade.
        /// </summary>
        private void AddPhysical()
        {
            if (playerPersistence.gameStatus != GameStatus.TUTORIALEVOLVE)
            {
                if (playerPersistence.UseCost(CostType.COIN, upgradePrice.Value, ItemTypes.TALENT, ItemID.UPGRADE))
                {
                    physical.Value++;
                    AddLevel();
                    LevelUpEffect();
                    rollbackMoney.Value += upgradePrice.Value;
                }
            }
        }

        /// <summary>
        /// Same flow as AddPhysical, for charisma.
        /// </summary>
        private void AddCharisma()
        {
            if (playerPersistence.gameStatus != GameStatus.TUTORIALEVOLVE)
            {
                if (playerPersistence.UseCost(CostType.COIN, upgradePrice.Value, ItemTypes.TALENT, ItemID.UPGRADE))
                {
                    charisma.Value++;
                    AddLevel();
                    LevelUpEffect();
                    rollbackMoney.Value += upgradePrice.Value;
                }
            }
        }

        /// <summary>
        /// Same flow as AddPhysical, for acting.
        /// </summary>
        private void AddActing()
        {
            if (playerPersistence.gameStatus != GameStatus.TUTORIALEVOLVE)
            {
                if (playerPersistence.UseCost(CostType.COIN, upgradePrice.Value, ItemTypes.TALENT, ItemID.UPGRADE))
                {
                    acting.Value++;
                    AddLevel();
                    LevelUpEffect();
                    rollbackMoney.Value += upgradePrice.Value;
                }
            }
        }
        /// <summary>
        /// Once this key exists, hiring no longer arms the third-hire tutorial.
        /// </summary>
        string thirdHireTutorialKey = "tutorial/hirethirdtutorialkey";
        /// <summary>
        /// Blocked during both evolve tutorials. After the hire price is paid, the second talent's
        /// hire (talentCount 2) arms a one-shot hook that starts the third-hire tutorial on
        /// entering building 3; clearing disposable inside the hook makes it fire once. The slot is
        /// then registered with the table and its model and milestone are saved.
        /// </summary>
        public void Hire()
        {
            if(playerPersistence.gameStatus != GameStatus.TUTORIALEVOLVE && playerPersistence.gameStatus != GameStatus.TUTORIALSECONDEVOLVE)
            {
                if(playerPersistence.UseCost(CostType.COIN, hirePrice.Value, ItemTypes.TALENT, ItemID.HIRE))
                {
                    if (!Persistence.Exists(thirdHireTutorialKey))
                    {
                        if (talentCount == 2)
                        {
                            FSM.Instance.buildingNumber.Where(x => x == 3).Subscribe(_ =>
                            {
                                disposable.Clear();
                                UpgradeTalentTutorialPresenter.HireThirdTutorial();
                            }).AddTo(disposable);
                        }
                    }
                    talentTablePresenter.HireNewTalent();
                    SaveModelTalent();

                    SaveMilestoneTalent();

                    character.HireEffect.SetActive(true);
                    AddLevel();
                }
            }
        }

        /// <summary>
        /// Hires without any payment and records the first talent definition as the stored model.
        /// </summary>
        public void FreeHire()
        {
            talentTablePresenter.HireNewTalent();
            SaveModelFirstTalent();
            AddLevel();
        }

        /// <summary>
        /// Sets id before Initialize, because Initialize builds the persistence keys from it, then
        /// starts the slot as a hired first-tier talent.
        /// </summary>
        public void FreeHire(int id)
        {
            this.id = id;
            Initialize(TalentStatus.HIRED, Database.Talents[0]);
            SaveModelTalent();
        }

        /// <summary>
        /// Besides raising level, keeps the table's highest-level record current and redraws the
        /// pie and bar.
        /// </summary>
        private void AddLevel()
        {
            level.Value++;

            if (level.Value > talentTablePresenter.talentHighestLevel.Value)
            {
                talentTablePresenter.talentHighestLevel.Value = level.Value;
            }

            CheckEvolve();

            view.CalculatePie();
            view.CalculateBar();
        }

        /// <summary>
        /// Offers an evolve while milestones remain and the level has reached the current
        /// milestone's levelCap or a leftover evolve is pending; for levelCap 30, level 29 gives
        /// false and level 30 gives true. Past the last milestone it is always false.
        /// </summary>
        private void CheckEvolve()
        {
            if (milestone < Database.TalentMilestone.Count) {

                if (level.Value >= Database.TalentMilestone[milestone].levelCap || leftOverEvolve)
                {
                    isEvolvable.Value = true;
                }
                else
                {
                    isEvolvable.Value = false;
                }
            } else {
                isEvolvable.Value = false;
            }
        }

        /// <summary>
        /// Animates the studio spot when the character is in a studio, otherwise its home spot when
        /// that spot has an animator.
        /// </summary>
        private void LevelUpEffect()
        {
            view.levelUpEffect.Play("LevelUpEffectTalent");
            if (character.spotStudio != null) {
                character.spotStudio.StartAnim();
            } else if (character.spot.anim != null) {
                character.spot.StartAnim();
            }
        }

        /// <summary>
        /// Removes the hold upgrades and sets disableAnim, which StartEvolve also checks, so
        /// evolving is blocked too until re-enabled.
        /// </summary>
        public void disableUpgrade()
        {
            RemoveHoldListener();

            disableAnim = true;

            view.holdActingBtn_hired.disableAnim = disableAnim;
            view.holdCharismaBtn_hired.disableAnim = disableAnim;
            view.holdPhysicalBtn_hired.disableAnim = disableAnim;
        }

        /// <summary>
        /// Adds the three hold handlers without removing any first; a second call without
        /// RemoveHoldListener between would register each twice, so one hold tick would buy twice.
        /// </summary>
        public void enableUpgrade()
        {
            view.holdPhysicalBtn_hired.onHoldE += AddPhysical;
            view.holdCharismaBtn_hired.onHoldE += AddCharisma;
            view.holdActingBtn_hired.onHoldE += AddActing;

            disableAnim = false;

            view.holdActingBtn_hired.disableAnim = disableAnim;
            view.holdCharismaBtn_hired.disableAnim = disableAnim;
            view.holdPhysicalBtn_hired.disableAnim = disableAnim;
        }

        /// <summary>
        /// Guided mode: shows the hand hint on physical and leaves only the physical hold upgrade
        /// active.
        /// </summary>
        public void upgradePhysicalOnly(){
            RemoveHoldListener();

            view.handPhy.SetActive(true);

            view.holdActingBtn_hired.disableAnim = true;
            view.holdCharismaBtn_hired.disableAnim = true;

            view.holdPhysicalBtn_hired.onHoldE += AddPhysical;
            view.holdPhysicalBtn_hired.onHoldUp += SaveonCloud;
        }
        
        /// <summary>
        /// done = true hides all hands, stops the loop flag and kills the tagged coroutine;
        /// otherwise it starts the hand cycle under the "handAnim" tag.
        /// </summary>
        public void UpgradeAll(bool done = false){
            if(done)
            {
                view.handPhy.SetActive(!done);
                view.handCha.SetActive(!done);
                view.handAct.SetActive(!done);
                animHand = !done;
                Timing.KillCoroutines("handAnim");
            }else{
                Timing.RunCoroutine(animateHands(),"handAnim");
            }
        }

        /// <summary>
        /// Loop condition for animateHands; UpgradeAll(true) sets it to false.
        /// </summary>
        bool animHand = true;
        /// <summary>
        /// Shows the physical, charisma and acting hands one second each, then one second with none
        /// shown, repeating every four seconds while animHand holds.
        /// </summary>
        System.Collections.Generic.IEnumerator<float> animateHands(){
                while(animHand){
                
                view.handPhy.SetActive(true);
                yield return Timing.WaitForSeconds(1f);
                view.handPhy.SetActive(false);
                view.handCha.SetActive(true);
                yield return Timing.WaitForSeconds(1f);
                view.handCha.SetActive(false);
                view.handAct.SetActive(true);
                yield return Timing.WaitForSeconds(1f);
                view.handAct.SetActive(false);
                yield return Timing.WaitForSeconds(1f);
            }
            
        }

        /// <summary>
        /// Guided mode for charisma, the counterpart of upgradePhysicalOnly.
        /// </summary>
        public void upgradeCharismaOnly(){
            RemoveHoldListener();

            view.handCha.SetActive(true);

            view.holdActingBtn_hired.disableAnim = true;
            view.holdPhysicalBtn_hired.disableAnim = true;

            view.holdCharismaBtn_hired.onHoldE += AddCharisma;
            view.holdCharismaBtn_hired.onHoldUp += SaveonCloud;
        }

        /// <summary>
        /// Rebuilds the hired view for the given evolvability. Not evolvable: lift any guided-mode
        /// locks and attach all three hold upgrades with their hold-up handlers. Evolvable: bind
        /// the evolve button instead and store this talent's name as the player's evolving
        /// nickname.
        /// </summary>
        private void EvolveListen(bool isEvolvable)
        {
            bool boolean = true;
            view.EvolveView(isEvolvable);

            if (disposablesEvolve.Count > 0)
            {
                disposablesEvolve.Clear();
            }

            RemoveHoldListener();

            if (!isEvolvable)
            {
                // If any button was locked by a guided mode, this hides the physical and charisma
                // hands and unlocks all three.
                if (view.holdActingBtn_hired.disableAnim || view.holdPhysicalBtn_hired.disableAnim || view.holdCharismaBtn_hired.disableAnim)
                {
                    view.handPhy.SetActive(isEvolvable);
                    view.handCha.SetActive(isEvolvable);
                    disableAnim = isEvolvable;
                    view.holdActingBtn_hired.disableAnim = isEvolvable;
                    view.holdPhysicalBtn_hired.disableAnim = isEvolvable;
                    view.holdCharismaBtn_hired.disableAnim = isEvolvable;
                }

                view.holdPhysicalBtn_hired.onHoldE += AddPhysical;
                view.holdCharismaBtn_hired.onHoldE += AddCharisma;
                view.holdActingBtn_hired.onHoldE += AddActing;

                view.holdPhysicalBtn_hired.onHoldUp += SaveonCloud;
                view.holdCharismaBtn_hired.onHoldUp += SaveonCloud;
                view.holdActingBtn_hired.onHoldUp += SaveonCloud;
            }
            else if (isEvolvable == boolean)
            {
                view.evolveBtn_evolve.OnClickAsObservable()
                    .Subscribe(w => {
                        StartEvolve();
                    })
                    .AddTo(disposablesEvolve);
                
                playerPersistence.TalentEvoNick = name.Value;
            }
        }

        /// <summary>
        /// Removing a handler that is not registered does nothing, so this can be called any number
        /// of times before handlers are added again.
        /// </summary>
        private void RemoveHoldListener(){
            view.holdPhysicalBtn_hired.onHoldE -= AddPhysical;
            view.holdCharismaBtn_hired.onHoldE -= AddCharisma;
            view.holdActingBtn_hired.onHoldE -= AddActing;

            view.holdPhysicalBtn_hired.onHoldUp -= SaveonCloud;
            view.holdCharismaBtn_hired.onHoldUp -= SaveonCloud;
            view.holdActingBtn_hired.onHoldUp -= SaveonCloud;
        }

        /// <summary>
        /// Ignored while upgrades are disabled. After EvolvePrice is paid, the duration is set from
        /// the current milestone and progress reset. Status is set last, so the tick and tap hooks
        /// added for EVOLVING start from the new timing.
        /// </summary>
        void StartEvolve()
        {
            if(!disableAnim)
            {
                if (playerPersistence.UseCost(CostType.COIN, EvolvePrice, ItemTypes.TALENT, ItemID.EVOLVE)){
                    talentTablePresenter.evoTutor.EvolveButtonPressed();
                    rollbackMoney.Value += EvolvePrice;
                    durationTime.Value = Database.TalentMilestone[milestone].WaitingTime;
                    durationProgress.Value = 0;
                    SaveFinishDuration();
                    CalculateGemSkip();
                    // A pending leftover evolve is recorded in the persisted flag so FinishEvolve
                    // treats this run as catching up a missed tier.
                    if (leftOverEvolve){
                        evolvingLeftOver.Value = true;
                    }
                    status.Value = TalentStatus.EVOLVING;
                    saveStatus();
                }
            }
        }

        /// <summary>
        /// EVO milestone or leftover: raises the tier, swaps in evoModel and its character,
        /// replaces the old model's perk with the new one and shows the evolve popup. Otherwise it
        /// is a training milestone that only plays the training effect. A normal run then banks the
        /// milestone perk and moves to the next milestone; a leftover run clears both leftover
        /// flags and rechecks.
        /// </summary>
        void FinishEvolve()
        {
            if((Database.TalentMilestone[milestone].perkTypes == PerkType.EVO || evolvingLeftOver.Value)){
                tier.Value++;
                ChangeModel(evoModel);
                talentTablePresenter.PerkLimiter();
                ChangeCharacter();
                SaveModelTalent();
                TalentPersistence.Instance.SaveOpenedTalent(evoModel, false);
                AchievementPresenter.Instance.AddPoint(AchievementTypes.EVOLVE_TALENT,1);
                RemovePerk();
                FSM.PushState(FSM.statePopUpEvolve, TransitionType.PopUp, this);
                SavePerk();
            }else{
                AchievementPresenter.Instance.AddPoint(AchievementTypes.TRAINING_TALENT,1);
                // Only the sign of diff is used: perkAmounts 1.2 gives 20 and "+", 0.9 gives -10
                // and "-", and exactly 1 gives "-".
                double diff = ((Database.TalentMilestone[milestone].perkAmounts - 1) / 1) * 100;
                string sign;
                if(diff > 0){
                    sign = "+";
                }else{
                    sign = "-";
                }
                view.trainEffectText.text = String.Format(LocalizationManager.GetTermTranslation("Abilities Talent/" + Database.TalentMilestone[milestone].perkTypes), sign).ToUpper();
                view.trainEffect.Play("action");
            }
            // The milestone's perk goes into perkModelList before the index advances, and
            // CalculateIncome then applies it.
            if(!evolvingLeftOver.Value){
                SaveMilestone(Database.TalentMilestone[milestone]);
                milestone++;
                SaveMilestoneTalent();
                view.CalculateBar();
                CalculateIncome();
            }else{
                evolvingLeftOver.Value = false;
                leftOverEvolve = false;
                checkMilestoneLeftOver();
            }
            
            CheckEvolve();
        }

        /// <summary>
        /// With rollbacktojunior, resets to the first talent with zero stats; otherwise restores
        /// the model ID and stats stored under the rollback keys. The spent coins come back either
        /// way, level is recomputed (physical 3, charisma 2, acting 4 gives 10), and the old perk
        /// registration is swapped for the new model's.
        /// </summary>
        public void Rollback(bool rollbacktojunior = false)
        {
            if (rollbacktojunior)
            {
                model = Database.Talents[0];
                physical.Value = 0;
                acting.Value = 0;
                charisma.Value = 0;
            }
            else
            {
                string rollbackModelIdKey = "talent/" + id + "/rollbackid";
                string rollbackPhyKey = "talent/" + id + "/rollbackphy";
                string rollbackChaKey = "talent/" + id + "/rollbackcha";
                string rollbackActKey = "talent/" + id + "/rollbackact";

                model = Array.Find<TalentsModel>(Database.Talents.ToArray(), (TalentsModel w) => { return w.G2U_ID == Utility.ObjectConversion<string>(Persistence.LoadObject(rollbackModelIdKey)); });

                physical.Value = Utility.ObjectConversion<int>(Persistence.LoadObject(rollbackPhyKey));
                acting.Value = Utility.ObjectConversion<int>(Persistence.LoadObject(rollbackActKey));
                charisma.Value = Utility.ObjectConversion<int>(Persistence.LoadObject(rollbackChaKey));
            }
            
            // Coins appear 1.25 units up in the menu section and 1.5 units up elsewhere.
            BonusPresenter.Instance.AppearCoinMany(rollbackMoney.Value, new UnityEngine.Vector2(0, 1 + (FSM.Instance.isMenuSection.Value ? 0.25f : 0.5f)));
            rollbackMoney.Value = 0;

            tier.Value = model.tier;
            level.Value = physical.Value + charisma.Value + acting.Value + 1;
            ChangeModel(model);
            talentTablePresenter.PerkLimiter();

            ChangeCharacter();
            SaveModelTalent();

            CalculateIncome();
            TalentPersistence.Instance.SaveOpenedTalent(model, false);

            view.CalculateBar();
            CheckEvolve();
            RemovePerk();
            SavePerk();
        }

        /// <summary>
        /// Adds a milestone perk targeted at the current model to the local perkModelList, not to
        /// the global prize perks; CalculateIncome multiplies in its non-EVO entries.
        /// </summary>
        private void SaveMilestone(TalentMilestoneModel milestoneModel)
        {
            PerkModel _perkModel;
            double amount = milestoneModel.perkAmounts;
            _perkModel = new PerkModel(milestoneModel.perkTypes, amount, new string[] { model.G2U_ID });
            perkModelList.Add(_perkModel);
        }

        /// <summary>
        /// Scales only the bonus part of the model's perk by each PERKS_MULTIPLIER perk aimed at
        /// this model: amount 1.5 with multiplier 2 becomes (0.5 × 2) + 1 = 2. The created object
        /// is kept in perkModel so RemovePerk can later remove this same entry.
        /// </summary>
        public void SavePerk()
        {
            double amount = model.perkAmount;
            for(int i = 0; i < PerkPersistence.SavedPerk.Count; i++)
            {
                if(PerkPersistence.SavedPerk[i].type == PerkType.PERKS_MULTIPLIER)
                {
                    if (PerkPersistence.SavedPerk[i].targetID[0] == model.G2U_ID)
                        amount = (amount - 1) * PerkPersistence.SavedPerk[i].amount + 1;
                }
            }
            perkModel = new PerkModel(model.perkType, amount, model.perkTargetID);
            prize.SavePerk(perkModel);
        }

        public void RemovePerk()
        {
            if (perkModel != null)
            {
                prize.RemovePerk(perkModel);
            }
        }

        /// <summary>
        /// Updates the model together with its localized class text and icon, both looked up by
        /// G2U_ID.
        /// </summary>
        private void ChangeModel(TalentsModel model)
        {
            this.model = model;
            clas.Value = LocalizationManager.GetTermTranslation("Talent Class/" + model.G2U_ID).ToUpper();
            icon.Value = Utility.GetIcon("Icon/Talent/" + model.G2U_ID);
        }

        /// <summary>
        /// Resolves the evolution IDs in the order the model lists them and returns the first whose
        /// physical, charisma and acting requirements are all met, so earlier entries win; null if
        /// none qualifies.
        /// </summary>
        private TalentsModel CalculateNextModel()
        {
            List<TalentsModel> nextEvolutionVariableList = new List<TalentsModel>();

            for (int i = 0; i < model.evolutions.Length; i++)
            {
                for (int j = 0; j < Database.Talents.Count; j++)
                {
                    if (Database.Talents[j].G2U_ID == model.evolutions[i])
                    {
                        nextEvolutionVariableList.Add(Database.Talents[j]);
                        break;
                    }
                }
            }

            TalentsModel nextModel = null;
            for (int i = 0; i < nextEvolutionVariableList.Count; i++)
            {
                if (physical.Value >= nextEvolutionVariableList[i].reqPHY && charisma.Value >= nextEvolutionVariableList[i].reqCHA && acting.Value >= nextEvolutionVariableList[i].reqACT)
                {
                    nextModel = nextEvolutionVariableList[i];
                    break;
                }
            }

            return nextModel;
        }

        /// <summary>
        /// The new character takes over the old one's spot and, if any, its studio before the old
        /// object goes back through ObjectPoolController, so an existing character is required.
        /// </summary>
        private void ChangeCharacter()
        {
            CharacterAnimation _character = Utility.InstantiateCharacter(model);
            _character.ChangeSpot(character.spot);
            if (character.spotStudio != null) {
                _character.GotoStudio(character.spotStudio);
            }

            ObjectPoolController.Destroy(character.gameObject);
            character = _character;
        }

        /// <summary>
        /// Resets the slot to the first talent with zero stats and milestone 0, and drops its
        /// milestone perks; unlike Rollback it refunds nothing.
        /// </summary>
        public void Disband()
        {
            RemovePerk();

            model = Database.Talents[0];
            physical.Value = 0;
            acting.Value = 0;
            charisma.Value = 0;
            tier.Value = model.tier;
            level.Value = physical.Value + charisma.Value + acting.Value + 1;
            ChangeModel(model);
            ChangeCharacter();
            SaveModelTalent();
            TalentPersistence.Instance.SaveOpenedTalent(model, false);

            milestone = 0;
            SaveMilestoneTalent();
            perkModelList.Clear();

            CalculateIncome();
            view.CalculateBar();
            CheckEvolve();
        }

        /// <summary>
        /// Price = baseUpgradePrice × priceMultiplier^level × (baseYield + baseYield/2 ×
        /// talentCount)^4. With base 10, yield 2, talentCount 1, multiplier 1.1 and level 2, that
        /// is 10 × 1.21 × 3^4 = 980.1, rounded to 980. Each TALENT_COST perk whose targets include
        /// an empty ID, this model or "all" multiplies once.
        /// </summary>
        public void CalculateUpgradePrice()
        {
            double price = upgradeModel.baseUpgradePrice;
            double multiplier = Database.TVShow[0].baseYieldPerSec + (Database.TVShow[0].baseYieldPerSec / 2 * talentCount);
            price *= Math.Pow(Database.TVShow[0].priceMultiplier, level.Value) * Math.Pow(multiplier, 4);

            for (int i = 0; i < PerkPersistence.SavedPerk.Count; i++)
            {
                PerkModel _perkModel = PerkPersistence.SavedPerk[i];
                if (_perkModel.type == PerkType.TALENT_COST)
                {
                    for (int x = 0; x < _perkModel.targetID.Length; x++)
                    {
                        if (_perkModel.targetID[x] == string.Empty || _perkModel.targetID[x] == model.G2U_ID || _perkModel.targetID[x] == "all")
                        {
                            price *= _perkModel.amount;
                            break;
                        }
                    }
                }
            }
            double _price = Math.Round(price);
            upgradePrice.Value = _price;
        }


        /// <summary>
        /// Income = (baseYield + baseYield/2 × talentCount) × level × tier multiplier. Yield 2,
        /// talentCount 2, level 10 and tier multiplier 1.5 give 4 × 10 × 1.5 = 60. Every ALL_INCOME
        /// perk then applies, TALENT_YIELD perks apply once when their targets match, and local
        /// milestone perks apply except EVO ones.
        /// </summary>
        public void CalculateIncome()
        {
            double result = 0;

            result = Database.TVShow[0].baseYieldPerSec + (Database.TVShow[0].baseYieldPerSec / 2 * talentCount);
            result *= level.Value * Database.EvoTier[tier.Value].tierMultiplier;

            for (int i = 0; i < PerkPersistence.SavedPerk.Count; i++)
            {
                PerkModel _perkModel = PerkPersistence.SavedPerk[i];
                if (_perkModel.type == PerkType.ALL_INCOME)
                {
                    result *= _perkModel.amount;
                }
                else if (_perkModel.type == PerkType.TALENT_YIELD)
                {
                    for (int x = 0; x < _perkModel.targetID.Length; x++)
                    {
                        if (_perkModel.targetID[x] == string.Empty || _perkModel.targetID[x] == model.G2U_ID || _perkModel.targetID[x] == "all")
                        {
                            result *= _perkModel.amount;
                            break;
                        }
                    }
                }
            }

            if(perkModelList.Count > 0){
                for(int i = 0; i < perkModelList.Count; i++){
                    if(perkModelList[i].type != PerkType.EVO){
                        result *= perkModelList[i].amount;
                    }
                }
            }

            income.Value = result;
        }

        /// <summary>
        /// Computed from the current upgrade price on every read, so it rises with level.
        /// </summary>
        public double EvolvePrice
        {
            get
            {
                return upgradePrice.Value * Database.World.evoCostMultiplier;
            }
        }

        public TalentItemView GetItemView {
            get
            {
                return view;
            }
        }

        public void ShowLocked()
        {
            view.ShowLocked();
        }

        public void HideLocked()
        {
            view.HideLocked();
        }


        /// <summary>
        /// Per-slot persistence keys, assigned in Initialize and null before it, which is why
        /// checkMilestoneLeftOver tests evolveLeftOverKey for null.
        /// </summary>
        string G2U_IDKey, levelKey, tierKey, phyKey, chaKey, actKey, nameKey, evolvingStatusKey, durationProgressKey, durationTimeKey, finishdurationTimeKey, milestoneKey, talentStatusKey, rollbackMoneyKey, talentCountKey, evolveLeftOverKey;

        /// <summary>
        /// Like most Save methods here, writes only while HIRED, so changes made in other statuses
        /// are not stored by it.
        /// </summary>
        private void SaveModelTalent()
        {
            if (status.Value == TalentStatus.HIRED)
                Persistence.SaveToString<string>(model.G2U_ID, G2U_IDKey);
        }

        /// <summary>
        /// Stores the first talent's ID regardless of the current model.
        /// </summary>
        private void SaveModelFirstTalent()
        {
            if (status.Value == TalentStatus.HIRED)
                Persistence.SaveToString<string>(Database.Talents[0].G2U_ID, G2U_IDKey);
        }

        private void SaveLevelTalent()
        {
            if (status.Value == TalentStatus.HIRED)
                Persistence.SaveToString<int>(level.Value, levelKey);
        }

        private void SavePhyTalent()
        {
            if (status.Value == TalentStatus.HIRED)
                Persistence.SaveToString<int>(physical.Value, phyKey);
        }

        private void SaveChaTalent()
        {
            if (status.Value == TalentStatus.HIRED)
                Persistence.SaveToString<int>(charisma.Value, chaKey);
        }

        private void SaveActTalent()
        {
            if (status.Value == TalentStatus.HIRED)
                Persistence.SaveToString<int>(acting.Value, actKey);
        }

        private void SaveRollbackMoney()
        {
            if (status.Value == TalentStatus.HIRED)
                Persistence.SaveToString<double>(rollbackMoney.Value, rollbackMoneyKey);
        }

		private void SaveonCloud()
		{
			
		}

        public void SaveMilestoneTalent()
        {
            if (status.Value == TalentStatus.HIRED)
                Persistence.SaveToString<int>(milestone, milestoneKey);
        }

        /// <summary>
        /// Writes without any status check.
        /// </summary>
        private void saveTalentCount()
        {
            Persistence.SaveToString<int>(talentCount, talentCountKey);
        }

        /// <summary>
        /// Name and both durations are also written while EVOLVING, so an evolve in progress
        /// survives a reload.
        /// </summary>
        private void SaveNameTalent()
        {
            if(status.Value == TalentStatus.HIRED || status.Value == TalentStatus.EVOLVING)
            Persistence.SaveToString<string>(name.Value, nameKey);
        }

        public void SaveDurationProgressTalent()
        {
            if(status.Value == TalentStatus.HIRED || status.Value == TalentStatus.EVOLVING)
            Persistence.SaveToString<float>(durationProgress.Value, durationProgressKey);
        }

        public void SaveDurationTimeTalent()
        {
            if(status.Value == TalentStatus.HIRED || status.Value == TalentStatus.EVOLVING)
            Persistence.SaveToString<float>(durationTime.Value, durationTimeKey);
        }

        /// <summary>
        /// Does nothing outside EVOLVING; otherwise the finish time is written later, once the
        /// server time callback arrives.
        /// </summary>
        public void SaveFinishDuration(){
            if (status.Value == TalentStatus.EVOLVING)
            {
                TimeManager.Instance.getServerTime(saveFinishDuration);
                   
            }
        }

        /// <summary>
        /// Finish time = server now + remaining seconds; at 10:00:00 with duration 600 and progress
        /// 100 it is 10:08:20. The shared current-time key is refreshed too.
        /// </summary>
        private void saveFinishDuration(bool success, DateTime? timeTemp){

            if (success)
            {

                CurrentTime = timeTemp.Value;

                Persistence.SaveToString<DateTime>(CurrentTime, CurrentTimeKey);
                Persistence.SaveToString<DateTime>(timeTemp.Value.AddSeconds(durationTime.Value - durationProgress.Value), finishdurationTimeKey);
            }
        }

        /// <summary>
        /// Stores the status as its integer value and lets the table presenter react to the change.
        /// </summary>
        private void saveStatus(){
            Persistence.SaveToString<int>((int)status.Value, talentStatusKey);
            TalentTablePresenter.Instance.checkOpenMenu();
        }

        private void saveEvolvingLeftOver(){
            Persistence.SaveToString<bool>(evolvingLeftOver.Value, evolveLeftOverKey);
        }

        /// <summary>
        /// Same gem formula and clamp as Progressing without advancing time; 90 s left with a
        /// divider of 60 gives ceil(1.5) = 2.
        /// </summary>
        public void CalculateGemSkip(){
            int result = Mathf.CeilToInt((durationTime.Value - durationProgress.Value) / Database.World.gemsDivider);

            if(result >= Database.World.gemsMaxCut){
                gemToSkip.Value = Database.World.gemsMaxCut;
            }else if(result < 1){
                gemToSkip.Value = 1;
            }else{
                gemToSkip.Value = result;
            }
        }

        /// <summary>
        /// Last server time seen; its key is shared by every talent, not scoped by id.
        /// </summary>
        DateTime CurrentTime;
        string CurrentTimeKey = "player/currentTime";

        /// <summary>
        /// Counts EVO milestones already passed whose levelCap the level meets. If that count
        /// differs from the tier, a tier was missed, so leftOverEvolve is set and CheckEvolve
        /// offers an evolve. With load, perkModelList is rebuilt from those milestones and income
        /// recomputed. Example: passed milestones 0 and 2 are EVO and both caps are met, so the
        /// count is 2; at tier 1 a leftover evolve is flagged.
        /// </summary>
        private void checkMilestoneLeftOver(bool load = false)
        {
            int milestoneTierCount = 0;

            if(load){
                perkModelList.Clear();
            }

            if(evolveLeftOverKey != null){
                if(Persistence.Exists(evolveLeftOverKey)){
                    evolvingLeftOver.Value = (bool)Persistence.LoadFromString<bool>(evolveLeftOverKey);
                }
            }

            for(int i = 0; i < milestone; i++){
                if(level.Value >= Database.TalentMilestone[i].levelCap && i < milestone){
                    if(load){
                        SaveMilestone(Database.TalentMilestone[i]);
                    }
                    // The counting is skipped while a leftover evolve is already running, so it is
                    // not flagged twice.
                    if(!evolvingLeftOver.Value){
                        if(Database.TalentMilestone[i].perkTypes == PerkType.EVO){
                            milestoneTierCount++;
                        }
                    }
                }
            }
            if(!evolvingLeftOver.Value){
                if(milestoneTierCount != tier.Value){
                    leftOverEvolve = true;
                    CheckEvolve();
                }
            }

            if(load){
                CalculateIncome();
            }
        }

        /// <summary>
        /// Re-registers the model's own perk only for tier above 0, then rebuilds milestone perks
        /// and income.
        /// </summary>
        public void loadPerk()
        {
            if(model.tier > 0)
            {
                SavePerk();
            }
            checkMilestoneLeftOver(true);
        }

        /// <summary>
        /// Restores in dependency order: model and character first, then stats, status and
        /// milestone, each written back after reading. Level is derived and tier comes from the
        /// model, then the name; evolve timing is restored only for EVOLVING.
        /// </summary>
        public void LoadTalent()
        {
            model = Array.Find<TalentsModel>(Database.Talents.ToArray(), (TalentsModel model) => { return model.G2U_ID == Utility.ObjectConversion<string>(Persistence.LoadObject(G2U_IDKey)); });
            
            ChangeModel(this.model);
            ChangeCharacter();

            if (Persistence.Exists(phyKey))
            {
                physical.Value = Utility.ObjectConversion<int>(Persistence.LoadObject(phyKey));
                SavePhyTalent();
            }

            if (Persistence.Exists(chaKey))
            {
                charisma.Value = Utility.ObjectConversion<int>(Persistence.LoadObject(chaKey));
                SaveChaTalent();
            }

            if (Persistence.Exists(actKey))
            {
                acting.Value = Utility.ObjectConversion<int>(Persistence.LoadObject(actKey));
                SaveActTalent();
            }

            if (Persistence.Exists(rollbackMoneyKey))
            {
                rollbackMoney.Value = Utility.ObjectConversion<double>(Persistence.LoadObject(rollbackMoneyKey));
                SaveRollbackMoney();
            }

            if (Persistence.Exists(talentStatusKey))
            {
                status.Value = (TalentStatus)Utility.ObjectConversion<int>(Persistence.LoadObject(talentStatusKey));
                saveStatus();
            }

            if (Persistence.Exists(milestoneKey))
            {
                milestone = Utility.ObjectConversion<int>(Persistence.LoadObject(milestoneKey));
                SaveMilestoneTalent();
            }

            // Level is not stored separately; physical 3, charisma 2 and acting 4 give 10.
            level.Value = physical.Value + charisma.Value + acting.Value + 1;
            tier.Value = this.model.tier;
            name.Value = Utility.ObjectConversion<string>(Persistence.LoadObject(nameKey));


            
            if (status.Value == TalentStatus.EVOLVING)
            {
                if (Persistence.Exists(durationTimeKey))
                {
                    durationTime.Value = Utility.ObjectConversion<float>(Persistence.LoadObject(durationTimeKey));
                }
                else
                {
                    // Falls back to the current milestone's full wait when no duration was stored.
                    durationTime.Value = Database.TalentMilestone[milestone].WaitingTime;
                }

                if (Persistence.Exists(durationProgressKey))
                {
                    durationProgress.Value = Utility.ObjectConversion<float>(Persistence.LoadObject(durationProgressKey));
                }
                // Adds the span from the stored last-login time to the stored current time as
                // progress, covering time spent away.
                if (Persistence.Exists(CurrentTimeKey))
                {
                    if (Persistence.Exists("player/lastlogin"))
                    {
                        CurrentTime = Utility.ObjectConversion<DateTime>(Persistence.LoadObject(CurrentTimeKey));
                        Persistence.SaveToString<DateTime>(CurrentTime, CurrentTimeKey);

                        DateTime lastLoginTime = Utility.ObjectConversion<DateTime>(Persistence.LoadObject("player/lastlogin"));

                        TimeSpan duration = CurrentTime - lastLoginTime;

                        durationProgress.Value += (float)duration.TotalSeconds;
                    }
                }
                
                // Recomputes the skip cost for the restored progress.
                CalculateGemSkip();

            }
            
            
        }

        /// <summary>
        /// True while the running evolve catches up a missed tier; persisted through
        /// evolveLeftOverKey and read back in checkMilestoneLeftOver.
        /// </summary>
        private BoolReactiveProperty evolvingLeftOver = new BoolReactiveProperty(false);
        /// <summary>
        /// Set when the tier lags behind the EVO milestones passed; it makes CheckEvolve report
        /// evolvable regardless of level.
        /// </summary>
        public bool leftOverEvolve;

        public CloudSavePersistence cloudSave;
        
        /// <summary>
        /// Scene character for this talent, replaced as a whole by ChangeCharacter.
        /// </summary>
        public CharacterAnimation character;
        /// <summary>
        /// The exact perk instance registered with the prize, kept so RemovePerk can remove it.
        /// </summary>
        public PerkModel perkModel;
        /// <summary>
        /// Feeds the yield multiplier in both price and income and the hire tutorial check; nothing
        /// here assigns it.
        /// </summary>
        public int talentCount;
        /// <summary>
        /// Index into Database.TalentMilestone; a value equal to Count means every milestone is
        /// done.
        /// </summary>
        public int milestone;
        /// <summary>
        /// Guided-mode lock that also blocks StartEvolve.
        /// </summary>
        [HideInInspector] public bool disableAnim;

        /// <summary>
        /// Perks earned from passed milestones, held locally and applied only in CalculateIncome.
        /// </summary>
        public List<PerkModel> perkModelList = new List<PerkModel>();
    }
}
